/*
 * Static helpers for the MP4 muxer, its filter pins and a video renderer: fixed-offset pointer
 * accessors, COM pointer-slot checks, container node allocation, bitstream readers and handler
 * callbacks that return constants. Many helpers treat their argument as raw memory and read or
 * write its first 8-byte word. They therefore depend on the pointed-to structure keeping that
 * pointer field at offset zero. The COM slot checks raise errors through _com_issue_error instead
 * of returning codes, while the query helpers let one specific failure code pass. ReadBits,
 * ReadExpGolomb, ReadSignedExpGolomb and SkipBytes all pull bits one at a time through ReadBit, so
 * they share and advance the same read position in the NALUnit.
 */
#pragma warning disable 1591

internal unsafe partial class GlobalFunctions
{
    /// <summary>
    /// Raises the requested buffer count in the allocator properties to at least 50 and never
    /// lowers it; for example 8 becomes 50 while 64 stays 64. No other field is touched, and the
    /// return value is always 0, so callers never see a failure from here.
    /// </summary>
    internal static int EnsureMinBuffers(CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput* input, _AllocatorProperties* pProps)
    {
        if (pProps->cBuffers < 50)
        {
            pProps->cBuffers = 50;
        }
        
        return 0;
    }
    
    /// <summary>
    /// Upcasts the output pin and hands it to ReleasePin, so output pins share the base-pin release
    /// path.
    /// </summary>
    internal static void ReleaseOutputPin(CBaseOutputPin* pin)
    {
        ReleasePin((CBasePin*)pin);
    }
    
    /// <summary>
    /// Returns 0 for any output without reading it.
    /// </summary>
    internal static long GetZeroLong(CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxOutput* output)
    {
        return 0L;
    }
    
    /// <summary>
    /// Reads the first 8-byte word of the holder and reinterprets it as the writer pointer; a zero
    /// word yields null.
    /// </summary>
    internal static CaptureApp.CaptureCAM.Filters.mp4.muxer.MovieWriter* GetWriterPtr(CaptureApp.CaptureCAM.Filters.mp4.MovieWriterHolder* holder)
    {
        return (CaptureApp.CaptureCAM.Filters.mp4.muxer.MovieWriter*)(*((long*)holder));
    }
    
    /// <summary>
    /// Performs the same read as GetWriterPtr, so both must change together if the writer pointer
    /// ever moves off offset zero in the holder.
    /// </summary>
    internal static CaptureApp.CaptureCAM.Filters.mp4.muxer.MovieWriter* GetWriterPtrAlt(CaptureApp.CaptureCAM.Filters.mp4.MovieWriterHolder* holder)
    {
        return (CaptureApp.CaptureCAM.Filters.mp4.muxer.MovieWriter*)(*((long*)holder));
    }
    
    /// <summary>
    /// Delegates to DestroyWriter with the same holder.
    /// </summary>
    internal static void ResetWriter(CaptureApp.CaptureCAM.Filters.mp4.MovieWriterHolder* holder)
    {
        DestroyWriter(holder);
    }
    
    /// <summary>
    /// Treats the first word of the vector block as the start of a contiguous array of 8-byte
    /// entries and returns the address of slot _Pos. For _Pos 3 the result is base plus 24. No
    /// bounds check is made, so _Pos must be below the element count.
    /// </summary>
    internal static CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** GetElementAt(std.Block24H* vector, ulong _Pos)
    {
        return (CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput**)(*((long*)vector) + (long)(_Pos * 8UL));
    }
    
    internal static void AssignElement(std.Block24H* vector, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Val)
    {
        AssignElementCore(vector, _Val);
    }
    
    internal static void ClearVector(std.Block24H* vector)
    {
        ClearVectorCore(vector);
    }
    
    /// <summary>
    /// Only the first 8-byte word of each iterator, the node address, is compared, so two iterators
    /// on the same node are equal whatever else they hold.
    /// </summary>
    internal static bool IteratorNotEquals(std.SeekingListCheckedIterator* iterator, std.SeekingListCheckedIterator* _Right)
    {
        return *((long*)iterator) != *((long*)_Right);
    }
    
    internal static bool IteratorEquals(std.SeekingListCheckedIterator* iterator, std.SeekingListCheckedIterator* _Right)
    {
        return *((long*)iterator) == *((long*)_Right);
    }
    
    /// <summary>
    /// Returns the address 16 bytes into the current node, where the IMediaSeeking pointer is
    /// stored. The nodes freed in this file are 24 bytes, so this slot is their final 8 bytes.
    /// </summary>
    internal static IMediaSeeking** GetIteratorTarget(std.SeekingListIterator* iterator)
    {
        return (IMediaSeeking**)(*((long*)iterator) + 16L);
    }
    
    /// <summary>
    /// Copies only the node address, so the result refers to the same element as the source.
    /// </summary>
    internal static std.SeekingListIterator* CopyIterator(std.SeekingListConstIterator* iterator, std.SeekingListIterator* result)
    {
        *((long*)result) = *((long*)iterator);
        return result;
    }
    
    internal static void AssignFrameNode(std.Block24D* block, CaptureApp.CaptureCAM.Filters.mp4.qualeliaBlackFrame** _Val)
    {
        AssignFrameNodeCore(block, _Val);
    }
    
    /// <summary>
    /// True when the wrapped allocator pointer is non-zero; no call is made on the interface.
    /// </summary>
    internal static bool HasPointer(MemAllocatorPtr* pointer)
    {
        return *((long*)pointer) != 0L;
    }
    
    /// <summary>
    /// Fails through _com_issue_error instead of returning null, so callers can use the returned
    /// pointer directly.
    /// </summary>
    internal static IMemAllocator* GetPointerOrThrow(MemAllocatorPtr* pointer)
    {
        long value = *((long*)pointer);
        if (value == 0L)
        {
            _com_issue_error(-2147467261);
        }
        
        return (IMemAllocator*)value;
    }
    
