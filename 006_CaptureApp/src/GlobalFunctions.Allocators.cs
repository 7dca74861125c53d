/*
 * Static helpers for a mixed native and managed capture program. They cover pointer-range
 * allocation and distance arithmetic for arrays of callback items and media samples, and 8-byte
 * slots that hold either a raw COM interface pointer or a GCHandle to a managed object. They also
 * cover bounds-checked memory copies, COM creation, registry maintenance, and module load and
 * unload bookkeeping. Each GCHandle slot follows one life cycle: allocate a handle into the slot,
 * set or read its target, then free it, after which the slot holds zero. Module loading stores a
 * failure message in a string-handle slot before each stage, so an exception reports the stage
 * under way, and the shared counter flf ties LoadModuleSafely to the unload handlers. The
 * stored-value helpers keep a reference count fno around a lock object, and the atexit
 * initializers need that object before they allocate their 32-entry lists.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using Microsoft.Win32;

internal partial class GlobalFunctions
{
    internal static unsafe CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem** CopyCallbackItemPointers(
      std.Block24B* self,
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem** _First,
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem** _Last,
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem** _Dest)
    {
        // Forwards to jaj with the block pointer reinterpreted as a callback allocator pointer,
        // and returns whatever jaj returns.
        return jaj(_First, _Last, _Dest, (std.CallbackAllocatorBase*)self);
    }

    /// <summary>
    /// 2305843009213693951 is 2^61 - 1, equal to ulong.MaxValue / 8: the largest element count
    /// whose byte size (count * 8 for 8-byte pointers) still fits in a ulong.
    /// </summary>
    internal static unsafe ulong CallbackItemMaxSize(std.Block24B* self) => 2305843009213693951UL;

    internal static unsafe CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem** AllocateCallbackItems(
      std.CallbackAllocatorBase* self,
      ulong _Count)
    {
        // Byte size for 8-byte pointer elements; this product wraps when _Count exceeds the limit,
        // which the first branch catches before num is used.
        ulong num = _Count * 8UL;
        void* ptr;
        // Counts above 2^61 - 1 would wrap num to a small value, so the request is replaced by
        // ulong.MaxValue and passed to fue instead of the wrapped size.
        if (2305843009213693951UL < _Count)
        {
            num = ulong.MaxValue;
            ptr = fue(num);
        }
        else if (num >= 4096UL)
        {
            // Requests of 4096 bytes or more go to fue: for example 600 items is 4800 bytes and
            // takes this path.
            ptr = fue(num);
        }
        else if (num != 0UL)
        {
            // Sizes from 8 up to 4088 bytes go to @new: 100 items is 800 bytes and takes this
            // path.
            ptr = @new(num);
        }
        else
        {
            // A zero count allocates nothing and yields null.
            ptr = null;
        }
        return (CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem**)ptr;
    }

    internal static unsafe std.CallbackAllocatorBase* AsPointerAllocator(std.CallbackAllocatorBase* self) => self;

    /// <summary>
    /// Same 2^61 - 1 limit as CallbackItemMaxSize, for 8-byte elements.
    /// </summary>
    internal static unsafe ulong AllocatorMaxSize(std.SampleAllocatorBase* allocator) => 2305843009213693951UL;

    internal static unsafe std.SampleAllocatorBase* AsSizedAllocator(std.ByteAllocator* self) => (std.SampleAllocatorBase*)self;

    internal static unsafe void CopyMediaSamples(
      std.Block24A* self,
      IMediaSample** _First,
      IMediaSample** _Last,
      IMediaSample** _Dest,
      std.AllocatorMarker marker)
    {
        // The marker argument is not read; the copy is handed to jah with the block reinterpreted
        // as a sample allocator.
        jah(_First, _Last, _Dest, (std.SampleAllocatorBase*)self);
    }

    /// <summary>
    /// Same 2^61 - 1 element limit as the other max-size helpers.
    /// </summary>
    internal static unsafe ulong SampleAllocatorMaxSize(std.CallbackAllocatorBase* allocator) => 2305843009213693951UL;

    internal static unsafe std.CallbackAllocatorBase* AsAllocatorWrapper(std.AllocatorWrapper* self) => (std.CallbackAllocatorBase*)self;

    internal static unsafe void CopyCallbackItemsWithTag(
      std.Block24B* self,
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem** _First,
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem** _Last,
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem** _Dest,
      std.AllocatorMarker marker)
    {
        // Same forwarding as CopyCallbackItemPointers, but the marker is ignored and jaj's result
        // is discarded.
        jaj(_First, _Last, _Dest, (std.CallbackAllocatorBase*)self);
    }

    internal static unsafe std.SampleAllocatorBase* AsSizedAllocatorWrapper(std.SizedAllocatorWrapper* self) => (std.SampleAllocatorBase*)self;

    internal static unsafe std.CallbackAllocatorBase* AsPointerAllocatorWrapper(std.PointerAllocatorWrapper* self) => (std.CallbackAllocatorBase*)self;

    internal static unsafe std._Really_trivial_ptr_iterator_tag* PassThroughIteratorTag(
      std._Really_trivial_ptr_iterator_tag* self,
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem*** first,
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem*** last)
    {
        // Returns self as given; first and last are not read.
        return self;
    }

    /// <summary>
    /// Performs no work on the range: nothing is released, and allocator and marker are unused.
    /// </summary>
    internal static unsafe void ReleaseMediaSampleRange(
      IMediaSample** first,
      IMediaSample** last,
      std.SampleAllocatorBase* allocator,
      std.AllocatorMarker marker)
    {
    }

    /// <summary>
    /// Performs no work on the range, like ReleaseMediaSampleRange.
    /// </summary>
    internal static unsafe void ReleaseCallbackItemRange(
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem** first,
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem** last,
      std.CallbackAllocatorBase* allocator,
      std.AllocatorMarker marker)
    {
    }

    /// <summary>
    /// Both arguments point at pointer variables; each is read as a raw 64-bit address. Binary
    /// minus binds tighter than &gt;&gt;, so the byte difference is divided by 8, the pointer size.
    /// Example: first at 0x1000 and last at 0x1040 give 64 &gt;&gt; 3 = 8 elements.
    /// </summary>
    internal static unsafe long MediaSampleDistance(IMediaSample*** _First, IMediaSample*** _Last) => *((long*)_Last) - *((long*)_First) >> 3;

    internal static unsafe long CallbackItemDistance(
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem*** _First,
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem*** _Last)
    {
        // Same calculation as MediaSampleDistance, for callback-item pointers.
        return *((long*)_Last) - *((long*)_First) >> 3;
    }

    internal static unsafe IMediaSample** IdentityMediaSamplePointer(IMediaSample** _Ptr) => _Ptr;

    internal static unsafe long MediaSampleDistanceTagged(
      IMediaSample*** _First,
      IMediaSample*** _Last,
      std.random_access_iterator_tag tag)
    {
        // The tag only selects this overload; the result matches MediaSampleDistance.
        return *((long*)_Last) - *((long*)_First) >> 3;
    }

    /// <summary>
    /// Returns _Src as passed; offset does not change the result.
    /// </summary>
    internal static unsafe IMediaSample** AdvanceMediaSamplePointer(IMediaSample** _Src, long offset) => _Src;

    internal static unsafe std._Really_trivial_ptr_iterator_tag* PassThroughSampleIteratorTag(
      std._Really_trivial_ptr_iterator_tag* self,
      IMediaSample*** first,
      IMediaSample*** last)
    {
        return self;
    }

    /// <summary>
    /// Writes the raw pointer into the iterator variable as a 64-bit value, the same representation
    /// the distance helpers read back.
    /// </summary>
    internal static unsafe void SetMediaSampleIterator(IMediaSample*** _It, IMediaSample** _UIt) => *((long*)_It) = (long)_UIt;

    internal static unsafe CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem** IdentityCallbackItemPointer(
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem** _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe long CallbackItemDistanceTagged(
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem*** _First,
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem*** _Last,
      std.random_access_iterator_tag tag)
    {
        // Tagged form of CallbackItemDistance with the same result.
        return *((long*)_Last) - *((long*)_First) >> 3;
    }

    internal static unsafe CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem** AdvanceCallbackItemPointer(
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem** _Src,
      long offset)
    {
        // Returns _Src as passed; offset does not change the result.
        return _Src;
    }

    /// <summary>
    /// Stores the raw pointer into the iterator variable as a 64-bit value.
    /// </summary>
    internal static unsafe void SetCallbackItemIterator(
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem*** _It,
      CaptureApp.CaptureCAM.Filters.CFilterEventNotifier.CallbackItem** _UIt)
    {
        *((long*)_It) = (long)_UIt;
    }

    /// <summary>
    /// Dividing by 10000 turns DirectShow's 100-nanosecond reference-time units into milliseconds,
    /// truncated toward zero: 25,000,000 becomes 2500.
    /// </summary>
    internal static unsafe long ConvertToMilliseconds(long* RT) => *((long*)RT) / 10000L;

    internal static unsafe IReferenceClock* AsReferenceClockPointer(IReferenceClock* self) => self;

    internal static unsafe IReferenceClockTimerControl* AsReferenceClockTimerPointer(IReferenceClockTimerControl* self) => self;

    /// <summary>
    /// Reinterprets the untyped clock pointer as the reference clock class before calling jbt, and
    /// converts the result to uint.
    /// </summary>
    internal static unsafe uint GetCaptureClockTicks(void* clock) => (uint)jbt((CaptureApp.CaptureCAM.Filters.CQualeliaReferenceClock*)clock);

    /// <summary>
    /// Reports success (0) in every case.
    /// </summary>
    internal static unsafe int GetSourceStreamStatus(CSourceStream* self) => 0;

    internal static unsafe int LiveSourcePinUnsupported(
      CaptureApp.CaptureCAM.Filters.CLiveSourcePin* self,
      IBaseFilter* pSelf,
      tagQuality q)
    {
        // Returns a fixed negative HRESULT, so callers testing hr < 0 treat every call as failed.
        return -2147467259;
    }

    internal static unsafe int LiveSourceFilterGetState(
      CaptureApp.CaptureCAM.Filters.CLiveSourceFilter* self,
      uint dwMSecs,
      _FilterState* State)
    {
        // Lets the base filter fill State first; any failing HRESULT from jpo is returned
        // unchanged and State is not examined.
        int num = jpo((CBaseFilter*)self, dwMSecs, State);
        if (num < 0)
            return num;
        // On success the base result is replaced. A paused state yields the positive code 262760,
        // which still passes hr >= 0 checks but differs from plain success; any other state yields
        // 0.
        num = *State == _FilterState.State_Paused ? 262760 : 0;
        return num;
    }

    internal static unsafe int LiveSourcePinZeroStatus(CaptureApp.CaptureCAM.Filters.CLiveSourcePin* self) => 0;

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe NetworkSinkHandle* SetNetworkSink(NetworkSinkHandle* self, CaptureApp.CaptureCAM.Streaming.INetworkSink t)
    {
        // The slot holds the IntPtr form of a GCHandle made by AllocateNetworkSinkHandle. Changing
        // Target rebinds that handle without allocating a new one, so the slot value stays the
        // same.
        GCHandle gcHandle = (GCHandle)new IntPtr(*((long*)self));
        gcHandle.Target = t;
        return self;
    }

    [SecuritySafeCritical]
    internal static unsafe CaptureApp.CaptureCAM.Streaming.CLiveStreamSink GetLiveStreamSinkFromHandle(LiveStreamSinkHandle* self)
    {
        // A null target comes back as null; a target of any other type makes the cast throw
        // InvalidCastException.
        GCHandle gcHandle = (GCHandle)new IntPtr(*((long*)self));
        return (CaptureApp.CaptureCAM.Streaming.CLiveStreamSink)gcHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe CaptureApp.CaptureCAM.Streaming.CLiveStreamSink ReadLiveStreamSinkHandle(LiveStreamSinkHandle* self)
    {
        // Same read as GetLiveStreamSinkFromHandle.
        GCHandle gcHandle = (GCHandle)new IntPtr(*((long*)self));
        return (CaptureApp.CaptureCAM.Streaming.CLiveStreamSink)gcHandle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeLiveStreamSinkHandle(LiveStreamSinkHandle* self)
    {
        // Frees the GCHandle and zeroes the slot, so the handle must be allocated again before any
        // further Get or Set on it.
        GCHandle gcHandle = (GCHandle)new IntPtr(*((long*)self));
        gcHandle.Free();
        *((long*)self) = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe LiveStreamSinkHandle* AllocateLiveStreamSinkHandle(LiveStreamSinkHandle* self)
    {
        // Allocates a normal GCHandle with no target; a later Set call supplies the sink, and
        // until then reads return null.
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *((long*)self) = (long)intPtr.ToPointer();
        return self;
    }

    [SecuritySafeCritical]
    internal static unsafe CaptureApp.CaptureCAM.Streaming.INetworkSink GetNetworkSink(NetworkSinkHandle* self)
    {
        GCHandle gcHandle = (GCHandle)new IntPtr(*((long*)self));
        return (CaptureApp.CaptureCAM.Streaming.INetworkSink)gcHandle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeNetworkSinkHandle(NetworkSinkHandle* self)
    {
        GCHandle gcHandle = (GCHandle)new IntPtr(*((long*)self));
        gcHandle.Free();
        *((long*)self) = 0L;
    }

    internal static unsafe NetworkSinkHandle* AllocateNetworkSinkHandle(NetworkSinkHandle* self, CaptureApp.CaptureCAM.Streaming.INetworkSink t)
    {
        // Unlike the live and replay variants, this allocation receives its target immediately.
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(t);
        *((long*)self) = (long)intPtr.ToPointer();
        return self;
    }

    internal static unsafe int ReplaySourcePinUnsupported(
      CaptureApp.CaptureCAM.Filters.CReplaySourcePin* self,
      IBaseFilter* pSelf,
      tagQuality q)
    {
        // Fixed negative HRESULT, as in LiveSourcePinUnsupported.
        return -2147467259;
    }

    [SecuritySafeCritical]
    internal static unsafe CaptureApp.CaptureCAM.Streaming.CReplayStreamSink GetReplayStreamSinkFromHandle(ReplayStreamSinkHandle* self)
    {
        GCHandle gcHandle = (GCHandle)new IntPtr(*((long*)self));
        return (CaptureApp.CaptureCAM.Streaming.CReplayStreamSink)gcHandle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe CaptureApp.CaptureCAM.Streaming.CReplayStreamSink ReadReplayStreamSinkHandle(ReplayStreamSinkHandle* self)
    {
        GCHandle gcHandle = (GCHandle)new IntPtr(*((long*)self));
        return (CaptureApp.CaptureCAM.Streaming.CReplayStreamSink)gcHandle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ReplayStreamSinkHandle* SetReplayStreamSink(ReplayStreamSinkHandle* self, CaptureApp.CaptureCAM.Streaming.CReplayStreamSink t)
    {
        GCHandle gcHandle = (GCHandle)new IntPtr(*((long*)self));
        gcHandle.Target = t;
        return self;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeReplayStreamSinkHandle(ReplayStreamSinkHandle* self)
    {
        // Frees the handle and zeroes the slot; the slot needs a new allocation before reuse.
        GCHandle gcHandle = (GCHandle)new IntPtr(*((long*)self));
        gcHandle.Free();
        *((long*)self) = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe ReplayStreamSinkHandle* AllocateReplayStreamSinkHandle(ReplayStreamSinkHandle* self)
    {
        // Starts with a null target, filled later by SetReplayStreamSink.
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *((long*)self) = (long)intPtr.ToPointer();
        return self;
    }

    /// <summary>
    /// Returns a negative failure code for every iPosition, so this filter never produces a media
    /// type from this call.
    /// </summary>
    internal static unsafe int TransInPlaceRejectMediaType(CTransInPlaceFilter* self, int iPosition, CMediaType* pMediaType) => -2147418113;

    /// <summary>
    /// Accepts any input and output pair by returning 0.
    /// </summary>
    internal static unsafe int TransInPlaceAcceptMediaTypes(CTransInPlaceFilter* self, CMediaType* mtIn, CMediaType* mtOut) => 0;

    /// <summary>
    /// Delegates to jog on the filter viewed as its transform-filter base.
    /// </summary>
    internal static unsafe void ResetTransInPlaceFilter(CTransInPlaceFilter* self) => jog((CTransformFilter*)self);

    [SecuritySafeCritical]
    internal static unsafe string GetStringFromHandle(StringHandle* self)
    {
        GCHandle gcHandle = (GCHandle)new IntPtr(*((long*)self));
        return (string)gcHandle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe StringHandle* SetStringHandle(StringHandle* self, string t)
    {
        GCHandle gcHandle = (GCHandle)new IntPtr(*((long*)self));
        gcHandle.Target = t;
        return self;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeStringHandle(StringHandle* self)
    {
        // Frees the handle and zeroes the slot; reading it again before a new allocation is not
        // valid.
        GCHandle gcHandle = (GCHandle)new IntPtr(*((long*)self));
        gcHandle.Free();
        *((long*)self) = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe StringHandle* AllocateStringHandle(StringHandle* self)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *((long*)self) = (long)intPtr.ToPointer();
        return self;
    }

    /// <summary>
    /// Clears only the first byte of the timer object; the rest of its state is left unchanged.
    /// </summary>
    internal static unsafe void ResetHiResTimer(CaptureApp.CaptureCAM.Utility.CHiResTimer* self) => *((sbyte*)self) = (sbyte)0;

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe LiveStreamSinkHandle* SetLiveStreamSinkHandle(LiveStreamSinkHandle* self, CaptureApp.CaptureCAM.Streaming.CLiveStreamSink t)
    {
        GCHandle gcHandle = (GCHandle)new IntPtr(*((long*)self));
        gcHandle.Target = t;
        return self;
    }

    internal static unsafe int CopyMemorySafe(
      void* _Destination,
      ulong _DestinationSize,
      void* _Source,
      ulong _SourceSize)
    {
        // A zero-length copy succeeds before any check, so null pointers are accepted when
        // _SourceSize is 0.
        if (_SourceSize == 0UL)
            return 0;
        // A null destination sets errno to 22, calls _invalid_parameter_noinfo and returns 22
        // without copying.
        if (_Destination == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }
        if (_Source == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }
        // A destination smaller than the source returns 34 rather than copying part of the data:
        // 100 bytes into a 64-byte buffer copies nothing.
        if (_DestinationSize < _SourceSize)
        {
            *_errno() = 34;
            _invalid_parameter_noinfo();
            return 34;
        }
        // memmove is used, so overlapping source and destination ranges copy correctly.
        memmove(_Destination, _Source, (ulong)(long)_SourceSize);
        return 0;
    }

    internal static unsafe int CopyMemoryChecked(
      void* _Destination,
      ulong _DestinationSize,
      void* _Source,
      ulong _SourceSize)
    {
        // Same checks, order and return codes as CopyMemorySafe.
        if (_SourceSize == 0UL)
            return 0;
        if (_Destination == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }
        if (_Source == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }
        if (_DestinationSize < _SourceSize)
        {
            *_errno() = 34;
            _invalid_parameter_noinfo();
            return 34;
        }
        memmove(_Destination, _Source, (ulong)(long)_SourceSize);
        return 0;
    }

    internal static unsafe void CreateComInstance(_GUID* rclsid, _GUID* riid, void** pItf, string itfName)
    {
        // Creates the object with class context 1 (in-process server) and no aggregating outer
        // object; a failing HRESULT becomes a managed exception naming itfName.
        int hr = CoCreateInstance(rclsid, null, 1U, riid, pItf);
        if (hr < 0)
            throw BuildComException("Error creating " + itfName, hr);
    }

    /// <summary>
    /// The message has the form caller text, the HRESULT as eight hex digits, then the system text
    /// for that code: hr -2147467259 prints as 0x80004005. Marshal.GetExceptionForHR returns null
    /// for non-negative codes, so only failing codes should be passed here.
    /// </summary>
    internal static Exception BuildComException(string msg, int hr) => 
        new Exception(string.Format("{0}: (0x{1}) {2}", 
            msg, hr.ToString("X8"), Marshal.GetExceptionForHR(hr).Message));

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RenderLiveGraph(
      CaptureApp.CaptureCAM.CDSGraphManager* self,
      [MarshalAs(UnmanagedType.U1)] bool bLive,
      [MarshalAs(UnmanagedType.U1)] bool bKeyFrameOnly,
      CaptureApp.CaptureCAM.VideoFormat format,
      IBaseFilter* sourceFilter)
    {
        // Live rendering passes the caller's source filter and an empty file name to jgg.
        return jgg(self, bLive, bKeyFrameOnly, format, sourceFilter, string.Empty);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RenderFileGraph(
      CaptureApp.CaptureCAM.CDSGraphManager* self,
      string fileName,
      CaptureApp.CaptureCAM.VideoFormat format,
      [MarshalAs(UnmanagedType.U1)] bool bKeyFrameOnly)
    {
        // File rendering passes bLive false and a null source filter, so the file name is the only
        // input description jgg receives.
        return jgg(self, false, bKeyFrameOnly, format, (IBaseFilter*)0, fileName);
    }

    internal static unsafe void DeleteFfdshowRegistryKeys(CaptureApp.CaptureCAM.CDSGraphManager* self)
    {
        // The key is opened writable because subkeys are deleted from it; if it does not exist,
        // the method does nothing.
        RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\GNU", true);
        if (registryKey != null)
        {
            string[] subKeyNames = registryKey.GetSubKeyNames();
            for (int index = 0; index < subKeyNames.Length; ++index)
            {
                string name = subKeyNames[index];
                // This StartsWith is case-sensitive and culture-sensitive, so a subkey spelled
                // with different casing is kept.
                if (name.StartsWith("ffdshow"))
                {
                    try
                    {
                        // Each deletion is attempted on its own; a failure is swallowed so the
                        // remaining matching subkeys are still tried.
                        registryKey.DeleteSubKeyTree(name, false);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            registryKey.Close();
        }
    }

    internal static unsafe void CopyRegistryKeyTree(
      CaptureApp.CaptureCAM.CDSGraphManager* self,
      RegistryKey sourceKey,
      RegistryKey destKey)
    {
        // Either key being null ends the walk, which also stops recursion where a source subkey
        // cannot be opened.
        if (sourceKey == null || destKey == null)
            return;
        string[] valueNames = sourceKey.GetValueNames();
        for (int index = 0; index < valueNames.Length; ++index)
        {
            string name = valueNames[index];
            // Reading the kind first lets SetValue recreate each value with its original registry
            // type rather than one inferred from the object.
            RegistryValueKind valueKind = sourceKey.GetValueKind(name);
            object o = sourceKey.GetValue(name);
            destKey.SetValue(name, o, valueKind);
        }
        string[] subKeyNames = sourceKey.GetSubKeyNames();
        for (int i = 0; i < subKeyNames.Length; ++i)
        {
            string name = subKeyNames[i];
            // Source subkeys are opened read-only, while destination subkeys are created or opened
            // for writing; the tree is copied depth-first.
            RegistryKey sourceKey1 = sourceKey.OpenSubKey(name, false);
            RegistryKey destKey1 = destKey.CreateSubKey(name);
            CopyRegistryKeyTree(self, sourceKey1, destKey1);
        }
    }

    /// <summary>
    /// StartGraph and RestartGraph make the same jhy call with the same arguments.
    /// </summary>
    internal static unsafe void StartGraph(CaptureApp.CaptureCAM.CDSGraphManager* self) => jhy(self, true, false);

    internal static unsafe void RestartGraph(CaptureApp.CaptureCAM.CDSGraphManager* self) => jhy(self, true, false);

    internal static unsafe float GetDefaultGraphRate(
      CaptureApp.CaptureCAM.CDSGraphManager* self,
      uint dwProperty)
    {
        // Returns 0.1 for every dwProperty.
        return 0.1f;
    }

    /// <summary>
    /// These handle structs are 8-byte slots holding a raw interface pointer. Read returns the
    /// pointer, the As...Array form returns the slot's own address for code that writes a pointer
    /// into it, and Clear writes zero without making any call on the previous pointer.
    /// </summary>
    internal static unsafe FilterPointer* ReadFilterHandle(FilterHandle* self) => (FilterPointer*)*((long*)self);

    internal static unsafe IMediaFilter** AsMediaFilterArray(FilterHandle* self) => (IMediaFilter**)self;

    internal static unsafe FilterHandle* ClearFilterHandle(FilterHandle* self)
    {
        *((long*)self) = 0L;
        return self;
    }

    internal static unsafe IPin* ReadPinHandle(PinHandle* self) => (IPin*)*((long*)self);

    internal static unsafe IPin** AsPinArray(PinHandle* self) => (IPin**)self;

    internal static unsafe IReferenceClock* ReadReferenceClockHandle(ReferenceClockHandle* self) => (IReferenceClock*)*((long*)self);

    internal static unsafe IReferenceClock** AsReferenceClockArray(ReferenceClockHandle* self) => (IReferenceClock**)self;

    internal static unsafe ReferenceClockHandle* ClearReferenceClockHandle(ReferenceClockHandle* self)
    {
        *((long*)self) = 0L;
        return self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsMediaEventNotEqual(MediaEventHandle* self, IMediaEventEx* ptr) => !jja(*((long*)self), ptr);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsMediaEventEqual(MediaEventHandle* self, IMediaEventEx* ptr) => jja(*((long*)self), ptr);

    internal static unsafe IMediaEventEx* ReadMediaEventHandle(MediaEventHandle* self) => (IMediaEventEx*)*((long*)self);

    internal static unsafe MediaEventSource* ReadMediaEventSource(MediaEventHandle* self) => (MediaEventSource*)*((long*)self);

    internal static unsafe IMediaEventEx** AsMediaEventArray(MediaEventHandle* self) => (IMediaEventEx**)self;

    internal static unsafe MediaEventHandle* ClearMediaEventHandle(MediaEventHandle* self)
    {
        *((long*)self) = 0L;
        return self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsMediaControlActive(MediaControlHandle* self, IMediaControl* ptr) => jjb(*((long*)self), ptr);

    internal static double AbsoluteValue(double _Xx) => Math.Abs(_Xx);

    internal static void ThrowNestedLoadException(Exception innerException, Exception nestedException) => 
        throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);

    internal static void ThrowModuleLoadException(string errorMessage) => throw new CrtImplementationDetails.ModuleLoadException(errorMessage);

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException) => 
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);

    internal static void RegisterUnloadHandler(EventHandler handler) => CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);

    /// <summary>
    /// True once the recorded native DllMain reason value is above 1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code() => __scrt_native_dllmain_reason > 1U;

    [SecuritySafeCritical]
    internal static unsafe int KeepAliveCookie(void* cookie)
    {
        // Returns 0 in all cases; cookie is not read.
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldRunShutdown() => jjk() && !fle || jjl() && !flk && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetInitializedFlag() => flc;

    /// <summary>
    /// With flg at 0, OnUnloadEvent returns at once.
    /// </summary>
    internal static void ResetPendingFlag() => flg = 0;

    /// <summary>
    /// Setting fkx back to 0 lets OnUnloadEvent run its body once more.
    /// </summary>
    internal static void ResetCallbackCounter() => fkx = 0;

    internal static void ClearExitFlag() => fli = false;

    internal static void ResetLoadProgress() => flj = CrtImplementationDetails.Progress.NotStarted;

    internal static void ResetUnloadProgress() => fkz = CrtImplementationDetails.Progress.NotStarted;

    internal static void ResetRegistrationProgress() => fll = CrtImplementationDetails.Progress.NotStarted;

    internal static void ResetBootProgress() => flb = CrtImplementationDetails.Progress.NotStarted;

    [SecuritySafeCritical]
    internal static unsafe void SetAppDomainLoadFailure(d.LanguageSupport* self)
    {
        // The message is stored before jjo runs, so if jjo throws, LoadModuleSafely's catch reads
        // this text from the same slot and reports it. self must already hold a string handle from
        // AllocateLanguageSupportHandle.
        SetStringHandle((StringHandle*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        jjo();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void SetUnloadRegistrationFailure(d.LanguageSupport* self)
    {
        // Same stage-marking pattern: the message is set before OnUnloadEvent is registered.
        SetStringHandle((StringHandle*)self, "The C++ module failed to load during registration for the unload events.\n");
        RegisterUnloadHandler(new EventHandler(OnUnloadEvent));
    }

    [SecurityCritical]
    internal static void RunAppExitCallback() => _app_exit_callback();

    [SecurityCritical]
    internal unsafe static int ExitCleanupCallback(void* cookie)
    {
        // Runs the exit callback first, then clears fle. Native shutdown through _cexit happens
        // only when flh is set, and that branch resets the startup state and flh, so it does not
        // repeat on a later call.
        _exit_callback();
        fle = false;
        if (flh)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            flh = false;
        }
        // flk is cleared on every path, which re-enables the second clause of ShouldRunShutdown.
        flk = false;
        return 0;
    }

    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    internal static void OnUnloadEvent(object sender, EventArgs e)
    {
        // Nothing happens while flg is 0. Interlocked.Exchange returns the old fkx, so only the
        // first caller after fkx was 0 passes this gate; later unload events return.
        if (flg == 0 || 
            Interlocked.Exchange(ref fkx, 1) != 0)
            return;
        
        // The decrement result is captured before the exit callback, so jkf runs only for the call
        // that brought flf to zero; two increments from loading need two such decrements.
        bool flag = Interlocked.Decrement(ref flf) == 0;
        RunAppExitCallback();
        if (flag)
            jkf();
    }

    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void HandleUnloadFailure(d.LanguageSupport* self, Exception innerException)
    {
        try
        {
            // Same release sequence as OnUnloadEvent, used when loading fails after flf was
            // incremented.
            bool flag = Interlocked.Decrement(ref flf) == 0;
            RunAppExitCallback();
            if (flag)
                jkf();
        }
        catch (Exception ex)
        {
            // A failure during cleanup is rethrown wrapped together with the original load
            // exception.
            ThrowNestedLoadException(innerException, ex);
        }
        catch
        {
            // Non-Exception throws are wrapped with a null nested exception.
            ThrowNestedLoadException(innerException, null);
        }
    }

    [SecurityCritical]
    internal static unsafe d.LanguageSupport* AllocateLanguageSupportHandle(d.LanguageSupport* self)
    {
        // The LanguageSupport slot doubles as a string handle holding the current failure message;
        // this allocation must come before any SetStringHandle on it.
        AllocateStringHandle((StringHandle*)self);
        return self;
    }

    [SecurityCritical]
    internal static unsafe void FreeLanguageSupportHandle(d.LanguageSupport* self) => FreeStringHandle((StringHandle*)self);

    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void LoadModuleSafely(d.LanguageSupport* self)
    {
        // flag records whether flf was incremented, so failure handling undoes only an increment
        // that actually happened.
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetStringHandle((StringHandle*)self, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                // The increment sits in the finally block of a constrained region, so a thread
                // abort cannot land between the increment and the setting of flag.
                Interlocked.Increment(ref flf);
                flag = true;
            }
            // Any failure from jkc ends in the catch blocks below.
            jkc(self);
        }
        catch (Exception ex)
        {
            if (flag)
                HandleUnloadFailure(self, ex);
            // The reported message is whatever was stored last in the slot, naming the stage under
            // way; ThrowModuleLoadException always throws.
            ThrowModuleLoadException(GetStringFromHandle((StringHandle*)self), ex);
        }
        catch
        {
            if (flag)
                HandleUnloadFailure(self, null);
            ThrowModuleLoadException(GetStringFromHandle((StringHandle*)self), null);
        }
    }

    /// <summary>
    /// Widens count to ulong and forwards to the other __ehvec_dtor overload.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor) => 
        __ehvec_dtor(ptr, size, (ulong)count, destructor);

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ValueType GetStoredValue()
    {
        // fnn is null until something sets it; a non-zero value is converted back into a GCHandle,
        // which is returned boxed as a ValueType.
        if (new IntPtr(fnn) != (IntPtr)0)
        {
            return (ValueType)GCHandle.FromIntPtr(new IntPtr(fnn));
        }
        return null;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void SetStoredValue(object value)
    {
        // fnn is cleared before jko runs with the new value.
        fnn = null;
        jko(value);
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasStoredValue() => jkp() != null;

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void EnsureStoredValue()
    {
        // The first caller creates a fresh lock object and resets the count; every call then adds
        // one. Example: two calls leave fno at 2, and two ReleaseStoredValue calls bring it back
        // to 0 and trigger jkq.
        if (!HasStoredValue())
        {
            SetStoredValue(new object());
            fno = 0;
        }
        fno = fno + 1;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ReleaseStoredValue()
    {
        fno = fno - 1;
        // Only the release that reaches zero calls jkq.
        if (fno != 0)
            return;
        jkq();
    }

    /// <summary>
    /// Locks the object returned by jkp(). Enter and ExitStoredLock must be paired on the same
    /// thread, since Monitor.Exit throws SynchronizationLockException for a thread that does not
    /// hold the lock.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void EnterStoredLock() => Monitor.Enter(jkp());

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ExitStoredLock() => Monitor.Exit(jkp());

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterStoredLock()
    {
        bool flag = false;
        // Returns false and takes no lock when no stored object exists.
        if (HasStoredValue())
        {
            EnterStoredLock();
            flag = true;
        }
        return flag;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitStoredLock()
    {
        bool flag = false;
        if (HasStoredValue())
        {
            ExitStoredLock();
            flag = true;
        }
        return flag;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool InitializeStoredState()
    {
        EnsureStoredValue();
        // Reports whether the object exists after EnsureStoredValue has run.
        return HasStoredValue();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ReleaseStoredState() => ReleaseStoredValue();

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m()
    {
        int num = 0;
        // Without the stored state, nothing is allocated and 0 is returned.
        if (!InitializeStoredState())
            return num;
        // 256 bytes hold 32 eight-byte function pointers (256 / 8 = 32), the capacity recorded in
        // fnm.
        IntPtr num1 = Marshal.AllocHGlobal(256);
        // The block's address is kept encoded through EncodePointer, and fnp starts equal to fnl.
        fnl = (delegate*<void>*)EncodePointer((void*)num1);
        fnp = fnl;
        fnm = 32UL;
        num = 1;
        return num;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain()
    {
        // This variant returns 1 whether or not the stored state could be set up, and allocates
        // the list only when it could.
        if (InitializeStoredState())
        {
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            // Begin and end start at the same encoded value, so the app-domain list starts empty
            // with capacity 32.
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer((void*)intPtr);
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32UL;
        }
        return 1;
    }

    /// <summary>
    /// The module that defines d.ThisModule serves as this module.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle() => typeof(d.ThisModule).Module.ModuleHandle;

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken) => 
        (delegate*<void*>)GetThisModuleHandle().ResolveMethodHandle((int)(IntPtr)(void*)methodToken).GetFunctionPointer().ToPointer();
}
