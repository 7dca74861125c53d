internal partial class GlobalFunctions
{
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.qualeliaBlackFrame*** PassThroughBlackFrameRef(CaptureApp.CaptureCAM.Filters.mp4.qualeliaBlackFrame*** _Arg) { return _Arg; }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.hs* AsHsPointer(CaptureApp.CaptureCAM.Filters.mp4.hs* _Arg) { return _Arg; }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.hs* AsHsPointerCopy(CaptureApp.CaptureCAM.Filters.mp4.hs* _Arg) { return _Arg; }
    /// <summary>
    /// Reads the first four bytes at b as a signed int. Nothing is checked, so b must be non-null
    /// and point to at least four readable bytes.
    /// </summary>
    internal static unsafe int GetDurationIndexValue(CaptureApp.CaptureCAM.Filters.mp4.muxer.DurationIndex* b) { return *((int*)b); }
    /// <summary>
    /// The int read from b is widened to long before the multiply, so the product is computed in 64
    /// bits and the division truncates toward zero. For a stored value of 90000 and t of 15000000,
    /// the result is 90000 * 15000000 / 10000000 = 135000.
    /// </summary>
    internal static unsafe long ScaleDurationIndex(CaptureApp.CaptureCAM.Filters.mp4.muxer.DurationIndex* b, long t) { return ((*((int*)b) * t) / (long)10000000); }
    /// <summary>
    /// Returns the constant 90000 for every writer. b is never read, so a null pointer is accepted.
    /// </summary>
    internal static unsafe int GetMovieTimeScale(CaptureApp.CaptureCAM.Filters.mp4.muxer.MovieWriter* b) { return 90000; }
    /// <summary>
    /// Forwards to the CRT _gmtime64 and returns the tm pointer that call gives, including its null
    /// result for times it cannot convert.
    /// </summary>
    internal static unsafe tm* ConvertToBrokenDownUtc(long* _Time) { return _gmtime64(_Time); }
    /// <summary>
    /// Does the reverse of ConvertToBrokenDownUtc through _mkgmtime64: the fields of _Tm are read
    /// as UTC and the call's 64-bit seconds value is returned unchanged.
    /// </summary>
    internal static unsafe long ConvertFromBrokenDownUtc(tm* _Tm) { return _mkgmtime64(_Tm); }
    /// <summary>
    /// _time64 returns the current time and also stores it through _Time when that pointer is
    /// non-null, so callers may pass null.
    /// </summary>
    internal static unsafe long GetCurrentUnixTime(long* _Time) { return _time64(_Time); }
    /// <summary>
    /// Each of these four disposers reinterprets its list as Block24G and hands it to hfb, so every
    /// list type passed here must share that block layout.
    /// </summary>
    internal static unsafe void DisposeSizeIndex(CaptureApp.CaptureCAM.Filters.mp4.muxer.SizeIndex* b) { hfb(((Block24G*)b)); }
    internal static unsafe void DisposeLongList(CaptureApp.CaptureCAM.Filters.mp4.muxer.ListOfLongs* b) { hfb(((Block24G*)b)); }
    internal static unsafe void DisposePairList(CaptureApp.CaptureCAM.Filters.mp4.muxer.ListOfPairs* b) { hfb(((Block24G*)b)); }
    internal static unsafe void DisposeI64List(CaptureApp.CaptureCAM.Filters.mp4.muxer.ListOfI64* b) { hfb(((Block24G*)b)); }
    /// <summary>
    /// Compares the first eight bytes at both addresses as longs and returns true only when they
    /// differ. Nothing beyond those eight bytes is examined.
    /// </summary>
    internal static unsafe bool IsSameLongHandle(std.ph* b, std.ph* _Right) { return *((long*)b) != *((long*)_Right); }
    /// <summary>
    /// Treats the first eight bytes at b as a pointer and returns it without dereferencing it, so a
    /// cleared iterator yields null.
    /// </summary>
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.cz* ReadIteratorCurrent(std.pi* b) { return *((CaptureApp.CaptureCAM.Filters.mp4.cz**)b); }
    /// <summary>
    /// Zeroes the stored pointer and returns the same address, so the call can be chained into
    /// another helper.
    /// </summary>
    internal static unsafe std.pi* ClearIterator(std.pi* b) { *((long*)b) = 0; return b; }
    /// <summary>
    /// The element address is the base pointer stored at b plus _Pos times 16; for _Pos 3 the
    /// result is base plus 48. No check against the vector's length is made.
    /// </summary>
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.cz* OffsetVectorElement(Block24F* b, ulong _Pos) { return (CaptureApp.CaptureCAM.Filters.mp4.cz*)((long)(_Pos * 16ul) + *((long*)b)); }
    /// <summary>
    /// Copies the stored base pointer from b into c and returns c, so c starts at the first
    /// element.
    /// </summary>
    internal static unsafe std.pi* CopyVectorBegin(Block24F* b, std.pi* c) { *((long*)c) = *((long*)b); return c; }
    /// <summary>
    /// Hands both pointers to hbt unchanged; the vector and value are not inspected here.
    /// </summary>
    internal static unsafe void AssignVectorItem(Block24F* b, CaptureApp.CaptureCAM.Filters.mp4.cz* _Val) { hbt(b, _Val); }
    internal static unsafe void DestroyVectorStorage(Block24F* b) { hed(b); }
    /// <summary>
    /// ReadAtomHead and ReadAtomRef behave identically: both return the pointer stored in the first
    /// eight bytes of b.
    /// </summary>
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.muxer.Atom* ReadAtomHead(NativeRecord* b) { return *((CaptureApp.CaptureCAM.Filters.mp4.muxer.Atom**)b); }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.muxer.Atom* ReadAtomRef(NativeRecord* b) { return *((CaptureApp.CaptureCAM.Filters.mp4.muxer.Atom**)b); }
    internal static unsafe void DestroyAtomList(NativeRecord* b) { hef(b); }
    /// <summary>
    /// Uses the same pattern as the atom readers: the first eight bytes at b are returned as a
    /// pointer, and both TrackWriter readers behave identically.
    /// </summary>
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.muxer.TrackWriter* ReadTrackWriterPointer(CaptureApp.CaptureCAM.Filters.mp4.cz* b) { return *((CaptureApp.CaptureCAM.Filters.mp4.muxer.TrackWriter**)b); }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.muxer.TrackWriter* ReadTrackWriterRef(CaptureApp.CaptureCAM.Filters.mp4.cz* b) { return *((CaptureApp.CaptureCAM.Filters.mp4.muxer.TrackWriter**)b); }
    internal static unsafe void DestroyTrackElement(CaptureApp.CaptureCAM.Filters.mp4.cz* b) { heh(b); }
    /// <summary>
    /// The value slot sits 16 bytes past the node pointer stored at b, so a stored pointer of 4096
    /// gives 4112. The node pointer must be non-null, because a zero pointer would produce address
    /// 16.
    /// </summary>
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.pk* GetNodeValueSlot(std.pj* b) { return (CaptureApp.CaptureCAM.Filters.mp4.pk*)((*((long*)b)) + 16); }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.muxer.TypeHandler* ReadTypeHandlerPointer(CaptureApp.CaptureCAM.Filters.mp4.da* b) { return *((CaptureApp.CaptureCAM.Filters.mp4.muxer.TypeHandler**)b); }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.muxer.TypeHandler* ReadTypeHandlerRef(CaptureApp.CaptureCAM.Filters.mp4.da* b) { return *((CaptureApp.CaptureCAM.Filters.mp4.muxer.TypeHandler**)b); }
    internal static unsafe void DestroyTypeHandlerList(CaptureApp.CaptureCAM.Filters.mp4.da* b) { heu(b); }
    /// <summary>
    /// Uses the same addressing as OffsetVectorElement: stored base plus _Pos times 16, with no
    /// length check.
    /// </summary>
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.dl* OffsetSampleEntry(Block24G* b, ulong _Pos) { return (CaptureApp.CaptureCAM.Filters.mp4.dl*)((long)(_Pos * 16ul) + *((long*)b)); }
    internal static unsafe void AssignSampleEntry(Block24G* b, CaptureApp.CaptureCAM.Filters.mp4.dl* _Val) { hcw(b, _Val); }
    internal static unsafe void DisposeSampleEntries(Block24G* b) { hfb(b); }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.muxer.MediaChunk* ReadMediaChunkPointer(CaptureApp.CaptureCAM.Filters.mp4.pk* b) { return *((CaptureApp.CaptureCAM.Filters.mp4.muxer.MediaChunk**)b); }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.muxer.MediaChunk* ReadMediaChunkRef(CaptureApp.CaptureCAM.Filters.mp4.pk* b) { return *((CaptureApp.CaptureCAM.Filters.mp4.muxer.MediaChunk**)b); }
    internal static unsafe void DestroyMediaChunkList(CaptureApp.CaptureCAM.Filters.mp4.pk* b) { hfd(b); }
    /// <summary>
    /// Returns true only when the two stored 64-bit values differ.
    /// </summary>
    internal static unsafe bool IsSameHandleValue(std.pf* b, std.pf* _Right) { return *((long*)b) != *((long*)_Right); }
    /// <summary>
    /// As in GetNodeValueSlot, the slot is 16 bytes past the stored node pointer.
    /// </summary>
    internal static unsafe IMediaSample** GetSampleSlotPointer(std.pm* b) { return (IMediaSample**)((*((long*)b)) + 16); }
    /// <summary>
    /// Clears the stored pointer and returns b for chaining.
    /// </summary>
    internal static unsafe std.pm* ResetSampleIterator(std.pm* b) { *((long*)b) = 0; return b; }
    internal static unsafe std.pm* CopySampleIterator(std.dc* b, std.pm* c) { *((long*)c) = *((long*)b); return c; }
    /// <summary>
    /// Both node-buffer destroyers only reinterpret the pointer and delegate. The block size freed
    /// is fixed by the callee: 32 bytes here and 24 for the dm variant.
    /// </summary>
    internal static unsafe void DestroyNodeBuffer(std.pn* b) { DeallocateNodeBlock(((std.ps*)b)); }
    internal static unsafe void DestroyDmNodeBuffer(std.po* b) { DeallocateDmNodeBlock(((std.dm*)b)); }
    /// <summary>
    /// Returns true only when the two stored longs are equal, the opposite of IsSameLongHandle's
    /// result for the same inputs.
    /// </summary>
    internal static unsafe bool IsDifferentHandle(std.ph* b, std.ph* _Right) { return (*((long*)b) == *((long*)_Right)); }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.cz* ReadHandleTarget(std.ph* b) { return *((CaptureApp.CaptureCAM.Filters.mp4.cz**)b); }
    internal static unsafe std.ph* ResetHandle(std.ph* b) { *((long*)b) = 0; return b; }
    /// <summary>
    /// Moves the stored pointer forward by one 16-byte step, so after three calls from base B it
    /// points at B plus 48. No end check is made.
    /// </summary>
    internal static unsafe std.pi* AdvanceIterator(std.pi* b) { *((long*)b) += 16; return b; }
    /// <summary>
    /// Only _Parg is stored and _Pvector is ignored, so the iterator carries no link back to its
    /// container.
    /// </summary>
    internal static unsafe std.pi* InitIteratorFromPointer(std.pi* b, CaptureApp.CaptureCAM.Filters.mp4.cz* _Parg, std._Container_base0* _Pvector) { *((long*)b) = (long)_Parg; return b; }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.cz** CastToElementPointerSlot(std.dj* b) { return ((CaptureApp.CaptureCAM.Filters.mp4.cz**)b); }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.cz** CastToElementPointerSlotAlt(std.dj* b) { return ((CaptureApp.CaptureCAM.Filters.mp4.cz**)b); }
    internal static unsafe std.du* CastToDuPointer(std.dj* b) { return ((std.du*)b); }
    internal static unsafe std.pp* CastToPpPointer(std.dj* b) { return ((std.pp*)b); }
    /// <summary>
    /// Does nothing: the range arguments are accepted and discarded, so calling it leaves the
    /// vector as it was.
    /// </summary>
    internal static unsafe void NoOpVectorFill(Block24F* b, CaptureApp.CaptureCAM.Filters.mp4.cz* first, CaptureApp.CaptureCAM.Filters.mp4.cz* last) { }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.pk* GetListNodeValueSlot(std.pd* b) { return (CaptureApp.CaptureCAM.Filters.mp4.pk*)((*((long*)b)) + 16); }
    /// <summary>
    /// Stores the node pointer as the iterator's only state; _Plist is not recorded.
    /// </summary>
    internal static unsafe std.pj* InitNodeIterator(std.pj* b, std.pq* _Pnode, std.pr* _Plist) { *((long*)b) = (long)_Pnode; return b; }
    internal static unsafe std.pq** CastToNodePointerSlot(std.ps* b) { return ((std.pq**)b); }
    internal static unsafe std.pr* CastToListHead(std.ps* b) { return ((std.pr*)b); }
    /// <summary>
    /// Frees the 32-byte block whose pointer is stored at b. The stored pointer itself is left
    /// unchanged, so the caller must clear or replace it before the slot is used again.
    /// </summary>
    internal static unsafe void DeallocateNodeBlock(std.ps* b) { delete((void*)*((long*)b), 32ul); }
    internal static unsafe void ReleaseListStorage(std.pl* b) { hci(b); }
    internal static unsafe std.pt* CopyListIterator(std.pl* b, std.pt* c) { *((long*)c) = *((long*)b); return c; }
    /// <summary>
    /// Both sample-slot casts return b retyped; no memory is read.
    /// </summary>
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.dl** CastToSampleSlotPointer(std.dk* b) { return ((CaptureApp.CaptureCAM.Filters.mp4.dl**)b); }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.dl** CastToSampleSlotPointerAlt(std.dk* b) { return ((CaptureApp.CaptureCAM.Filters.mp4.dl**)b); }
    internal static unsafe std.pu* CastToPuPointer(std.dk* b) { return ((std.pu*)b); }
    /// <summary>
    /// Does nothing; first and last are ignored.
    /// </summary>
    internal static unsafe void NoOpSampleRange(Block24G* b, CaptureApp.CaptureCAM.Filters.mp4.dl* first, CaptureApp.CaptureCAM.Filters.mp4.dl* last) { }
    /// <summary>
    /// Tests the stored 64-bit values for equality; true means both handles hold the same node
    /// address.
    /// </summary>
    internal static unsafe bool AreEqualFrameHandles(std.pf* b, std.pf* _Right) { return (*((long*)b) == *((long*)_Right)); }
    /// <summary>
    /// The slot address is the stored node pointer plus 16, matching GetSampleSlotPointer.
    /// </summary>
    internal static unsafe IMediaSample** GetFrameSlotPointer(std.pf* b) { return (IMediaSample**)((*((long*)b)) + 16); }
    internal static unsafe std.pf* ResetFrameHandle(std.pf* b) { *((long*)b) = 0; return b; }
    internal static unsafe std.pm* InitSampleNodeIterator(std.pm* b, std.pw* _Pnode, std.dw* _Plist) { *((long*)b) = (long)_Pnode; return b; }
    internal static unsafe std.pw** CastToDmNodePointer(std.dm* b) { return ((std.pw**)b); }
    internal static unsafe std.dw* CastToDmListHead(std.dm* b) { return ((std.dw*)b); }
    /// <summary>
    /// Works like DeallocateNodeBlock with a 24-byte size: the pointer stored at b is freed but not
    /// cleared.
    /// </summary>
    internal static unsafe void DeallocateDmNodeBlock(std.dm* b) { delete((void*)*((long*)b), 24ul); }
    internal static unsafe void ReleaseDcStorage(std.dc* b) { hgz(b); }
    internal static unsafe std.px* CopyDcIterator(std.dc* b, std.px* c) { *((long*)c) = *((long*)b); return c; }
    /// <summary>
    /// Runs hfs on the object first, then frees its 672-byte block only when bit 0 of flags is set.
    /// With flags 0 the memory stays allocated; with flags 1 the returned pointer refers to freed
    /// memory and must not be dereferenced.
    /// </summary>
    internal static unsafe void* ScalarDeleteTrackWriter(CaptureApp.CaptureCAM.Filters.mp4.muxer.TrackWriter* b, uint flags) { hfs(b); if ((flags & 1u) != 0u) { delete(b, 672ul); }
        return b; }
    /// <summary>
    /// Follows the same two-step pattern with hae and a 56-byte block; bit 0 of flags decides
    /// whether the block is freed.
    /// </summary>
    internal static unsafe void* ScalarDeleteMediaChunk(CaptureApp.CaptureCAM.Filters.mp4.muxer.MediaChunk* b, uint flags) { hae(b); if ((flags & 1u) != 0u) { delete(b, 56ul); }
        return b; }
    internal static unsafe std.du* CastToEcDuPointer(std.ec* b) { return ((std.du*)b); }
    internal static unsafe std.pp* CastToEcPpPointer(std.ec* b) { return ((std.pp*)b); }
    internal static unsafe void NoOpHandleAssign(std.ph* b, std.ph* _Right) { }
    /// <summary>
    /// Applies the same 16-byte step as AdvanceIterator to a handle.
    /// </summary>
    internal static unsafe std.ph* AdvanceHandle(std.ph* b) { *((long*)b) += 16; return b; }
    /// <summary>
    /// As in InitIteratorFromPointer, only the element pointer is kept and the container argument
    /// is dropped.
    /// </summary>
    internal static unsafe std.ph* InitHandleFromPointer(std.ph* b, CaptureApp.CaptureCAM.Filters.mp4.cz* _Parg, std._Container_base0* _Pvector) { *((long*)b) = (long)_Parg; return b; }
    internal static unsafe std.du* CastToDjDuPointer(std.dj* b) { return ((std.du*)b); }
    internal static unsafe void NoOpVectorReset(std.dj* b) { }
    /// <summary>
    /// Delegates to hij with the vector reinterpreted as its pp view. b is passed as the third
    /// argument, not as part of the range.
    /// </summary>
    internal static unsafe void DestroyVectorRange(Block24F* b, CaptureApp.CaptureCAM.Filters.mp4.cz* _First, CaptureApp.CaptureCAM.Filters.mp4.cz* _Last) { hij(_First, _Last, ((std.pp*)b)); }
    internal static unsafe std.pr* CastToPyListHead(std.py* b) { return ((std.pr*)b); }
    internal static unsafe std.pt* InitListIterator(std.pt* b, std.pq* _Pnode, std.pr* _Plist) { *((long*)b) = (long)_Pnode; return b; }
    internal static unsafe std.pd* InitListNodeIterator(std.pd* b, std.pq* _Pnode, std.pr* _Plist) { *((long*)b) = (long)_Pnode; return b; }
    internal static unsafe std.pr* CastToPsListHead(std.ps* b) { return ((std.pr*)b); }
    internal static unsafe std.pz* CastToPsVectorBase(std.ps* b) { return ((std.pz*)b); }
    /// <summary>
    /// Frees _Pnode directly with size 32, and b is not used. That size must match how _Pnode was
    /// allocated; 32 bytes is what AllocateNodeArray requests for a count of 1.
    /// </summary>
    internal static unsafe void FreeNodeAt(std.ps* b, std.pq* _Pnode) { void* tmp = _Pnode; delete(tmp, 32ul); }
    internal static unsafe std.pu* CastToEdPuPointer(std.ed* b) { return ((std.pu*)b); }
    internal static unsafe std.dv* CastToDkDvPointer(std.dk* b) { return ((std.dv*)b); }
    internal static unsafe std.dv* CastToDkDvPointerAlt(std.dk* b) { return ((std.dv*)b); }
    internal static unsafe void NoOpSampleReset(std.dk* b) { }
    internal static unsafe void DestroySampleRange(Block24G* b, CaptureApp.CaptureCAM.Filters.mp4.dl* _First, CaptureApp.CaptureCAM.Filters.mp4.dl* _Last) { him(_First, _Last, ((std.pu*)b)); }
    internal static unsafe std.dw* CastToEeListHead(std.ee* b) { return ((std.dw*)b); }
    internal static unsafe std.pe* ResetListCursor(std.pe* b) { *((long*)b) = 0; return b; }
    internal static unsafe std.px* InitDcNodeIterator(std.px* b, std.pw* _Pnode, std.dw* _Plist) { *((long*)b) = (long)_Pnode; return b; }
    internal static unsafe std.pf* InitFrameNodeIterator(std.pf* b, std.pw* _Pnode, std.dw* _Plist) { *((long*)b) = (long)_Pnode; return b; }
    internal static unsafe std.dw* CastToDmListHeadAlt(std.dm* b) { return ((std.dw*)b); }
    /// <summary>
    /// These are the 24-byte counterparts of FreeNodeAt; the list argument is unused in both.
    /// </summary>
    internal static unsafe void FreeDmNodeAt(std.dm* b, std.pw* _Pnode) { void* tmp = _Pnode; delete(tmp, 24ul); }
    internal static unsafe void FreePoNodeAt(std.po* b, std.pw* _Pnode) { void* tmp = _Pnode; delete(tmp, 24ul); }
    internal static unsafe std.du* CastToEcDuPointerAlt(std.ec* b) { return ((std.du*)b); }
    internal static unsafe std.pr* CastToPyListHeadAlt(std.py* b) { return ((std.pr*)b); }
    internal static unsafe std.pz* CastToPyVectorBase(std.py* b) { return ((std.pz*)b); }
    internal static unsafe std.pc* InitCNodeIterator(std.pc* b, std.pq* _Pnode, std.pr* _Plist) { *((long*)b) = (long)_Pnode; return b; }
    /// <summary>
    /// Calls hhi with both extra arguments null and returns its node pointer as is.
    /// </summary>
    internal static unsafe std.pq* GetPsEndNode(std.ps* b) { return hhi(b, null, null); }
    internal static unsafe std.dv* CastToEdDvPointer(std.ed* b) { return ((std.dv*)b); }
    internal static unsafe std.dv* CastToEdDvPointerAlt(std.ed* b) { return ((std.dv*)b); }
    internal static unsafe std.dw* CastToEeListHeadAlt(std.ee* b) { return ((std.dw*)b); }
    internal static unsafe std.pe* InitListCursorNode(std.pe* b, std.pw* _Pnode, std.dw* _Plist) { *((long*)b) = (long)_Pnode; return b; }
    internal static unsafe std.qa* CastToDmAllocator(std.dm* b) { return ((std.qa*)b); }
    internal static unsafe std.pw* GetDmEndNode(std.dm* b) { return hhk(b, null, null); }
    internal static unsafe std.qa* CastToEeAllocator(std.ee* b) { return ((std.qa*)b); }
    /// <summary>
    /// The byte count is _Count times 32. Counts above 576460752303423487, which is ulong.MaxValue
    /// divided by 32, would wrap the multiplication, so the size is pinned to ulong.MaxValue
    /// instead of becoming a small wrapped value.
    /// </summary>
    internal static unsafe std.pq* AllocateNodeArray(std.pz* b, ulong _Count) { ulong _Nbytes = _Count * 32ul; if (576460752303423487ul < _Count) { _Nbytes = ulong.MaxValue; }
        void* tmp;
        // Requests of 4096 bytes or more go to fue, smaller nonzero ones go to @new, and zero
        // returns null without allocating. Count 3 needs 96 bytes and uses @new; count 200 needs
        // 6400 and uses fue.
        if (_Nbytes >= 4096ul) { tmp = fue(_Nbytes); } else if (_Nbytes != 0ul) { tmp = @new(_Nbytes); } else { tmp = null; }
        return ((std.pq*)tmp); }
    internal static unsafe std.pw* AllocateDmNodeArray(std.qa* b, ulong _Count) { ulong _Nbytes = _Count * 24ul; if (768614336404564650ul < _Count) { _Nbytes = ulong.MaxValue; }
        void* tmp;
        if (_Nbytes >= 4096ul) { tmp = fue(_Nbytes); } else if (_Nbytes != 0ul) { tmp = @new(_Nbytes); } else { tmp = null; }
        return ((std.pw*)tmp); }
    internal static unsafe std.du* PassThroughDu(std.du* _Val) { return _Val; }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.cz* PassThroughElement(CaptureApp.CaptureCAM.Filters.mp4.cz* _Arg) { return _Arg; }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.cz* PassThroughElementCopy(CaptureApp.CaptureCAM.Filters.mp4.cz* _Arg) { return _Arg; }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.cz* PassThroughElementPointer(CaptureApp.CaptureCAM.Filters.mp4.cz* _Ptr) { return _Ptr; }
    internal static unsafe std.pr* PassThroughListHead(std.pr* _Val) { return _Val; }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.dl* PassThroughSampleEntry(CaptureApp.CaptureCAM.Filters.mp4.dl* _Arg) { return _Arg; }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.dl* PassThroughSampleEntryCopy(CaptureApp.CaptureCAM.Filters.mp4.dl* _Arg) { return _Arg; }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.dl* PassThroughSamplePointer(CaptureApp.CaptureCAM.Filters.mp4.dl* _Ptr) { return _Ptr; }
    internal static unsafe std.dw* PassThroughDwList(std.dw* _Val) { return _Val; }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.pk* PassThroughMediaChunk(CaptureApp.CaptureCAM.Filters.mp4.pk* _Val) { return _Val; }
    /// <summary>
    /// Passes _Ptr to hfd; the allocator argument is not used, and no delete is called here.
    /// </summary>
    internal static unsafe void DestroyMediaChunkAt(std.pz* allocator, CaptureApp.CaptureCAM.Filters.mp4.pk* _Ptr) { hfd(_Ptr); }
    internal static unsafe void FreeNodeBlock(std.pz* _Al, std.pq* _Ptr) { void* tmp = _Ptr; delete(tmp, 32ul); }
    internal static unsafe std.pr* PassThroughPrList(std.pr* _Val) { return _Val; }
    internal static unsafe void FreeDmNodeBlock(std.qa* _Al, std.pw* _Ptr) { void* tmp = _Ptr; delete(tmp, 24ul); }
    internal static unsafe IMediaSample** PassThroughSampleSlot(IMediaSample** _Val) { return _Val; }
    /// <summary>
    /// Does nothing; the slot is left as it is.
    /// </summary>
    internal static unsafe void NoOpSampleSlotDestroy(std.qa* allocator, IMediaSample** _Ptr) { }
    internal static unsafe std.dw* PassThroughDwHead(std.dw* _Val) { return _Val; }
    internal static unsafe std.pq** PassThroughNodeSlot(std.pq** _Val) { return _Val; }
    /// <summary>
    /// Copies the eight-byte pointer value from b into _Ptr; the allocator is not consulted.
    /// </summary>
    internal static unsafe void AssignNodeSlot(std.pz* allocator, std.pq** _Ptr, std.pq** b) { *((long*)_Ptr) = *((long*)b); }
    internal static unsafe std.pw** PassThroughDmNodeSlot(std.pw** _Val) { return _Val; }
    internal static unsafe void AssignDmNodeSlot(std.qa* allocator, std.pw** _Ptr, std.pw** b) { *((long*)_Ptr) = *((long*)b); }
    /// <summary>
    /// Returns a byte count rather than a limit: _Count times 24, or ulong.MaxValue once _Count
    /// passes the bound where the product would wrap. For _Count 5 it returns 120.
    /// </summary>
    internal static ulong GetDmMaxSize(ulong _Count) { ulong tmp = _Count*24ul; ulong tmp2;
        if (768614336404564650ul >= _Count) { tmp2 = tmp; } else { tmp2 = ulong.MaxValue; } tmp = tmp2; return tmp; }
    /// <summary>
    /// Calls hfd, then frees 16 bytes only when bit 0 of flags is set. As with
    /// ScalarDeleteTrackWriter, the returned pointer must not be used after a free.
    /// </summary>
    internal static unsafe void* ScalarDeleteChunkEntry(CaptureApp.CaptureCAM.Filters.mp4.pk* b, uint flags) { hfd(b); if ((flags & 1u) != 0u) { delete(b, 16ul); }
        return b; }
    /// <summary>
    /// Both copy helpers pass the same arguments: CopyVectorRange calls hku and returns nothing,
    /// while CopyVectorRangeTo returns what hkq yields.
    /// </summary>
    internal static unsafe void CopyVectorRange(Block24F* b, CaptureApp.CaptureCAM.Filters.mp4.cz* _First, CaptureApp.CaptureCAM.Filters.mp4.cz* _Last, CaptureApp.CaptureCAM.Filters.mp4.cz* _Dest) { hku(_First, _Last, _Dest, ((std.pp*)b)); }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.cz* CopyVectorRangeTo(Block24F* b, CaptureApp.CaptureCAM.Filters.mp4.cz* _First, CaptureApp.CaptureCAM.Filters.mp4.cz* _Last, CaptureApp.CaptureCAM.Filters.mp4.cz* _Dest) { return hkq(_First, _Last, _Dest, ((std.pp*)b)); }
    /// <summary>
    /// Returns the fixed limit 1152921504606846975, which is ulong.MaxValue divided by 16: the
    /// largest count whose 16-byte elements still fit in a 64-bit size. b is not read.
    /// </summary>
    internal static unsafe ulong GetVectorMaxSize(Block24F* b) { return 1152921504606846975ul; }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.cz* AllocateElementArray(std.pp* b, ulong _Count) { ulong _Nbytes = _Count * 16ul; if (1152921504606846975ul < _Count) { _Nbytes = ulong.MaxValue; }
        void* tmp;
        if (_Nbytes >= 4096ul) { tmp = fue(_Nbytes); } else if (_Nbytes != 0ul) { tmp = @new(_Nbytes); } else { tmp = null; }
        return ((CaptureApp.CaptureCAM.Filters.mp4.cz*)tmp); }
    internal static unsafe std.pp* PassThroughPpAllocator(std.pp* b) { return b; }
    internal static unsafe std.pz* PassThroughPzAllocator(std.pz* b) { return b; }
    internal static unsafe void CopySampleRange(Block24G* b, CaptureApp.CaptureCAM.Filters.mp4.dl* _First, CaptureApp.CaptureCAM.Filters.mp4.dl* _Last, CaptureApp.CaptureCAM.Filters.mp4.dl* _Dest) { hkv(_First, _Last, _Dest, ((std.pu*)b)); }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.dl* CopySampleRangeTo(Block24G* b, CaptureApp.CaptureCAM.Filters.mp4.dl* _First, CaptureApp.CaptureCAM.Filters.mp4.dl* _Last, CaptureApp.CaptureCAM.Filters.mp4.dl* _Dest) { return hks(_First, _Last, _Dest, ((std.pu*)b)); }
    internal static unsafe ulong GetSampleMaxSize(Block24G* b) { return 1152921504606846975ul; }
    /// <summary>
    /// Identical to AllocateElementArray except for the returned pointer type.
    /// </summary>
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.dl* AllocateSampleArray(std.pu* b, ulong _Count) { ulong _Nbytes = _Count * 16ul; if (1152921504606846975ul < _Count) { _Nbytes = ulong.MaxValue; }
        void* tmp;
        if (_Nbytes >= 4096ul) { tmp = fue(_Nbytes); } else if (_Nbytes != 0ul) { tmp = @new(_Nbytes); } else { tmp = null; }
        return ((CaptureApp.CaptureCAM.Filters.mp4.dl*)tmp); }
    internal static unsafe std.pu* PassThroughPuAllocator(std.pu* b) { return b; }
    internal static unsafe std.qa* PassThroughQaAllocator(std.qa* b) { return b; }
    internal static unsafe ulong GetElementMaxCount(std.pp* allocator) { return 1152921504606846975ul; }
    internal static unsafe std.pp* CastToDjPpAllocator(std.dj* b) { return ((std.pp*)b); }
    /// <summary>
    /// The tag is ignored, so this behaves exactly as CopyVectorRange does.
    /// </summary>
    internal static unsafe void CopyVectorRangeWithTag(Block24F* b, CaptureApp.CaptureCAM.Filters.mp4.cz* _First, CaptureApp.CaptureCAM.Filters.mp4.cz* _Last, CaptureApp.CaptureCAM.Filters.mp4.cz* _Dest, std.hh tag) { hku(_First, _Last, _Dest, ((std.pp*)b)); }
    /// <summary>
    /// Matches AllocateNodeArray's 32-byte bound, so a count at or below this limit never saturates
    /// the byte size there.
    /// </summary>
    internal static unsafe ulong GetListMaxSize(std.pl* b) { return 576460752303423487ul; }
    internal static unsafe ulong GetSampleAllocatorMaxSize(std.pu* allocator) { return 1152921504606846975ul; }
    internal static unsafe std.pu* CastToDkPuAllocator(std.dk* b) { return ((std.pu*)b); }
    internal static unsafe void CopySampleRangeWithTag(Block24G* b, CaptureApp.CaptureCAM.Filters.mp4.dl* _First, CaptureApp.CaptureCAM.Filters.mp4.dl* _Last, CaptureApp.CaptureCAM.Filters.mp4.dl* _Dest, std.hh tag) { hkv(_First, _Last, _Dest, ((std.pu*)b)); }
    /// <summary>
    /// Matches the 24-byte bound used by AllocateDmNodeArray and GetDmMaxSize.
    /// </summary>
    internal static unsafe ulong GetDcMaxSize(std.dc* b) { return 768614336404564650ul; }
    internal static unsafe std.pp* CastToEcPpAllocator(std.ec* b) { return ((std.pp*)b); }
    internal static unsafe ulong GetPzMaxSize(std.pz* allocator) { return 576460752303423487ul; }
    internal static unsafe std.pz* CastToPsVectorBaseAlt(std.ps* b) { return ((std.pz*)b); }
    internal static unsafe std.pu* CastToEdPuAllocator(std.ed* b) { return ((std.pu*)b); }
    internal static unsafe ulong GetQaMaxSize(std.qa* allocator) { return 768614336404564650ul; }
    internal static unsafe std.qa* CastToDmAllocatorAlt(std.dm* b) { return ((std.qa*)b); }
    internal static unsafe std.pz* CastToPyVectorBaseAlt(std.py* b) { return ((std.pz*)b); }
    internal static unsafe std.qa* CastToEeAllocatorAlt(std.ee* b) { return ((std.qa*)b); }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.pk* PassThroughMediaChunkPointer(CaptureApp.CaptureCAM.Filters.mp4.pk* _Arg) { return _Arg; }
    internal static unsafe IMediaSample** PassThroughSampleSlotPointer(IMediaSample** _Arg) { return _Arg; }
    internal static unsafe void NoOpNodeSlotDestroy(std.pz* allocator, std.pq** _Ptr) { }
    internal static unsafe void NoOpDmNodeSlotDestroy(std.qa* allocator, std.pw** _Ptr) { }
    internal static unsafe std.pq** PassThroughNodeSlotPointer(std.pq** _Arg) { return _Arg; }
    internal static unsafe std.pw** PassThroughDmNodeSlotPointer(std.pw** _Arg) { return _Arg; }
    /// <summary>
    /// Reads the pointers stored at _First and _Last, subtracts them and shifts right by 4 to
    /// divide by 16. Pointers 4096 and 4160 give 64 bytes, a count of 4. Because the shift acts on
    /// a signed long, a _Last before _First yields a negative count.
    /// </summary>
    internal static unsafe long CountVectorElements(CaptureApp.CaptureCAM.Filters.mp4.cz** _First, CaptureApp.CaptureCAM.Filters.mp4.cz** _Last) { return ((*((long*)_Last) - *((long*)_First)) >> 4); }
    internal static unsafe long CountSampleEntries(CaptureApp.CaptureCAM.Filters.mp4.dl** _First, CaptureApp.CaptureCAM.Filters.mp4.dl** _Last) { return ((*((long*)_Last) - *((long*)_First)) >> 4); }
    internal static unsafe void AssignSampleSlot(std.qa* allocator, IMediaSample** _Ptr, IMediaSample** b) { *((long*)_Ptr) = *((long*)b); }
    internal static unsafe void DestroyElement(std.pp* allocator, CaptureApp.CaptureCAM.Filters.mp4.cz* _Ptr) { heh(_Ptr); }
    internal static unsafe void DestroySampleEntry(std.pu* allocator, CaptureApp.CaptureCAM.Filters.mp4.dl* _Ptr) { gjh(_Ptr); }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.cz* PassThroughElementRef(CaptureApp.CaptureCAM.Filters.mp4.cz* _Ptr) { return _Ptr; }
    /// <summary>
    /// Gives the same count as CountVectorElements; the iterator tag is unused.
    /// </summary>
    internal static unsafe long CountVectorElementsTagged(CaptureApp.CaptureCAM.Filters.mp4.cz** _First, CaptureApp.CaptureCAM.Filters.mp4.cz** _Last, std.random_access_iterator_tag tag) { return ((*((long*)_Last) - *((long*)_First)) >> 4); }
    /// <summary>
    /// Returns _Src unchanged; offset is ignored, so the pointer is never moved.
    /// </summary>
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.cz* OffsetElementPointer(CaptureApp.CaptureCAM.Filters.mp4.cz* _Src, long offset) { return _Src; }
    /// <summary>
    /// Writes _UIt into the slot at _It, replacing the previous pointer without freeing anything.
    /// </summary>
    internal static unsafe void AssignElementIterator(CaptureApp.CaptureCAM.Filters.mp4.cz** _It, CaptureApp.CaptureCAM.Filters.mp4.cz* _UIt) { *((long*)_It) = (long)_UIt; }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.dl* PassThroughSampleRef(CaptureApp.CaptureCAM.Filters.mp4.dl* _Ptr) { return _Ptr; }
    internal static unsafe long CountSampleEntriesTagged(CaptureApp.CaptureCAM.Filters.mp4.dl** _First, CaptureApp.CaptureCAM.Filters.mp4.dl** _Last, std.random_access_iterator_tag tag) { return ((*((long*)_Last) - *((long*)_First)) >> 4); }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.dl* OffsetSamplePointer(CaptureApp.CaptureCAM.Filters.mp4.dl* _Src, long offset) { return _Src; }
    internal static unsafe void AssignSampleIterator(CaptureApp.CaptureCAM.Filters.mp4.dl** _It, CaptureApp.CaptureCAM.Filters.mp4.dl* _UIt) { *((long*)_It) = (long)_UIt; }
    /// <summary>
    /// Destroys with heh, then frees 16 bytes only when bit 0 of flags is set. The returned pointer
    /// follows the same rule as in the other scalar deleters.
    /// </summary>
    internal static unsafe void* ScalarDeleteElement(CaptureApp.CaptureCAM.Filters.mp4.cz* b, uint flags) { heh(b); if ((flags & 1u) != 0u) { delete(b, 16ul); }
        return b; }
    /// <summary>
    /// This is the gjh counterpart of ScalarDeleteElement, with the same 16-byte size and flag
    /// test.
    /// </summary>
    internal static unsafe void* ScalarDeleteSampleEntry(CaptureApp.CaptureCAM.Filters.mp4.dl* b, uint flags) { gjh(b); if ((flags & 1u) != 0u) { delete(b, 16ul); }
        return b; }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.cz* PassThroughElementHandle(CaptureApp.CaptureCAM.Filters.mp4.cz* _Arg) { return _Arg; }
    internal static unsafe CaptureApp.CaptureCAM.Filters.mp4.dl* PassThroughSampleHandle(CaptureApp.CaptureCAM.Filters.mp4.dl* _Arg) { return _Arg; }
    /// <summary>
    /// Returns the media type's own address retyped as a GUID pointer, so the GUID is read from the
    /// start of the CMediaType.
    /// </summary>
    internal static unsafe _GUID* CastToMediaTypeGuid(CMediaType* b) { return ((_GUID*)b); }
    /// <summary>
    /// Both counters reinterpret the input as CUnknown and return whatever jof or joe reports.
    /// </summary>
    internal static unsafe uint AddRefMuxInput(CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput* b) { return jof(((CUnknown*)b)); }
    internal static unsafe uint ReleaseMuxInput(CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput* b) { return joe(((CUnknown*)b)); }
    /// <summary>
    /// Allocates 280 raw bytes and runs hnb on them only when the allocation returned non-null;
    /// otherwise the method returns null.
    /// </summary>
    internal static unsafe CUnknown* CreateMpeg4Muxer(IUnknown* pUnk, int* phr) { CaptureApp.CaptureCAM.Filters.mp4.muxer.Mpeg4Mux* tmp = (CaptureApp.CaptureCAM.Filters.mp4.muxer.Mpeg4Mux*)@new(280ul); bool constructed = false; CaptureApp.CaptureCAM.Filters.mp4.muxer.Mpeg4Mux* tmp2;
        // If hnb throws, constructed stays false and the finally block frees the 280 bytes before
        // the exception propagates. On success the constructed object is returned.
        try { tmp2 = tmp != null ? hnb(tmp, phr) : null;
                    constructed = true;
                } finally { if (!constructed) { delete(tmp, 280ul); } }
        return ((CUnknown*)tmp2); }
    internal static unsafe IMediaSeeking* PassThroughMediaSeeking(IMediaSeeking* b) { return b; }
    /// <summary>
    /// Only pmt is checked, via iap; the muxer instance is not consulted.
    /// </summary>
    internal static unsafe bool IsSupportedMediaType(CaptureApp.CaptureCAM.Filters.mp4.muxer.Mpeg4Mux* b, CMediaType* pmt) { return iap(pmt); }
    internal static unsafe IAMStreamControl* PassThroughStreamControl(IAMStreamControl* b) { return b; }
    /// <summary>
    /// Returns 0 when iap accepts pmt and the fixed negative code -2147220950 otherwise, so callers
    /// test the int result rather than a boolean.
    /// </summary>
    internal static unsafe int CheckMuxInputMediaType(CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput* b, CMediaType* pmt) { int tmp;
                        if (!iap(pmt)) { tmp = -2147220950; } else {
                            tmp = 0; } return tmp; }
    /// <summary>
    /// Returns 262403 for every position and media type; neither iPosition nor pmt is read.
    /// </summary>
    internal static unsafe int GetMuxInputStatusCode(CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput* b, int iPosition, CMediaType* pmt) { return 262403; }
    /// <summary>
    /// Returns 0 whatever b is; b is ignored.
    /// </summary>
    internal static unsafe int GetMuxInputDefaultCount(CaptureApp.CaptureCAM.Filters.mp4.muxer.MuxInput* b) { return 0; }
}
