/*
 * Static helpers behind a native interop layer, covering several groups. Many helpers treat the
 * first 8 bytes of the struct passed as self as one stored pointer, and read, expose, overwrite or
 * zero it. Some wrap COM interface holders such as filters, media events, media control and graph
 * builders. Others keep GCHandle roots that tie native structs to a managed CCPlayer or
 * AutoResetEvent; these need Allocate before Set or Get, and Free last. The rest wrap Win32
 * critical sections and events, split allocations at 4096 bytes, and work on arrays of
 * CMovieRecord pointers in 8-byte steps, while both export entry points end in StartExport.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using CaptureApp.CaptureCAM;
using CaptureApp.CaptureCAM.Renderer;
using CaptureApp.CaptureCAM.Filters;
using CaptureApp.CaptureCAM.Filters.mp4;
using CaptureApp.CaptureCAM.Filters.mp4.demux;

internal partial class GlobalFunctions {
    internal static unsafe void DestroyExceptionPtr(std.exception_ptr* self) {
        __ExceptionPtrDestroy((void*)self);
    }

    /// <summary>
    /// Copies _Rhs into self through __ExceptionPtrCopy and returns self, so the call can be
    /// chained like an assignment.
    /// </summary>
    internal static unsafe std.exception_ptr* AssignExceptionPtr(std.exception_ptr* self, std.exception_ptr* _Rhs) {
        __ExceptionPtrCopy((void*)self, (void*)_Rhs);
        return self;
    }

    /// <summary>
    /// Zeroes the first 8 bytes of self and returns it; other is never read, so nothing is copied
    /// from it.
    /// </summary>
    internal static unsafe std._Container_base12* ResetContainerBase(std._Container_base12* self, std._Container_base12* other) {
        *(long*)self = 0L;
        return self;
    }

    /// <summary>
    /// Copies the first 8 bytes of _Parent into self only when _Parent is non-null; a null parent
    /// leaves self as it was rather than clearing it.
    /// </summary>
    internal static unsafe void CopyIteratorBase(std._Iterator_base12* self, std._Container_base12* _Parent) {
        if (_Parent != null) {
            *(long*)self = *(long*)_Parent;
        }
    }

    /// <summary>
    /// DisposeGraphManager always runs first, and only when bit 0 of flags is set is the 1184-byte
    /// block freed afterwards, so flags 0 cleans up without releasing memory and flags 1 does both.
    /// self is returned either way, and after freeing it no longer points at live memory.
    /// </summary>
    internal static unsafe void* DeleteGraphManager(CDSExportGraphManager* self, uint flags) {
        DisposeGraphManager(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 1184ul);
        }
        return (void*)self;
    }

    internal static long GetMaxLongValue() {
        return long.MaxValue;
    }

    internal static unsafe void CopyByte(sbyte* _Left, sbyte* _Right) {
        *_Left = *_Right;
    }

    internal static unsafe void ReleaseContainerBase(std._Container_base0* self) {
    }

    internal static ulong IdentityCount(ulong _Count) {
        return _Count;
    }

    internal static unsafe void* AllocateBytes(ulong _Bytes) {
        return @new(_Bytes);
    }

    /// <summary>
    /// Creates the object in-process (context value 1 is CLSCTX_INPROC_SERVER) with no outer
    /// aggregating object, and writes the interface into *pItf. Any negative HRESULT counts as
    /// failure and becomes an exception whose text starts with "Error creating " followed by
    /// itfName.
    /// </summary>
    internal static unsafe void CreateComInstance(CDSExportGraphManager* self, _GUID* rclsid, _GUID* riid, void** pItf, string itfName) {
        int hr = CoCreateInstance(rclsid, null, 1u, riid, pItf);
        if (hr < 0) {
            throw CreateComException(self, string.Concat("Error creating ", itfName), hr);
        }
    }

    /// <summary>
    /// Builds the text as msg, then the HRESULT as eight upper-case hex digits, then the system
    /// message from Marshal.GetExceptionForHR; a negative hr prints in two's complement, so
    /// -2147467259 shows as 0x80004005. hr must be a failure code, because GetExceptionForHR
    /// returns null for success codes and reading .Message would then throw. self is not read.
    /// </summary>
    internal static unsafe Exception CreateComException(CDSExportGraphManager* self, string msg, int hr) {
        return new Exception(string.Format("{0}: (0x{1}) {2}", msg, hr.ToString("X8"), Marshal.GetExceptionForHR(hr).Message));
    }

    /// <summary>
    /// Passes string.Empty in the source-file position and keeps the caller's live flag, format and
    /// source filter; StartFileExport fills those positions the other way.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StartExportGraph(CDSExportGraphManager* self, [MarshalAs(UnmanagedType.U1)] bool bLive, [MarshalAs(UnmanagedType.U1)] bool bKeyFrameOnly, VideoFormat format, IBaseFilter* sourceFilter, string destinationFileName, string cameraName, string srvAddress) {
        return StartExport(self, bLive, bKeyFrameOnly, format, sourceFilter, string.Empty, destinationFileName, cameraName, srvAddress);
    }

    /// <summary>
    /// Fixes bLive to false and passes a default-constructed VideoFormat with a null source filter,
    /// while fileName fills the slot StartExportGraph leaves empty.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StartFileExport(CDSExportGraphManager* self, string fileName, [MarshalAs(UnmanagedType.U1)] bool bKeyFrameOnly, string destinationFileName, string cameraName, string srvAddress) {
        return StartExport(self, false, bKeyFrameOnly, new VideoFormat(), null, fileName, destinationFileName, cameraName, srvAddress);
    }

    /// <summary>
    /// A FilterPtr holds one interface pointer in its first 8 bytes. GetFilter and GetFilterHandle
    /// read it under two pointer types, and FilterSlot returns its address so a callee can write a
    /// new pointer into it.
    /// </summary>
    internal static unsafe IBaseFilter* GetFilter(FilterPtr* self) {
        return *(IBaseFilter**)self;
    }

    internal static unsafe FilterNoAddRef* GetFilterHandle(FilterPtr* self) {
        return *(FilterNoAddRef**)self;
    }

    internal static unsafe IBaseFilter** FilterSlot(FilterPtr* self) {
        return (IBaseFilter**)self;
    }

    /// <summary>
    /// Overwrites the stored pointer with zero without calling Release, so any reference it held
    /// must already have been released or handed elsewhere.
    /// </summary>
    internal static unsafe FilterPtr* ClearFilter(FilterPtr* self) {
        *(long*)self = 0L;
        return self;
    }

    /// <summary>
    /// Writes nothing: it compares the stored IMediaEvent pointer with ptr and returns what
    /// AreMediaEventsEqual reports, leaving the slot unchanged.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SetMediaEvent(MediaEventPtr* self, IMediaEvent* ptr) {
        return AreMediaEventsEqual(*(IMediaEvent**)self, ptr);
    }

    /// <summary>
    /// Same single-pointer layout as FilterPtr; these read, expose or zero the IMediaEvent kept in
    /// the first 8 bytes.
    /// </summary>
    internal static unsafe IMediaEvent* GetMediaEvent(MediaEventPtr* self) {
        return *(IMediaEvent**)self;
    }

    internal static unsafe MediaEventNoAddRef* GetMediaEventHandle(MediaEventPtr* self) {
        return *(MediaEventNoAddRef**)self;
    }

    internal static unsafe IMediaEvent** MediaEventSlot(MediaEventPtr* self) {
        return (IMediaEvent**)self;
    }

    internal static unsafe MediaEventPtr* ClearMediaEvent(MediaEventPtr* self) {
        *(long*)self = 0L;
        return self;
    }

    /// <summary>
    /// MediaControlHandle uses the same one-pointer layout, and its Clear likewise zeroes without
    /// Release.
    /// </summary>
    internal static unsafe IMediaControl* GetMediaControl(MediaControlHandle* self) {
        return *(IMediaControl**)self;
    }

    internal static unsafe MediaControlNoAddRef* GetMediaControlHandle(MediaControlHandle* self) {
        return *(MediaControlNoAddRef**)self;
    }

    internal static unsafe IMediaControl** MediaControlSlot(MediaControlHandle* self) {
        return (IMediaControl**)self;
    }

    internal static unsafe MediaControlHandle* ClearMediaControl(MediaControlHandle* self) {
        *(long*)self = 0L;
        return self;
    }

    /// <summary>
    /// CaptureBuilderPtr follows the same one-pointer layout as the filter and media holders.
    /// </summary>
    internal static unsafe ICaptureGraphBuilder2* GetCaptureBuilder(CaptureBuilderPtr* self) {
        return *(ICaptureGraphBuilder2**)self;
    }

    internal static unsafe CaptureBuilderNoAddRef* GetCaptureBuilderHandle(CaptureBuilderPtr* self) {
        return *(CaptureBuilderNoAddRef**)self;
    }

    internal static unsafe ICaptureGraphBuilder2** CaptureBuilderSlot(CaptureBuilderPtr* self) {
        return (ICaptureGraphBuilder2**)self;
    }

    internal static unsafe CaptureBuilderPtr* ClearCaptureBuilder(CaptureBuilderPtr* self) {
        *(long*)self = 0L;
        return self;
    }

    /// <summary>
    /// True when the stored graph builder differs from ptr; it is the exact negation of
    /// IsGraphBuilderAttached, and both defer to AreGraphBuildersEqual.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsGraphBuilderDetached(GraphBuilderPtr* self, IGraphBuilder* ptr) {
        return !AreGraphBuildersEqual(*(IGraphBuilder**)self, ptr);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsGraphBuilderAttached(GraphBuilderPtr* self, IGraphBuilder* ptr) {
        return AreGraphBuildersEqual(*(IGraphBuilder**)self, ptr);
    }

    internal static unsafe IGraphBuilder* GetGraphBuilder(GraphBuilderPtr* self) {
        return *(IGraphBuilder**)self;
    }

    internal static unsafe GraphBuilderNoAddRef* GetGraphBuilderHandle(GraphBuilderPtr* self) {
        return *(GraphBuilderNoAddRef**)self;
    }

    internal static unsafe IGraphBuilder** GraphBuilderSlot(GraphBuilderPtr* self) {
        return (IGraphBuilder**)self;
    }

    internal static unsafe GraphBuilderPtr* ClearGraphBuilder(GraphBuilderPtr* self) {
        *(long*)self = 0L;
        return self;
    }

    /// <summary>
    /// The first 8 bytes of a PlayerRoot hold a GCHandle in integer form. This rebuilds that handle
    /// and retargets it at t without allocating a new one, so AllocatePlayerHandle must have run
    /// first; passing null drops the managed object but keeps the handle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe PlayerRoot* SetPlayerTarget(PlayerRoot* self, CCPlayer t) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)self));
        handle.Target = t;
        return self;
    }

    /// <summary>
    /// Frees the handle and writes 0 back into the slot, so a second call passes IntPtr.Zero to
    /// GCHandle.FromIntPtr, which throws instead of freeing twice.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreePlayerHandle(PlayerRoot* self) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)self));
        handle.Free();
        *(long*)self = 0L;
    }

    /// <summary>
    /// Allocates a normal GCHandle with no target and stores its integer form in self, to be filled
    /// by SetPlayerTarget. Use it once per slot and pair it with FreePlayerHandle, because writing
    /// over a live handle value loses it.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe PlayerRoot* AllocatePlayerHandle(PlayerRoot* self) {
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(void**)self = handle.ToPointer();
        return self;
    }

    internal static unsafe void ReleaseDrBuffer(std.StringAlloc* self) {
    }

    internal static unsafe void ReleaseEaBuffer(std.StringAllocAlt* self) {
    }

    internal static unsafe void ReleaseDqBuffer(std.StringVal* self) {
    }

    internal static unsafe void ReleaseBxtyBuffer(std.StringVal._Bxty* self) {
    }

    /// <summary>
    /// Returns self unchanged; _Al is not read.
    /// </summary>
    internal static unsafe std.CharAllocator* AssignAllocator(std.CharAllocator* self, std.CharAllocator* _Al) {
        return self;
    }

    /// <summary>
    /// These casts reinterpret self as a different view of the same memory with no offset added, so
    /// every view shares the address self.
    /// </summary>
    internal static unsafe std.StringVal* AsDqView(std.StringAlloc* self) {
        return (std.StringVal*)self;
    }

    internal static unsafe std.StringVal* AsDqViewAlt(std.StringAlloc* self) {
        return (std.StringVal*)self;
    }

    internal static unsafe std.CharAllocator* AsJxView(std.StringAlloc* self) {
        return (std.CharAllocator*)self;
    }

    internal static unsafe std.CharAllocator* AsJxViewAlt(std.StringAlloc* self) {
        return (std.CharAllocator*)self;
    }

    internal static unsafe void ResetDrBuffer(std.StringAlloc* self) {
    }

    /// <summary>
    /// Reports long.MaxValue (2^63 - 1) as an unsigned size; self is not read.
    /// </summary>
    internal static unsafe ulong GetMaxSizeValue(std.StringBase* self) {
        return 9223372036854775807ul;
    }

    /// <summary>
    /// Compares the pointed-to values and returns the pointer to the larger one, with ties going to
    /// _Left. For example, *_Left = 7 and *_Right = 3 gives _Left, while *_Left = 3 and *_Right = 7
    /// gives _Right.
    /// </summary>
    internal static unsafe ulong* MinPointerByValue(ulong* _Left, ulong* _Right) {
        ulong* result;
        if (*_Left >= *_Right) {
            result = _Left;
        } else {
            result = _Right;
        }
        return result;
    }

    internal static unsafe sbyte* AllocateCharArray(std.CharAllocator* self, ulong _Count) {
        void* memory;
        if (_Count >= 4096ul) {
            memory = AllocateAligned(_Count);
        } else if (_Count != 0ul) {
            memory = @new(_Count);
        } else {
            memory = null;
        }
        return (sbyte*)memory;
    }

    /// <summary>
    /// Same zero-offset reinterpretation as the StringAlloc views, applied to the alternate
    /// allocator type.
    /// </summary>
    internal static unsafe std.StringVal* AsDqViewFromEa(std.StringAllocAlt* self) {
        return (std.StringVal*)self;
    }

    internal static unsafe std.StringVal* AsDqViewFromEaAlt(std.StringAllocAlt* self) {
        return (std.StringVal*)self;
    }

    internal static unsafe std.CharAllocator* AsJxViewFromEa(std.StringAllocAlt* self) {
        return (std.CharAllocator*)self;
    }

    internal static unsafe std.CharAllocator* AsJxViewFromEaAlt(std.StringAllocAlt* self) {
        return (std.CharAllocator*)self;
    }

    internal static unsafe ulong GetMaxUlongValue(std.CharAllocator* allocator) {
        return ulong.MaxValue;
    }

    /// <summary>
    /// Returns the pointer to the smaller value: _Left when *_Right &gt;= *_Left, otherwise _Right,
    /// so ties go to _Left. For example, *_Left = 3 and *_Right = 7 gives _Left.
    /// </summary>
    internal static unsafe ulong* MaxPointerByValue(ulong* _Left, ulong* _Right) {
        ulong* result;
        if (*_Right >= *_Left) {
            result = _Left;
        } else {
            result = _Right;
        }
        return result;
    }

    internal static unsafe sbyte* IdentityPointer(sbyte* _Ptr) {
        return _Ptr;
    }

    internal static unsafe sbyte** IdentityPointerSlot(sbyte** _Val) {
        return _Val;
    }

    internal static unsafe void ReleaseStorage(std.CharAllocator* allocator, sbyte** _Ptr) {
    }

    /// <summary>
    /// Copies the 8-byte pointer value from source into _Ptr; allocator is ignored, and the
    /// previous value of _Ptr is overwritten without being freed.
    /// </summary>
    internal static unsafe void AssignStoragePointer(std.CharAllocator* allocator, sbyte** _Ptr, sbyte** source) {
        *(long*)_Ptr = *(long*)source;
    }

    internal static unsafe void* AllocateRawBytes(ulong _Bytes) {
        if (_Bytes >= 4096ul) {
            return AllocateAligned(_Bytes);
        }
        if (_Bytes != 0ul) {
            return @new(_Bytes);
        }
        return null;
    }

    internal static unsafe std.StringVal._Bxty* IdentityBxty(std.StringVal._Bxty* self) {
        return self;
    }

    internal static unsafe std.CharAllocator* IdentityAllocator(std.CharAllocator* _Arg) {
        return _Arg;
    }

    internal static unsafe sbyte** IdentityPointerArg(sbyte** _Arg) {
        return _Arg;
    }

    /// <summary>
    /// Allocates nothing and returns _Where, so an object can be built in memory the caller already
    /// owns; _Size is not checked against that memory.
    /// </summary>
    internal static unsafe void* PlacementAllocate(ulong _Size, void* _Where) {
        return _Where;
    }

    internal static unsafe void ReleaseEmbeddedGraph(CEmbeddedDSGraphManager* self) {
    }

    /// <summary>
    /// Like SetMediaEvent, this only compares the stored clock pointer with ptr and returns the
    /// result, leaving the slot untouched.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SetReferenceClock(ReferenceClockHandle* self, IReferenceClock* ptr) {
        return AreReferenceClocksEqual(*(IReferenceClock**)self, ptr);
    }

    /// <summary>
    /// Reads the CCPlayer back through the stored handle. The result is null if no target was set
    /// or it was cleared, and the cast throws InvalidCastException if the target is another type;
    /// GetPlayerTargetAlt below behaves the same way.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe CCPlayer GetPlayerTarget(PlayerRoot* self) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)self));
        return (CCPlayer)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe CCPlayer GetPlayerTargetAlt(PlayerRoot* self) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)self));
        return (CCPlayer)handle.Target;
    }

    /// <summary>
    /// Treats the start of the CCritSec as a Win32 CRITICAL_SECTION. InitializeLock must run before
    /// any EnterLock or LeaveLock, and DeleteLock only once no thread holds or waits on the
    /// section.
    /// </summary>
    internal static unsafe CCritSec* InitializeLock(CCritSec* self) {
        InitializeCriticalSection((_RTL_CRITICAL_SECTION*)self);
        return self;
    }

    internal static unsafe void DeleteLock(CCritSec* self) {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }

    /// <summary>
    /// Blocks until the calling thread owns the section. The same thread may enter again, and each
    /// EnterLock needs a matching LeaveLock from that thread.
    /// </summary>
    internal static unsafe void EnterLock(CCritSec* self) {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }

    internal static unsafe void LeaveLock(CCritSec* self) {
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }

    /// <summary>
    /// Saves plock in self before entering, so ReleaseAutoLock can leave the same section using
    /// only self. The lock is held from this call until ReleaseAutoLock runs on the same self.
    /// </summary>
    internal static unsafe CAutoLock* CreateAutoLock(CAutoLock* self, CCritSec* plock) {
        *(CCritSec**)self = plock;
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)plock);
        return self;
    }

    internal static unsafe void ReleaseAutoLock(CAutoLock* self) {
        LeaveCriticalSection(*(_RTL_CRITICAL_SECTION**)self);
    }

    /// <summary>
    /// A CAMEvent keeps its Win32 event handle in its first 8 bytes; SignalEvent, WaitForEvent and
    /// ResetEvent2 all act on that handle.
    /// </summary>
    internal static unsafe void* GetEventHandle(CAMEvent* self) {
        return *(void**)self;
    }

    internal static unsafe void SignalEvent(CAMEvent* self) {
        SetEvent(*(void**)self);
    }

    /// <summary>
    /// Only a WaitForSingleObject result of 0 (the object was signalled) gives 1. A timeout after
    /// dwTimeout milliseconds and a failed wait both give 0.
    /// </summary>
    internal static unsafe int WaitForEvent(CAMEvent* self, uint dwTimeout) {
        return WaitForSingleObject(*(void**)self, dwTimeout) == 0u ? 1 : 0;
    }

    internal static unsafe void ResetEvent2(CAMEvent* self) {
        ResetEvent(*(void**)self);
    }

    internal static unsafe _AMOVIESETUP_FILTER* GetSetupData(CBaseFilter* self) {
        return null;
    }

    /// <summary>
    /// Always fails with a fixed negative HRESULT; apPin and nPin are neither read nor written, so
    /// callers must not rely on their contents afterwards.
    /// </summary>
    internal static unsafe int EnumPinsNotSupported(CBasePin* self, IPin** apPin, uint* nPin) {
        return -2147467263;
    }

    /// <summary>
    /// Both pin types tear down through DestroyInputPin by viewing themselves as CBaseInputPin, so
    /// that base must sit at the start of each object.
    /// </summary>
    internal static unsafe void ReleaseEmbeddedPinConnection(CQualeliaEmbeddedRendererInputPin* self) {
        DestroyInputPin((CBaseInputPin*)self);
    }

    internal static unsafe void ReleaseRenderedPinConnection(CRenderedInputPin* self) {
        DestroyInputPin((CBaseInputPin*)self);
    }

    /// <summary>
    /// Forwards the segment start, stop and rate to NewSegmentBase through the CBasePin view and
    /// returns its HRESULT.
    /// </summary>
    internal static unsafe int SetPinRate(CQualeliaEmbeddedRendererInputPin* self, long tStart, long tStop, double dRate) {
        return NewSegmentBase((CBasePin*)self, tStart, tStop, dRate);
    }

    /// <summary>
    /// Returns 1 no matter what state self is in.
    /// </summary>
    internal static unsafe int IsRendererReady(CQualeliaEmbeddedRenderer* self) {
        return 1;
    }

    internal static unsafe IMediaSample* GetMediaSample(ATL.ComBstrHolder* self) {
        return *(IMediaSample**)self;
    }

    internal static unsafe ATL.SampleHolder* ClearSampleHolder(ATL.SampleHolder* self) {
        *(long*)self = 0L;
        return self;
    }

    /// <summary>
    /// Exchanges the two stored sample pointers through a temporary. No AddRef or Release happens,
    /// so each reference simply changes holder.
    /// </summary>
    internal static unsafe void SwapSampleHolders(ATL.ComBstrHolder* self, ATL.ComBstrHolder* other) {
        IMediaSample* sample = *(IMediaSample**)self;
        *(long*)self = *(long*)other;
        *(IMediaSample**)other = sample;
    }

    internal static unsafe ATL.ComBstrHolder* ClearSampleRef(ATL.ComBstrHolder* self) {
        *(long*)self = 0L;
        return self;
    }

    /// <summary>
    /// IsEqualGUID returns nonzero when the two GUIDs match; this helper and AreGuidsEqual turn
    /// that into a bool of opposite sense.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreGuidsDifferent(_GUID* guidOne, _GUID* guidOther) {
        return IsEqualGUID(guidOne, guidOther) == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreGuidsEqual(_GUID* guidOne, _GUID* guidOther) {
        return IsEqualGUID(guidOne, guidOther) != 0;
    }

    /// <summary>
    /// Returns 0 without reading self; GetZeroCountAlt is identical.
    /// </summary>
    internal static unsafe int GetZeroCount(CSourceStream* self) {
        return 0;
    }

    internal static unsafe int GetZeroCountAlt(CSourceStream* self) {
        return 0;
    }

    /// <summary>
    /// Posts request code 2 to the worker through CallWorker and returns the reply narrowed to int,
    /// and StopStreamThread does the same with code 3. The CSourceStream is passed as a CAMThread,
    /// so its thread base must sit at the start of the object.
    /// </summary>
    internal static unsafe int StartStreamThread(CSourceStream* self) {
        return (int)CallWorker((CAMThread*)self, 2u);
    }

    internal static unsafe int StopStreamThread(CSourceStream* self) {
        return (int)CallWorker((CAMThread*)self, 3u);
    }

    /// <summary>
    /// Turns down every media type with a fixed negative HRESULT; pMediaType is not examined.
    /// </summary>
    internal static unsafe int CheckMediaType(CSourceStream* self, CMediaType* pMediaType) {
        return -2147418113;
    }

    internal static unsafe void SetIteratorBase(std._Iterator_base0* self, void* container) {
    }

    /// <summary>
    /// Reports the reader as never at its end, GetReaderBuffer returns null and ResetReader does
    /// nothing, so callers must cope with a null buffer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsReaderAtEnd(CFilePlaySourceReader* self) {
        return false;
    }

    internal static unsafe byte* GetReaderBuffer(CFilePlaySourceReader* self) {
        return null;
    }

    internal static unsafe void ResetReader(CFilePlaySourceReader* self) {
    }

    /// <summary>
    /// Follows the same pattern as DeleteGraphManager: dispose always, and free the 88-byte block
    /// only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* DeleteMovieTable(CMovieTable* self, uint flags) {
        DisposeMovieTable(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 88ul);
        }
        return (void*)self;
    }

    /// <summary>
    /// Fills in -1 for both 64-bit arguments of the fuller OpenMovieRecord overload, then returns
    /// self.
    /// </summary>
    internal static unsafe CMovieRecord* OpenMovieRecord(CMovieRecord* self, char* fileName, MovieTrack** m_pCurrentTrack) {
        OpenMovieRecord(self, fileName, -1L, -1L, m_pCurrentTrack);
        return self;
    }

    /// <summary>
    /// Disposes the Movie, then frees its 96 bytes only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* DeleteMovie(Movie* self, uint flags) {
        DisposeMovie(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 96ul);
        }
        return (void*)self;
    }

    internal static unsafe void ResetGop(CGop* self) {
    }

    /// <summary>
    /// Disposes the record, then frees its 200 bytes only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* DeleteMovieRecord(CMovieRecord* self, uint flags) {
        DisposeMovieRecord(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 200ul);
        }
        return (void*)self;
    }

    /// <summary>
    /// AutoResetEventRoot keeps a GCHandle the same way PlayerRoot does, and the same Allocate,
    /// Set, Get, Free order applies.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe AutoResetEvent GetAutoResetEvent(AutoResetEventRoot* self) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)self));
        return (AutoResetEvent)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe AutoResetEventRoot* SetAutoResetEvent(AutoResetEventRoot* self, AutoResetEvent t) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)self));
        handle.Target = t;
        return self;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot, exactly as FreePlayerHandle does.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeAutoResetEventHandle(AutoResetEventRoot* self) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)self));
        handle.Free();
        *(long*)self = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe AutoResetEventRoot* AllocateAutoResetEventHandle(AutoResetEventRoot* self) {
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(void**)self = handle.ToPointer();
        return self;
    }

    /// <summary>
    /// Compares the raw 8-byte positions, so the result only has meaning for iterators over the
    /// same array.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreIteratorsDifferent(std.RecordConstIterator* self, std.RecordConstIterator* _Right) {
        return *(long*)self != *(long*)_Right;
    }

    internal static unsafe CMovieRecord** GetRecordSlot(std.RecordIterator* self) {
        return *(CMovieRecord***)self;
    }

    /// <summary>
    /// Indexes the record array by element, so each step of _Pos moves 8 bytes: a base of 0x1000
    /// and _Pos 3 give 0x1018. No bounds check is made.
    /// </summary>
    internal static unsafe CMovieRecord** RecordSlotAt(std.Block24C* self, ulong _Pos) {
        return *(CMovieRecord***)self + _Pos;
    }

    /// <summary>
    /// Copies the array start, the same first field RecordSlotAt indexes from, into result and
    /// returns it.
    /// </summary>
    internal static unsafe std.RecordIterator* CopyRecordIterator(std.Block24C* self, std.RecordIterator* result) {
        *(long*)result = *(long*)self;
        return result;
    }

    /// <summary>
    /// Forwards to InsertRecordAt and returns the same result pointer the callee filled.
    /// </summary>
    internal static unsafe std.RecordIterator* InsertRecord(std.Block24C* self, std.RecordIterator* result, std.RecordConstIterator _Where, CMovieRecord** _Val) {
        InsertRecordAt(self, result, _Where, _Val);
        return result;
    }

    internal static unsafe void PushRecord(std.Block24C* self, CMovieRecord** _Val) {
        PushRecordBack(self, _Val);
    }

    internal static unsafe void ClearRecords(std.Block24C* self) {
        ClearRecordStorage(self);
    }

    /// <summary>
    /// Elements here are 16 bytes wide, so the offset is computed by hand: _Pos 3 lands 48 bytes
    /// past the array start. GetSampleTrack then reads the first 8 bytes there as the MovieTrack
    /// pointer.
    /// </summary>
    internal static unsafe SampleTrackPtr* SampleAt(std.Block24E* self, ulong _Pos) {
        return (SampleTrackPtr*)(*(byte**)self + _Pos * 16ul);
    }

    internal static unsafe MovieTrack* GetSampleTrack(SampleTrackPtr* self) {
        return *(MovieTrack**)self;
    }

    internal static unsafe SampleTimes* GetSampleTimes(SampleTimesPtr* self) {
        return *(SampleTimes**)self;
    }

    internal static unsafe KeyMap* GetKeyMap(KeyMapPtr* self) {
        return *(KeyMap**)self;
    }

    internal static unsafe SampleSizes* GetSampleSizes(SampleSizesPtr* self) {
        return *(SampleSizes**)self;
    }

    /// <summary>
    /// Uses 8-byte indexing like RecordSlotAt, but over the black-frame pointer array, again with
    /// no bounds check.
    /// </summary>
    internal static unsafe qualeliaBlackFrame** BlackFrameAt(std.Block24D* self, ulong _Pos) {
        return *(qualeliaBlackFrame***)self + _Pos;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreIteratorsEqual(std.RecordConstIterator* self, std.RecordConstIterator* _Right) {
        return *(long*)self == *(long*)_Right;
    }

    internal static unsafe CMovieRecord** GetIteratorRecord(std.RecordConstIterator* self) {
        return *(CMovieRecord***)self;
    }

    /// <summary>
    /// Adds 8 to the stored address, one CMovieRecord* slot, and returns self so the step can be
    /// chained like a pre-increment.
    /// </summary>
    internal static unsafe std.RecordIterator* AdvanceRecordIterator(std.RecordIterator* self) {
        *(long*)self = *(long*)self + 8L;
        return self;
    }

    /// <summary>
    /// Stores _Parg as the iterator position; _Pvector is not used.
    /// </summary>
    internal static unsafe std.RecordIterator* InitRecordIterator(std.RecordIterator* self, CMovieRecord** _Parg, std._Container_base0* _Pvector) {
        *(CMovieRecord***)self = _Parg;
        return self;
    }

    internal static unsafe CMovieRecord*** RecordBufferSlot(std.RecordVectorAlloc* self) {
        return (CMovieRecord***)self;
    }

    internal static unsafe CMovieRecord*** RecordBufferSlotAlt(std.RecordVectorAlloc* self) {
        return (CMovieRecord***)self;
    }

    internal static unsafe std.RecordVectorVal* AsRecordNode(std.RecordVectorAlloc* self) {
        return (std.RecordVectorVal*)self;
    }

    internal static unsafe std.RecordAllocator* AsRecordRange(std.RecordVectorAlloc* self) {
        return (std.RecordAllocator*)self;
    }

    internal static unsafe void SwapRecords(std.Block24C* self, CMovieRecord** first, CMovieRecord** last) {
    }

    internal static unsafe SampleTrackPtr** MovieTrackSlot(std.TrackVectorAlloc* self) {
        return (SampleTrackPtr**)self;
    }

    internal static unsafe SampleTrackPtr** MovieTrackSlotAlt(std.TrackVectorAlloc* self) {
        return (SampleTrackPtr**)self;
    }

    internal static unsafe qualeliaBlackFrame*** BlackFrameSlot(std.BlackFrameVectorAlloc* self) {
        return (qualeliaBlackFrame***)self;
    }

    internal static unsafe qualeliaBlackFrame*** BlackFrameSlotAlt(std.BlackFrameVectorAlloc* self) {
        return (qualeliaBlackFrame***)self;
    }

    internal static unsafe std.RecordVectorVal* AsRecordNodeFromNp(std.RecordVectorAllocAlt* self) {
        return (std.RecordVectorVal*)self;
    }

    internal static unsafe std.RecordAllocator* AsRecordRangeFromNp(std.RecordVectorAllocAlt* self) {
        return (std.RecordAllocator*)self;
    }

    internal static unsafe void NoOpIteratorAssign(std.RecordConstIterator* self, std.RecordConstIterator* _Right) {
    }

    /// <summary>
    /// Takes the same 8-byte step as AdvanceRecordIterator, applied to the const iterator.
    /// </summary>
    internal static unsafe std.RecordConstIterator* AdvanceIterator(std.RecordConstIterator* self) {
        *(long*)self = *(long*)self + 8L;
        return self;
    }

    internal static unsafe std.RecordConstIterator* InitIterator(std.RecordConstIterator* self, CMovieRecord** _Parg, std._Container_base0* _Pvector) {
        *(CMovieRecord***)self = _Parg;
        return self;
    }

    internal static unsafe std.RecordVectorVal* AsRecordNodeAlt(std.RecordVectorAlloc* self) {
        return (std.RecordVectorVal*)self;
    }

    internal static unsafe void ReleaseRecordBuffer(std.RecordVectorAlloc* self) {
    }

    internal static unsafe void EraseRecords(std.Block24C* self, CMovieRecord** _First, CMovieRecord** _Last) {
    }

    internal static unsafe std.TrackVectorVal* AsKeyNode(std.TrackVectorAlloc* self) {
        return (std.TrackVectorVal*)self;
    }

    internal static unsafe std.TrackVectorVal* AsKeyNodeAlt(std.TrackVectorAlloc* self) {
        return (std.TrackVectorVal*)self;
    }

    internal static unsafe std.BlackFrameVectorVal* AsBlackFrameNode(std.BlackFrameVectorAlloc* self) {
        return (std.BlackFrameVectorVal*)self;
    }

    internal static unsafe std.BlackFrameVectorVal* AsBlackFrameNodeAlt(std.BlackFrameVectorAlloc* self) {
        return (std.BlackFrameVectorVal*)self;
    }

    internal static unsafe std.RecordVectorVal* AsRecordNodeAltFromNp(std.RecordVectorAllocAlt* self) {
        return (std.RecordVectorVal*)self;
    }

    internal static unsafe std.TrackVectorVal* AsKeyNodeFromKh(std.TrackVectorAllocAlt* self) {
        return (std.TrackVectorVal*)self;
    }

    internal static unsafe std.TrackVectorVal* AsKeyNodeFromKhAlt(std.TrackVectorAllocAlt* self) {
        return (std.TrackVectorVal*)self;
    }

    internal static unsafe std.BlackFrameVectorVal* AsBlackFrameNodeFromDx(std.BlackFrameVectorAllocAlt* self) {
        return (std.BlackFrameVectorVal*)self;
    }

    internal static unsafe std.BlackFrameVectorVal* AsBlackFrameNodeFromDxAlt(std.BlackFrameVectorAllocAlt* self) {
        return (std.BlackFrameVectorVal*)self;
    }

    internal static unsafe std.RecordVectorVal* IdentityRecordNode(std.RecordVectorVal* _Val) {
        return _Val;
    }

    internal static unsafe CMovieRecord** IdentityRecordSlot(CMovieRecord** _Ptr) {
        return _Ptr;
    }

    internal static unsafe void ReleaseRecordSlot(std.RecordAllocator* allocator, CMovieRecord** _Ptr) {
    }

    internal static unsafe CMovieRecord** IdentityRecordArg(CMovieRecord** _Arg) {
        return _Arg;
    }

    internal static unsafe void AssignRecordSlot(std.RecordAllocator* allocator, CMovieRecord** _Ptr, CMovieRecord** source) {
        *(long*)_Ptr = *(long*)source;
    }

    internal static unsafe void DestroyRecordRange(CMovieRecord** _First, CMovieRecord** _Last, std.RecordAllocator* _Al) {
    }

    /// <summary>
    /// Writes _Ptr into result as its position; self is not read.
    /// </summary>
    internal static unsafe std.RecordIterator* InitRecordIteratorAt(std.RecordVectorAlloc* self, std.RecordIterator* result, CMovieRecord** _Ptr) {
        *(CMovieRecord***)result = _Ptr;
        return result;
    }

    /// <summary>
    /// Hands the range [_First, _Last) and _Dest to MoveRecordRange, reusing the Block24C address
    /// as the allocator. MoveRecordsResult returns MoveRecordRange's result, and MoveRecordsWithTag
    /// ignores marker.
    /// </summary>
    internal static unsafe void MoveRecords(std.Block24C* self, CMovieRecord** _First, CMovieRecord** _Last, CMovieRecord** _Dest) {
        MoveRecordRange(_First, _Last, _Dest, (std.RecordAllocator*)self);
    }

    internal static unsafe CMovieRecord** MoveRecordsResult(std.Block24C* self, CMovieRecord** _First, CMovieRecord** _Last, CMovieRecord** _Dest) {
        return MoveRecordRange(_First, _Last, _Dest, (std.RecordAllocator*)self);
    }

    /// <summary>
    /// 2^61 - 1 is the largest count whose size in 8-byte slots still fits in 64 bits;
    /// AllocateRecordSlots and GetMaxRecordBytes use the same limit.
    /// </summary>
    internal static unsafe ulong GetMaxRecordCount(std.Block24C* self) {
        return 2305843009213693951ul;
    }

    internal static unsafe CMovieRecord** AllocateRecordSlots(std.RecordAllocator* self, ulong _Count) {
        ulong bytes = _Count * 8ul;
        if (2305843009213693951ul < _Count) {
            bytes = ulong.MaxValue;
        }
        void* memory;
        if (bytes >= 4096ul) {
            memory = AllocateAligned(bytes);
        } else if (bytes != 0ul) {
            memory = @new(bytes);
        } else {
            memory = null;
        }
        return (CMovieRecord**)memory;
    }

    internal static unsafe std.RecordAllocator* IdentityAllocatorNo(std.RecordAllocator* self) {
        return self;
    }

    internal static unsafe ulong GetMaxAllocatorCount(std.RecordAllocator* allocator) {
        return 2305843009213693951ul;
    }

    internal static unsafe std.RecordAllocator* AsAllocatorNode(std.RecordVectorAlloc* self) {
        return (std.RecordAllocator*)self;
    }

    internal static unsafe void MoveRecordsWithTag(std.Block24C* self, CMovieRecord** _First, CMovieRecord** _Last, CMovieRecord** _Dest, std.AllocatorMarker marker) {
        MoveRecordRange(_First, _Last, _Dest, (std.RecordAllocator*)self);
    }

    internal static unsafe std.RecordAllocator* AsAllocatorNodeFromNp(std.RecordVectorAllocAlt* self) {
        return (std.RecordAllocator*)self;
    }

    internal static unsafe std._Really_trivial_ptr_iterator_tag* IdentityIteratorTag(std._Really_trivial_ptr_iterator_tag* self, CMovieRecord*** first, CMovieRecord*** last) {
        return self;
    }

    internal static unsafe CMovieRecord** IdentityRecordPtr(CMovieRecord** _Arg) {
        return _Arg;
    }

    internal static unsafe void AssignRecordPtr(std.RecordAllocator* allocator, CMovieRecord** _Ptr, CMovieRecord** source) {
        *(long*)_Ptr = *(long*)source;
    }

    internal static unsafe void DestroyRecordRangeTagged(CMovieRecord** first, CMovieRecord** last, std.RecordAllocator* allocator, std.AllocatorMarker marker) {
    }

    /// <summary>
    /// Subtracts the raw addresses and shifts right by 3 to count 8-byte slots, so 0x1000 to 0x1028
    /// is 40 bytes, which is 5. The arithmetic shift keeps the distance negative when _Last comes
    /// before _First.
    /// </summary>
    internal static unsafe long RecordDistance(CMovieRecord*** _First, CMovieRecord*** _Last) {
        return *(long*)_Last - *(long*)_First >> 3;
    }

    /// <summary>
    /// Uses the same saturation as AllocateRecordSlots: 4 gives 32, and any count above 2^61 - 1
    /// gives ulong.MaxValue.
    /// </summary>
    internal static ulong GetMaxRecordBytes(ulong _Count) {
        if (2305843009213693951ul >= _Count) {
            return _Count * 8ul;
        }
        return ulong.MaxValue;
    }

    internal static unsafe CMovieRecord** IdentityRecordArgAlt(CMovieRecord** _Arg) {
        return _Arg;
    }

    internal static unsafe CMovieRecord** IdentityRecordPtrAlt(CMovieRecord** _Ptr) {
        return _Ptr;
    }

    internal static unsafe long RecordDistanceTagged(CMovieRecord*** _First, CMovieRecord*** _Last, std.random_access_iterator_tag tag) {
        return *(long*)_Last - *(long*)_First >> 3;
    }

    internal static unsafe CMovieRecord** OffsetRecordPtr(CMovieRecord** _Src, long offset) {
        return _Src;
    }

    internal static unsafe void SetRecordIterator(CMovieRecord*** _It, CMovieRecord** _UIt) {
        *_It = _UIt;
    }

    /// <summary>
    /// Forwards every argument unchanged to FormatMessageW, the wide-character form, so lpBuffer
    /// receives UTF-16 text.
    /// </summary>
    internal static unsafe uint FormatMessage(uint dwFlags, void* lpSource, uint dwMessageId, uint dwLanguageId, char* lpBuffer, uint nSize, sbyte** Arguments) {
        return FormatMessageW(dwFlags, lpSource, dwMessageId, dwLanguageId, lpBuffer, nSize, Arguments);
    }

    internal static unsafe CibaSchedule.CAdvisePacket* IdentityAdvisePacket(CibaSchedule.CAdvisePacket* self) {
        return self;
    }
}