    /// <summary>
    /// Zeroes the slot without any call on what it held, then returns the same wrapper so the call
    /// can be chained.
    /// </summary>
    internal static MemAllocatorPtr* ResetPointer(MemAllocatorPtr* result)
    {
        *((long*)result) = 0L;
        return result;
    }
    
    internal static bool IsNullChecked(MediaSeekingPtr* pointer, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(-2147467261);
        }
        
        return *((long*)pointer) != 0L;
    }
    
    /// <summary>
    /// Same read-and-raise pattern as GetPointerOrThrow, applied to the seeking interface slot.
    /// </summary>
    internal static IMediaSeeking* GetInterfaceOrThrow(MediaSeekingPtr* pointer)
    {
        long value = *((long*)pointer);
        if (value == 0L)
        {
            _com_issue_error(-2147467261);
        }
        
        return (IMediaSeeking*)value;
    }
    
    /// <summary>
    /// Detaches the interface: the old pointer is returned and the slot is set to zero, with no
    /// call made on the interface. The reference the slot held therefore passes to the caller.
    /// </summary>
    internal static IMediaSeeking* ReleaseInterface(MediaSeekingPtr* pointer)
    {
        long previous = *((long*)pointer);
        *((long*)pointer) = 0L;
        return (IMediaSeeking*)previous;
    }
    
    /// <summary>
    /// Raises the COM error when the sample slot is empty, otherwise returns the sample pointer.
    /// </summary>
    internal static IMediaSample* GetSampleOrThrow(MediaSamplePtr* pointer)
    {
        long value = *((long*)pointer);
        if (value == 0L)
        {
            _com_issue_error(-2147467261);
        }
        
        return (IMediaSample*)value;
    }
    
    /// <summary>
    /// Unchecked counterpart of GetSampleOrThrow: an empty slot comes back as null.
    /// </summary>
    internal static IMediaSample* GetSample(MediaSamplePtr* pointer)
    {
        return (IMediaSample*)(*((long*)pointer));
    }
    
    internal static MediaSamplePtr* ResetSample(MediaSamplePtr* result)
    {
        *((long*)result) = 0L;
        return result;
    }
    
    internal static bool IsStreamNullChecked(StreamPtr* pointer, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(-2147467261);
        }
        
        return *((long*)pointer) != 0L;
    }
    
    /// <summary>
    /// Same guard as IsStreamNullChecked, but the result is inverted: it returns true when the slot
    /// is empty.
    /// </summary>
    internal static bool IsStreamNull(StreamPtr* pointer, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(-2147467261);
        }
        
        return *((long*)pointer) == 0L;
    }
    
    /// <summary>
    /// Same read-and-raise pattern as GetSampleOrThrow, applied to the stream slot.
    /// </summary>
    internal static IStream* GetStreamOrThrow(StreamPtr* pointer)
    {
        long value = *((long*)pointer);
        if (value == 0L)
        {
            _com_issue_error(-2147467261);
        }
        
        return (IStream*)value;
    }
    
    internal static StreamPtr* ResetStream(StreamPtr* result)
    {
        *((long*)result) = 0L;
        return result;
    }
    
    /// <summary>
    /// Frees the 24-byte node whose address is the list's first word, through FreeNodeBlock.
    /// </summary>
    internal static void DestroyNodeBlock(std.SeekingList* list)
    {
        FreeNodeBlock((std.SeekingListAllocHolder*)list);
    }
    
    /// <summary>
    /// Reinterprets the vector value as the address of its first-element pointer, which relies on
    /// that pointer being the value's first field.
    /// </summary>
    internal static CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput*** GetInputArray(std.InputVectorValue* value)
    {
        return (CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput***)value;
    }
    
    internal static CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput*** GetInputArrayAlt(std.InputVectorValue* value)
    {
        return (CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput***)value;
    }
    
    /// <summary>
    /// A pure reinterpret cast; nothing is read or adjusted.
    /// </summary>
    internal static std.InputAllocator* CastToAllocatorBase(std.InputVectorValue* value)
    {
        return (std.InputAllocator*)value;
    }
    
    /// <summary>
    /// Does nothing for any range, because the elements are plain pointers that need no per-element
    /// destruction.
    /// </summary>
    internal static void NoOpRange(std.Block24H* vector, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _First, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Last)
    {
    }
    
    internal static IMediaSeeking** GetIteratorTargetAlt(std.SeekingListCheckedIterator* iterator)
    {
        return (IMediaSeeking**)(*((long*)iterator) + 16L);
    }
    
    /// <summary>
    /// Stores the node address as the iterator's only word. _Plist is ignored, so the iterator
    /// carries no link back to its list.
    /// </summary>
    internal static std.SeekingListIterator* InitIteratorNode(std.SeekingListIterator* result, std.SeekingListNode* _Pnode, std.SeekingListValue* _Plist)
    {
        *((long*)result) = (long)_Pnode;
        return result;
    }
    
    internal static std.SeekingListNode** GetNodePointer(std.SeekingListAllocHolder* holder)
    {
        return (std.SeekingListNode**)holder;
    }
    
    internal static std.SeekingListValue* GetListHead(std.SeekingListAllocHolder* holder)
    {
        return (std.SeekingListValue*)holder;
    }
    
    /// <summary>
    /// Frees the node whose address is the holder's first word and passes the 24-byte node size to
    /// delete.
    /// </summary>
    internal static void FreeNodeBlock(std.SeekingListAllocHolder* holder)
    {
        delete((void*)(*((long*)holder)), 24UL);
    }
    
    internal static void DestroyConstIterator(std.SeekingListConstIterator* iterator)
    {
        DestroyIteratorCore(iterator);
    }
    
    internal static std.SeekingListUncheckedIterator* CopyConstIterator(std.SeekingListConstIterator* iterator, std.SeekingListUncheckedIterator* result)
    {
        *((long*)result) = *((long*)iterator);
        return result;
    }
    
    internal static bool IsInterfaceNullChecked(MediaSeekingPtr* pointer, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(-2147467261);
        }
        
        return *((long*)pointer) == 0L;
    }
    
    internal static std.InputAllocator* CastToAllocatorBaseAlt(std.InputVectorBase* vector)
    {
        return (std.InputAllocator*)vector;
    }
    
    internal static std.InputAllocatorBase* CastToNodeAllocator(std.InputVectorValue* value)
    {
        return (std.InputAllocatorBase*)value;
    }
    
    internal static std.InputAllocatorBase* CastToNodeAllocatorAlt(std.InputVectorValue* value)
    {
        return (std.InputAllocatorBase*)value;
    }
    
    internal static void NoOpAllocator(std.InputVectorValue* value)
    {
    }
    
    internal static void NoOpRangeAlt(std.Block24H* vector, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _First, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Last)
    {
    }
    
    internal static std.SeekingListValue* CastToListHead(std.SeekingListBuffer* buffer)
    {
        return (std.SeekingListValue*)buffer;
    }
    
    /// <summary>
    /// Like InitIteratorNode, this writes only the node address, and _Plist is unused.
    /// </summary>
    internal static std.SeekingListUncheckedIterator* InitConstIteratorNode(std.SeekingListUncheckedIterator* result, std.SeekingListNode* _Pnode, std.SeekingListValue* _Plist)
    {
        *((long*)result) = (long)_Pnode;
        return result;
    }
    
    internal static std.SeekingListCheckedIterator* InitIteratorWrapper(std.SeekingListCheckedIterator* result, std.SeekingListNode* _Pnode, std.SeekingListValue* _Plist)
    {
        *((long*)result) = (long)_Pnode;
        return result;
    }
    
    /// <summary>
    /// Frees _Pnode as one 24-byte node; the holder is not read.
    /// </summary>
    internal static void FreeSingleNode(std.SeekingListAllocHolder* holder, std.SeekingListNode* _Pnode)
    {
        delete((void*)_Pnode, 24UL);
    }
    
    internal static std.InputAllocatorBase* CastToNodeAllocatorBase(std.InputVectorBase* vector)
    {
        return (std.InputAllocatorBase*)vector;
    }
    
    internal static std.InputAllocatorBase* CastToNodeAllocatorBaseAlt(std.InputVectorBase* vector)
    {
        return (std.InputAllocatorBase*)vector;
    }
    
    internal static std.SeekingListNodeIterator* InitNodeHead(std.SeekingListNodeIterator* result, std.SeekingListNode* _Pnode, std.SeekingListValue* _Plist)
    {
        *((long*)result) = (long)_Pnode;
        return result;
    }
    
    internal static std.SeekingNodeAllocator* CastToNodeHolder(std.SeekingListAllocHolder* holder)
    {
        return (std.SeekingNodeAllocator*)holder;
    }
    
    /// <summary>
    /// Passes null for both link arguments to AllocateHeadNodeCore.
    /// </summary>
    internal static std.SeekingListNode* AllocateHeadNode(std.SeekingListAllocHolder* holder)
    {
        return AllocateHeadNodeCore(holder, null, null);
    }
    
    internal static void FreeNodeFromAllocator(std.SeekingList* list, std.SeekingListNode* _Pnode)
    {
        delete((void*)_Pnode, 24UL);
    }
    
    internal static std.SeekingNodeAllocator* CastToNodeHolderAlt(std.SeekingListBuffer* buffer)
    {
        return (std.SeekingNodeAllocator*)buffer;
    }
    
    /// <summary>
    /// Allocates room for _Count 24-byte list nodes, taking one of three paths depending on the
    /// byte total.
    /// </summary>
    internal static std.SeekingListNode* AllocateNodes(std.SeekingNodeAllocator* allocator, ulong _Count)
    {
        ulong byteCount = _Count * 24UL;
        void* memory;
        // The bound is ulong.MaxValue divided by 24, and any count above it would overflow count
        // times 24 in 64 bits. Such a count is replaced by a request for ulong.MaxValue bytes.
        if (768614336404564650UL < _Count)
        {
            byteCount = ulong.MaxValue;
            memory = AllocateAligned(byteCount);
        }
        else if (byteCount < 4096UL)
        {
            // Requests under 4096 bytes go to @new, and a zero count yields null with no
            // allocation. For example, 100 nodes need 2400 bytes and take this path, while 200
            // nodes need 4800 bytes and go to AllocateAligned.
            memory = byteCount != 0UL ? @new(byteCount) : null;
        }
        else
        {
            memory = AllocateAligned(byteCount);
        }
        
        return (std.SeekingListNode*)memory;
    }
    
    internal static MemAllocatorPtr* NegotiateAllocator(MemAllocatorPtr* result, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxAllocator* p)
    {
        // QueryAllocator fills result. Any failing HRESULT except one specific code is raised, and
        // that code is let through, so the caller gets result as QueryAllocator left it.
        int hr = QueryAllocator(result, p);
        if (hr < 0 && hr != -2147467262)
        {
            _com_issue_error(hr);
        }
        
        return result;
    }
    
    internal static StreamPtr* ConnectPinChecked(StreamPtr* result, IPin* p)
    {
        // Unlike ResetAndConnectPin, this does not clear result first, so QueryStream receives
        // whatever the slot already held.
        int hr = QueryStream(result, p);
        if (hr < 0 && hr != -2147467262)
        {
            _com_issue_error(hr);
        }
        
        return result;
    }
    
    internal static StreamPtr* ResetAndConnectPin(StreamPtr* result, IPin* p)
    {
        *((long*)result) = 0L;
        // The slot was zeroed just before this call, so QueryStream starts from an empty slot. The
        // same tolerated failure code is let through as in ConnectPinChecked.
        int hr = QueryStream(result, p);
        if (hr < 0 && hr != -2147467262)
        {
            _com_issue_error(hr);
        }
        
        return result;
    }
    
    internal static MediaSeekingPtr* ResetAndConnectInterface(MediaSeekingPtr* result, IPin* p)
    {
        *((long*)result) = 0L;
        // Same zero-then-query sequence as ResetAndConnectPin, here for the seeking interface
        // through QuerySeeking.
        int hr = QuerySeeking(result, p);
        if (hr < 0 && hr != -2147467262)
        {
            _com_issue_error(hr);
        }
        
        return result;
    }
    
    internal static CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** GetFirstPointer(CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Ptr)
    {
        return _Ptr;
    }
    
    internal static void NoOpDestroy(std.InputAllocator* allocator, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Ptr)
    {
    }
    
    internal static CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** IdentityPointer(CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Arg)
    {
        return _Arg;
    }
    
    /// <summary>
    /// Copies one 8-byte entry from source into _Ptr; the allocator is not used.
    /// </summary>
    internal static void CopyPointer(std.InputAllocator* allocator, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Ptr, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** source)
    {
        *((long*)_Ptr) = *((long*)source);
    }
    
    internal static std.SeekingListValue* IdentityListHead(std.SeekingListValue* _Val)
    {
        return _Val;
    }
    
    internal static IMediaSeeking** IdentitySeekingPointer(IMediaSeeking** _Arg)
    {
        return _Arg;
    }
    
    internal static CaptureApp.CaptureCAM.Filters.mp4.qualeliaBlackFrame** IdentityFramePointer(CaptureApp.CaptureCAM.Filters.mp4.qualeliaBlackFrame** _Arg)
    {
        return _Arg;
    }
    
    internal static void CopyFramePointer(std.BlackFrameAllocator* allocator, CaptureApp.CaptureCAM.Filters.mp4.qualeliaBlackFrame** _Ptr, CaptureApp.CaptureCAM.Filters.mp4.qualeliaBlackFrame** source)
    {
        *((long*)_Ptr) = *((long*)source);
    }
    
    internal static void NoOpDestroyRange(CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _First, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Last, std.InputAllocator* _Al)
    {
    }
    
    internal static void FreeNodes(std.SeekingNodeAllocator* _Al, std.SeekingListNode* _Ptr)
    {
        delete((void*)_Ptr, 24UL);
    }
    
    internal static IMediaSeeking** IdentitySeekingPointerAlt(IMediaSeeking** _Val)
    {
        return _Val;
    }
    
    internal static void NoOpDestroySeeking(std.SeekingNodeAllocator* allocator, IMediaSeeking** _Ptr)
    {
    }
    
    internal static std.SeekingListNode** IdentityNodePointer(std.SeekingListNode** _Val)
    {
        return _Val;
    }
    
    internal static void CopyNodePointer(std.SeekingNodeAllocator* allocator, std.SeekingListNode** _Ptr, std.SeekingListNode** source)
    {
        *((long*)_Ptr) = *((long*)source);
    }
    
    /// <summary>
    /// Forwards to MoveInputRange with the vector reinterpreted as its allocator. The returned end
    /// pointer is dropped here and kept by MoveRangeUninitializedResult.
    /// </summary>
    internal static void MoveRangeUninitialized(std.Block24H* vector, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _First, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Last, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Dest)
    {
        MoveInputRange(_First, _Last, _Dest, (std.InputAllocator*)vector);
    }
    
    internal static CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** MoveRangeUninitializedResult(std.Block24H* vector, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _First, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Last, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Dest)
    {
        return MoveInputRange(_First, _Last, _Dest, (std.InputAllocator*)vector);
    }
    
    /// <summary>
    /// The fixed limit is ulong.MaxValue divided by 8, the largest count whose 8-byte element total
    /// still fits in 64 bits. AllocateInputArray uses the same bound.
    /// </summary>
    internal static ulong GetVectorMaxSize(std.Block24H* vector)
    {
        return 2305843009213693951UL;
    }
    
    internal static CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** AllocateInputArray(std.InputAllocator* allocator, ulong _Count)
    {
        ulong byteCount = _Count * 8UL;
        void* memory;
        if (2305843009213693951UL < _Count)
        {
            byteCount = ulong.MaxValue;
            memory = AllocateAligned(byteCount);
        }
        else if (byteCount < 4096UL)
        {
            memory = byteCount != 0UL ? @new(byteCount) : null;
        }
        else
        {
            memory = AllocateAligned(byteCount);
        }
        
        return (CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput**)memory;
    }
    
    internal static std.InputAllocator* IdentityAllocator(std.InputAllocator* allocator)
    {
        return allocator;
    }
    
    internal static std.SeekingNodeAllocator* IdentityNodeAllocator(std.SeekingNodeAllocator* allocator)
    {
        return allocator;
    }
    
    internal static ulong GetAllocatorMaxSize(std.InputAllocator* allocator)
    {
        return 2305843009213693951UL;
    }
    
    internal static std.InputAllocator* CastToAllocator(std.InputVectorValue* value)
    {
        return (std.InputAllocator*)value;
    }
    
    internal static void MoveRangeWithAllocator(std.Block24H* vector, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _First, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Last, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Dest, std.AllocatorMarker marker)
    {
        MoveInputRange(_First, _Last, _Dest, (std.InputAllocator*)vector);
    }
    
    /// <summary>
    /// The node-count limit is ulong.MaxValue divided by 24, matching the overflow bound in
    /// AllocateNodes.
    /// </summary>
    internal static ulong GetIteratorMaxSize(std.SeekingListConstIterator* iterator)
    {
        return 768614336404564650UL;
    }
    
    internal static std.InputAllocator* CastToAllocatorAlt(std.InputVectorBase* vector)
    {
        return (std.InputAllocator*)vector;
    }
    
    internal static ulong GetNodeMaxSize(std.SeekingNodeAllocator* allocator)
    {
        return 768614336404564650UL;
    }
    
    internal static std.SeekingNodeAllocator* CastToNodeAllocatorOnly(std.SeekingListAllocHolder* holder)
    {
        return (std.SeekingNodeAllocator*)holder;
    }
    
    internal static std.SeekingNodeAllocator* CastToNodeAllocatorOnlyAlt(std.SeekingListBuffer* buffer)
    {
        return (std.SeekingNodeAllocator*)buffer;
    }
    
    internal static IMediaSeeking** IdentitySeekingArg(IMediaSeeking** _Arg)
    {
        return _Arg;
    }
    
    internal static void NoOpMoveRange(CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _First, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Last, std.InputAllocator* allocator, std.AllocatorMarker marker)
    {
    }
    
    internal static void NoOpDestroyNodes(std.SeekingNodeAllocator* allocator, std.SeekingListNode** _Ptr)
    {
    }
    
    internal static std.SeekingListNode** IdentityNodeArg(std.SeekingListNode** _Arg)
    {
        return _Arg;
    }
    
    /// <summary>
    /// Subtracts the two stored addresses and shifts right by 3 to turn bytes into 8-byte entries,
    /// so a 40-byte gap gives 5. If _Last precedes _First, the count comes out negative.
    /// </summary>
    internal static long CountInputs(CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput*** _First, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput*** _Last)
    {
        return (*((long*)_Last) - *((long*)_First)) >> 3;
    }
    
    internal static void CopySeekingPointer(std.SeekingNodeAllocator* allocator, IMediaSeeking** _Ptr, IMediaSeeking** source)
    {
        *((long*)_Ptr) = *((long*)source);
    }
    
    internal static CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** IdentityInputPointer(CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Ptr)
    {
        return _Ptr;
    }
    
    /// <summary>
    /// Computes the same count as CountInputs; the tag only selects this overload.
    /// </summary>
    internal static long CountInputsRandomAccess(CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput*** _First, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput*** _Last, std.random_access_iterator_tag category)
    {
        return (*((long*)_Last) - *((long*)_First)) >> 3;
    }
    
    internal static CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** AdvanceInputPointer(CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _Src, long offset)
    {
        return _Src;
    }
    
    /// <summary>
    /// Writes nothing into result and returns it as given; the tag carries no data.
    /// </summary>
    internal static std._Really_trivial_ptr_iterator_tag* GetIteratorCategory(std._Really_trivial_ptr_iterator_tag* result, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput*** _First, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput*** _Last)
    {
        return result;
    }
    
    /// <summary>
    /// Stores the raw element pointer into the iterator slot.
    /// </summary>
    internal static void SetIteratorPointer(CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput*** _It, CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput** _UIt)
    {
        *_It = _UIt;
    }
    
    internal static IUnknown* IdentityUnknown(IUnknown* unknown)
    {
        return unknown;
    }
    
    /// <summary>
    /// Builds the value most significant bit first, shifting each ReadBit result in at the bottom,
    /// so reading 1, 0, 1 with nBits 3 gives 5. An nBits of zero or below reads nothing and returns
    /// 0. More than 32 bits shifts the earliest bits out of the result.
    /// </summary>
    internal static uint ReadBits(CaptureApp.CaptureCAM.Filters.mp4.muxer.NALUnit* nalu, int nBits)
    {
        uint iVal1 = 0U;
        if (nBits > 0)
        {
            do
            {
                iVal1 = ReadBit(nalu) | (iVal1 << 1);
                nBits = nBits - 1;
            }
            while (nBits > 0);
        }
        
        return iVal1;
    }
    
    /// <summary>
    /// Decodes an unsigned Exp-Golomb code. It counts zero bits up to the first 1, consumes that 1,
    /// then reads as many further bits as the suffix. The result is 2 to the power of the zero
    /// count, plus the suffix, minus 1. For bits 0 0 1 0 1 there are two zeros and the suffix 01 is
    /// 1, giving 4 + 1 - 1 = 4; a lone 1 bit gives 0.
    /// </summary>
    internal static uint ReadExpGolomb(CaptureApp.CaptureCAM.Filters.mp4.muxer.NALUnit* nalu)
    {
        int readBits = 0;
        while (ReadBit(nalu) == 0U)
        {
            readBits = readBits + 1;
        }
        
        int iCount = readBits;
        uint iVal2 = 0U;
        if (readBits > 0)
        {
            do
            {
                iVal2 = ReadBit(nalu) | (iVal2 << 1);
                iCount = iCount - 1;
            }
            while (iCount > 0);
        }
        
        return (1U << readBits) + iVal2 - 1U;
    }
    
    /// <summary>
    /// Maps the unsigned code to a signed one with magnitude (code + 1) / 2: odd codes become
    /// positive and even codes negative. Codes 0, 1, 2, 3 and 4 give 0, 1, -1, 2 and -2.
    /// </summary>
    internal static int ReadSignedExpGolomb(CaptureApp.CaptureCAM.Filters.mp4.muxer.NALUnit* nalu)
    {
        int iRet;
        uint iVal = ReadExpGolomb(nalu);
        iRet = (int)((iVal + 1U) >> 1);
        if ((iVal & 1U) == 0U)
        {
            iRet = -iRet;
        }
        
        return iRet;
    }
    
    /// <summary>
    /// Consumes up to size signed Exp-Golomb deltas from the NAL unit without keeping them. Each
    /// delta is added to the previous value modulo 256, starting from 8, and pos keeps the last
    /// non-zero value. Once a sum reaches 0, no further bits are read for the remaining iterations.
    /// For example, from 8, a delta of -8 gives (-8 + 8 + 256) % 256 = 0, so only one code is read.
    /// </summary>
    internal static void SkipBytes(int size, CaptureApp.CaptureCAM.Filters.mp4.muxer.NALUnit* pnalu)
    {
        int iVal;
        int i;
        int pos = 8;
        iVal = 8;
        if (0 < size)
        {
            i = size;
            do
            {
                if (iVal != 0)
                {
                    iVal = (ReadSignedExpGolomb(pnalu) + pos + 256) % 256;
                }
                
                pos = iVal == 0 ? pos : iVal;
                i = i - 1;
            }
            while ((uint)i > 0u);
        }
    }
    
    /// <summary>
    /// The base handler gives fixed answers: never a key frame, and WriteSampleNotHandled reports
    /// false for any sample.
    /// </summary>
    internal static bool IsTypeHandlerKeyFrame(CaptureApp.CaptureCAM.Filters.mp4.muxer.TypeHandler* handler)
    {
        return false;
    }
    
    internal static bool WriteSampleNotHandled(CaptureApp.CaptureCAM.Filters.mp4.muxer.TypeHandler* handler, IMediaSample* pSample, long tNewStart)
    {
        return false;
    }
    
    /// <summary>
    /// Returns the same constant code as GetH264FourCc and GetHmiCamFourCc; the AAC and Wave
    /// handlers return a different shared constant.
    /// </summary>
    internal static uint GetDivxFourCc(CaptureApp.CaptureCAM.Filters.mp4.muxer.DivxHandler* handler)
    {
        return 1986618469U;
    }
    
    /// <summary>
    /// Writes nothing into the atom, as do the other handlers' Write…Atom methods below.
    /// </summary>
    internal static void WriteDivxAtom(CaptureApp.CaptureCAM.Filters.mp4.muxer.DivxHandler* handler, CaptureApp.CaptureCAM.Filters.mp4.muxer.Atom* patm)
    {
    }
    
    internal static bool IsDivxVideo(CaptureApp.CaptureCAM.Filters.mp4.muxer.DivxHandler* handler)
    {
        return true;
    }
    
    internal static bool IsDivxAudio(CaptureApp.CaptureCAM.Filters.mp4.muxer.DivxHandler* handler)
    {
        return false;
    }
    
    /// <summary>
    /// Constant 30, matching the H264 and HMI cam handlers; the AAC and Wave handlers return 50.
    /// </summary>
    internal static int GetDivxFrameRate(CaptureApp.CaptureCAM.Filters.mp4.muxer.DivxHandler* handler)
    {
        return 30;
    }
    
    /// <summary>
    /// Constant 90000, the same for each of the three video handlers.
    /// </summary>
    internal static int GetDivxTimeScale(CaptureApp.CaptureCAM.Filters.mp4.muxer.DivxHandler* handler)
    {
        return 90000;
    }
    
    internal static uint GetH264FourCc(CaptureApp.CaptureCAM.Filters.mp4.muxer.H264Handler* handler)
    {
        return 1986618469U;
    }
    
    internal static void WriteH264Atom(CaptureApp.CaptureCAM.Filters.mp4.muxer.H264Handler* handler, CaptureApp.CaptureCAM.Filters.mp4.muxer.Atom* patm)
    {
    }
    
    internal static bool IsH264Video(CaptureApp.CaptureCAM.Filters.mp4.muxer.H264Handler* handler)
    {
        return true;
    }
    
    internal static bool IsH264Audio(CaptureApp.CaptureCAM.Filters.mp4.muxer.H264Handler* handler)
    {
        return false;
    }
    
    internal static int GetH264FrameRate(CaptureApp.CaptureCAM.Filters.mp4.muxer.H264Handler* handler)
    {
        return 30;
    }
    
    internal static int GetH264TimeScale(CaptureApp.CaptureCAM.Filters.mp4.muxer.H264Handler* handler)
    {
        return 90000;
    }
    
    internal static uint GetAacFourCc(CaptureApp.CaptureCAM.Filters.mp4.muxer.AACHandler* handler)
    {
        return 1936684398U;
    }
    
    internal static void WriteAacAtom(CaptureApp.CaptureCAM.Filters.mp4.muxer.AACHandler* handler, CaptureApp.CaptureCAM.Filters.mp4.muxer.Atom* patm)
    {
    }
    
    internal static bool IsAacVideo(CaptureApp.CaptureCAM.Filters.mp4.muxer.AACHandler* handler)
    {
        return false;
    }
    
    internal static bool IsAacAudio(CaptureApp.CaptureCAM.Filters.mp4.muxer.AACHandler* handler)
    {
        return true;
    }
    
    /// <summary>
    /// The AAC handler reports 50 and, like the Wave handler, 0 for both channel count and sample
    /// size.
    /// </summary>
    internal static int GetAacFrameRate(CaptureApp.CaptureCAM.Filters.mp4.muxer.AACHandler* handler)
    {
        return 50;
    }
    
    internal static int GetAacChannelCount(CaptureApp.CaptureCAM.Filters.mp4.muxer.AACHandler* handler)
    {
        return 0;
    }
    
    internal static int GetAacSampleSize(CaptureApp.CaptureCAM.Filters.mp4.muxer.AACHandler* handler)
    {
        return 0;
    }
    
    internal static uint GetHmiCamFourCc(CaptureApp.CaptureCAM.Filters.mp4.muxer.qualeliaHMICamHandler* handler)
    {
        return 1986618469U;
    }
    
    internal static void WriteHmiCamAtom(CaptureApp.CaptureCAM.Filters.mp4.muxer.qualeliaHMICamHandler* handler, CaptureApp.CaptureCAM.Filters.mp4.muxer.Atom* patm)
    {
    }
    
    internal static bool IsHmiCamVideo(CaptureApp.CaptureCAM.Filters.mp4.muxer.qualeliaHMICamHandler* handler)
    {
        return true;
    }
    
    internal static bool IsHmiCamAudio(CaptureApp.CaptureCAM.Filters.mp4.muxer.qualeliaHMICamHandler* handler)
    {
        return false;
    }
    
    internal static int GetHmiCamFrameRate(CaptureApp.CaptureCAM.Filters.mp4.muxer.qualeliaHMICamHandler* handler)
    {
        return 30;
    }
    
    internal static int GetHmiCamTimeScale(CaptureApp.CaptureCAM.Filters.mp4.muxer.qualeliaHMICamHandler* handler)
    {
        return 90000;
    }
    
    internal static uint GetWaveFourCc(CaptureApp.CaptureCAM.Filters.mp4.muxer.WaveHandler* handler)
    {
        return 1936684398U;
    }
    
    internal static void WriteWaveAtom(CaptureApp.CaptureCAM.Filters.mp4.muxer.WaveHandler* handler, CaptureApp.CaptureCAM.Filters.mp4.muxer.Atom* patm)
    {
    }
    
    internal static bool IsWaveVideo(CaptureApp.CaptureCAM.Filters.mp4.muxer.WaveHandler* handler)
    {
        return false;
    }
    
    internal static bool IsWaveAudio(CaptureApp.CaptureCAM.Filters.mp4.muxer.WaveHandler* handler)
    {
        return true;
    }
    
    /// <summary>
    /// Same constant 50 as GetAacFrameRate.
    /// </summary>
    internal static int GetWaveFrameRate(CaptureApp.CaptureCAM.Filters.mp4.muxer.WaveHandler* handler)
    {
        return 50;
    }
    
    internal static int GetWaveChannelCount(CaptureApp.CaptureCAM.Filters.mp4.muxer.WaveHandler* handler)
    {
        return 0;
    }
    
    internal static int GetWaveSampleSize(CaptureApp.CaptureCAM.Filters.mp4.muxer.WaveHandler* handler)
    {
        return 0;
    }
    
    internal static int AbsoluteValue(int _X)
    {
        return System.Math.Abs(_X);
    }
    
    /// <summary>
    /// Runs DestroyCursorCore first, then frees the 24-byte object only when bit 0 of flags is set;
    /// with that bit clear, the memory stays allocated. The same address is returned either way.
    /// </summary>
    internal static void* DeleteCursor(CaptureApp.CaptureCAM.Filters.CibaHMICamCursor* cursor, uint flags)
    {
        DestroyCursorCore(cursor);
        if ((flags & 1U) != 0U)
        {
            delete((void*)cursor, 24UL);
        }
        
        return (void*)cursor;
    }
    
    /// <summary>
    /// Allocates 416 bytes and constructs the decoder in place. The finally block frees the memory
    /// only when construction did not complete, so an exception from ConstructHmiCamDecoder does
    /// not leave the block allocated. A successful construction keeps the block.
    /// </summary>
    internal static CUnknown* CreateHmiCamDecoder(IUnknown* punk, int* phr)
    {
        CaptureApp.CaptureCAM.Filters.CibaHMICamDecoder* decoder;
        CaptureApp.CaptureCAM.Filters.CibaHMICamDecoder* pNewObject = (CaptureApp.CaptureCAM.Filters.CibaHMICamDecoder*)@new(416UL);
        bool constructed = false;
        try
        {
            if (pNewObject != null)
            {
                decoder = ConstructHmiCamDecoder(pNewObject, punk, phr);
            }
            else
            {
                decoder = null;
            }
            
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)pNewObject, 416UL);
            }
        }
        
        // A null decoder, from a failed allocation or a null construction result, stores an error
        // code into phr when phr is given and then returns null.
        if (decoder == null && phr != null)
        {
            *phr = -2147024882;
        }
        
        return (CUnknown*)decoder;
    }
    
    /// <summary>
    /// Passes the handle, size and buffer straight through to GetObjectW.
    /// </summary>
    internal static int GetObject(void* h, int c, void* pv)
    {
        return GetObjectW(h, c, pv);
    }
    
    /// <summary>
    /// The timer's first byte is its running flag, and any non-zero value counts as running.
    /// </summary>
    internal static bool IsTimerRunning(CaptureApp.CaptureCAM.Utility.CHiResTimer* timer)
    {
        return *((byte*)timer) != 0;
    }
    
    /// <summary>
    /// Zeroes the first word of the container base and returns the same pointer.
    /// </summary>
    internal static std._Container_base12* ResetContainerBase(std._Container_base12* container)
    {
        *((long*)container) = 0L;
        return container;
    }
    
    internal static void NoOpIteratorBase(std._Iterator_base12* iterator)
    {
    }
    
    internal static void NoOpContainerBase(std._Container_base12* container)
    {
    }
    
    /// <summary>
    /// _time64 returns the current time in seconds and also stores it in *_Time when _Time is
    /// non-null.
    /// </summary>
    internal static long GetCurrentTime(long* _Time)
    {
        return _time64(_Time);
    }
    
    /// <summary>
    /// Returns the constant version 1 for any renderer.
    /// </summary>
    internal static int GetRendererVersion(CaptureApp.CaptureCAM.Renderer.CQualeliaVideoRenderer* renderer)
    {
        return 1;
    }
    
    /// <summary>
    /// These getters write fixed values and ignore renderer. Brightness, gamma, hue and offset
    /// default to 0; contrast, saturation and zoom default to 1. Hue has a minimum of -1, sharpness
    /// and zoom a maximum of 10, and rotation ranges from -180 to 180.
    /// </summary>
    internal static void GetBrightnessDefault(CaptureApp.CaptureCAM.Renderer.CQualeliaVideoRenderer* renderer, float* fValue)
    {
        *fValue = 0f;
    }
    
    internal static void GetContrastDefault(CaptureApp.CaptureCAM.Renderer.CQualeliaVideoRenderer* renderer, float* fValue)
    {
        *fValue = 1f;
    }
    
    internal static void GetHueMinimum(CaptureApp.CaptureCAM.Renderer.CQualeliaVideoRenderer* renderer, float* fValue)
    {
        *fValue = -1f;
    }
    
    internal static void GetSaturationDefault(CaptureApp.CaptureCAM.Renderer.CQualeliaVideoRenderer* renderer, float* fValue)
    {
        *fValue = 1f;
    }
    
    internal static void GetSharpnessMaximum(CaptureApp.CaptureCAM.Renderer.CQualeliaVideoRenderer* renderer, float* fValue)
    {
        *fValue = 10f;
    }
    
    internal static void GetGammaDefault(CaptureApp.CaptureCAM.Renderer.CQualeliaVideoRenderer* renderer, float* fValue)
    {
        *fValue = 0f;
    }
    
    internal static void GetHueDefault(CaptureApp.CaptureCAM.Renderer.CQualeliaVideoRenderer* renderer, float* fValue)
    {
        *fValue = 0f;
    }
    
    internal static void GetRotationMaximum(CaptureApp.CaptureCAM.Renderer.CQualeliaVideoRenderer* renderer, float* fValue)
    {
        *fValue = 180f;
    }
    
    internal static void GetRotationMinimum(CaptureApp.CaptureCAM.Renderer.CQualeliaVideoRenderer* renderer, float* fValue)
    {
        *fValue = -180f;
    }
    
    internal static void GetZoomDefault(CaptureApp.CaptureCAM.Renderer.CQualeliaVideoRenderer* renderer, float* fValue)
    {
        *fValue = 1f;
    }
    
    internal static void GetZoomMaximum(CaptureApp.CaptureCAM.Renderer.CQualeliaVideoRenderer* renderer, float* fValue)
    {
        *fValue = 10f;
    }
    
    internal static void GetOffsetDefault(CaptureApp.CaptureCAM.Renderer.CQualeliaVideoRenderer* renderer, float* fValue)
    {
        *fValue = 0f;
    }
    
    internal static void NoOpRyBase(std.ProxyHolder* holder)
    {
    }
    
    internal static void NoOpRzBase(std.ProxyPointer* proxy)
    {
    }
    
    /// <summary>
    /// Reinterprets the holder as a proxy pointer and returns what GetProxyPointer yields for it.
    /// </summary>
    internal static ulong* GetRyAsRz(std.ProxyHolder* holder)
    {
        return GetProxyPointer((std.ProxyPointer*)holder);
    }
    
    internal static void DestroySc(std.ProxyContainer* container)
    {
        DestroyProxyContainer(container);
    }
    
    /// <summary>
    /// Treats the handle as string data and releases it through ReleaseAtlStringData.
    /// </summary>
    internal static void DestroyAtlString(ATL.NativeHandle* handle)
    {
        ReleaseAtlStringData((ATL.AtlStringData*)handle);
    }
    
    /// <summary>
    /// The first word of the string data is the character buffer address.
    /// </summary>
    internal static char* GetAtlBuffer(ATL.AtlStringData* data)
    {
        return (char*)(*((long*)data));
    }
    
    /// <summary>
    /// A pure reinterpret cast of the container; no fields are read.
    /// </summary>
    internal static std.DequeIterator* CastSeToSf(std.ContainerBase* container)
    {
        return (std.DequeIterator*)container;
    }
    
    internal static std.VectorIterator* CastSeToSg(std.ContainerBase* container)
    {
        return (std.VectorIterator*)container;
    }
    
    internal static void NoOpSe(std.ContainerBase* container)
    {
    }
    
    /// <summary>
    /// Frees the container's buffer through FreeBuffer.
    /// </summary>
    internal static void ResetSe(std.ContainerBase* container)
    {
        FreeBuffer(container);
    }
    
    internal static ulong* AllocateSgNodes(std.VectorIterator* iterator, ulong _Count)
    {
        ulong byteCount = _Count * 8UL;
        void* memory;
        if (2305843009213693951UL < _Count)
        {
            byteCount = ulong.MaxValue;
            memory = AllocateAligned(byteCount);
        }
        else if (byteCount < 4096UL)
        {
            memory = byteCount != 0UL ? @new(byteCount) : null;
        }
        else
        {
            memory = AllocateAligned(byteCount);
        }
        
        return (ulong*)memory;
    }
    
    /// <summary>
    /// Returns the manager that GetDefaultStringManager yields.
    /// </summary>
    internal static ATL.IAtlStringMgr* GetAtlStringManager()
    {
        return GetDefaultStringManager();
    }
    
    internal static std.DequeIterator* CastSiToSf(std.ContainerView* view)
    {
        return (std.DequeIterator*)view;
    }
    
    internal static std.VectorIterator* CastSiToSg(std.ContainerView* view)
    {
        return (std.VectorIterator*)view;
    }
    
    /// <summary>
    /// Assignment does nothing here, so the proxy on the left keeps its value.
    /// </summary>
    internal static void NoOpRzAssign(std.ProxyPointer* proxy, std.ProxyPointer* _Right)
    {
    }
}

#pragma warning restore 1591
