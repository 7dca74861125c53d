/*
 * Unsafe helpers that read and write native structures through raw pointer casts, for
 * capture-filter scheduling and MP4 demux code that keeps its state in unmanaged memory. Most
 * methods reinterpret the first field of a structure (a type code, a count, a held pointer or an
 * iterator's node address) and return or overwrite it, while many others forward to short-named
 * helpers or do nothing. Advise packets form an intrusive LIFO list whose links live in each
 * packet's first word, so pops must follow an emptiness check. Array allocators multiply a count
 * by an 8-, 16- or 32-byte element size, clamp overflow to ulong.MaxValue and choose an allocator
 * by size, and the WithFlag destroy methods run a cleanup routine and free the object only when
 * bit 0 of flags is set. The class holds no state of its own; all of it lives in the memory the
 * pointers address.
 */
using System.Runtime.InteropServices;
using CaptureApp.CaptureCAM.Filters.mp4;
using CaptureApp.CaptureCAM.Filters.mp4.demux;
using std;
using CibaSchedule =
    CaptureApp.CaptureCAM.Filters.CibaSchedule;
using CAdvisePacket =
    CaptureApp.CaptureCAM.Filters.CibaSchedule.CAdvisePacket;

internal partial class GlobalFunctions
{
    /// <summary>
    /// The first pointer-sized word of each packet is its next link, and the word at list is the
    /// head, so the list behaves as a stack. The new packet is first pointed at the old head and
    /// only then made the head; reversing the two writes would lose the rest of the list.
    /// </summary>
    internal static unsafe void PushPacket(CAdvisePacket* list, CAdvisePacket* pPacket)
    {
        *(CAdvisePacket**)pPacket = *(CAdvisePacket**)list;
        *(CAdvisePacket**)list = pPacket;
    }

    /// <summary>
    /// Returns 1 when the head word is zero and 0 otherwise, as an int rather than a bool. Callers
    /// use it before PopPacket or PopAndFreePacket, which both dereference the head.
    /// </summary>
    internal static unsafe int IsPacketListEmpty(CAdvisePacket* list)
    {
        return *(long*)list == 0L ? 1 : 0;
    }

    /// <summary>
    /// Unlinks the head and returns it without freeing it. The list must not be empty, because the
    /// head's first word is read as the next link. Example: with head A linked to B, the call
    /// returns A and leaves B as the head.
    /// </summary>
    internal static unsafe CAdvisePacket* PopPacket(CAdvisePacket* list)
    {
        CAdvisePacket* pPacket = *(CAdvisePacket**)list;
        *(CAdvisePacket**)list = *(CAdvisePacket**)pPacket;
        return pPacket;
    }

    /// <summary>
    /// Unlinks the head exactly as PopPacket does, then releases it with delete and a size of 64.
    /// So packets on this list must be 64-byte blocks that are not referenced anywhere else once
    /// popped.
    /// </summary>
    internal static unsafe void PopAndFreePacket(CAdvisePacket* list)
    {
        CAdvisePacket* pPacket = *(CAdvisePacket**)list;
        *(CAdvisePacket**)list = *(CAdvisePacket**)pPacket;
        delete(pPacket, 64ul);
    }

    /// <summary>
    /// The body is empty, so the schedule is left exactly as it was.
    /// </summary>
    internal static unsafe void ResetSchedule(CibaSchedule* schedule)
    {
    }

    /// <summary>
    /// Stores the code in the map's first four bytes as a signed int; the bit pattern is kept, so
    /// codes above int.MaxValue come back unchanged when read as uint.
    /// </summary>
    internal static unsafe void SetFourCc(FOURCCMap* map, uint fourcc)
    {
        *(int*)map = (int)fourcc;
    }

    /// <summary>
    /// Sets only the first int to 1 and returns the same pointer, so the call can be used inline
    /// where the count is set up.
    /// </summary>
    internal static unsafe mp4ptr_shared_count* InitSharedCount(mp4ptr_shared_count* count)
    {
        *(int*)count = 1;
        return count;
    }

    internal static unsafe Descriptor.eType GetDescriptorType(Descriptor* descriptor)
    {
        // The descriptor's first int is its type tag.
        return (Descriptor.eType)(*(int*)descriptor);
    }

    internal static ushort SwapBytes16(ushort x)
    {
        // Example: 0x1234 shifted left is masked with 65280 (0xFF00) to 0x3400, then ORed with
        // 0x12 from the right shift, giving 0x3412.
        return (ushort)((x << 8 & 65280) | x >> 8);
    }

    internal static uint SwapBytes32(uint x)
    {
        // Example with 0x11223344: (0x3300 | 0x33440000) << 8 truncates to 0x44330000, (0x220000 |
        // 0x1122) >> 8 is 0x2211, and the OR gives 0x44332211.
        return (x & 65280u | x << 16) << 8 | (x & 16711680u | x >> 16) >> 8;
    }

    /// <summary>
    /// Returns MaxSize unchanged; the handler isn't read.
    /// </summary>
    internal static unsafe int GetNoChangeSize(NoChangeHandler* handler, int MaxSize)
    {
        return MaxSize;
    }

    internal static unsafe void ResetNoChangeHandler(NoChangeHandler* handler)
    {
    }

    /// <summary>
    /// The result is the larger of MaxSize and 8192. Example: 4000 gives 8192, and 10000 gives
    /// 10000.
    /// </summary>
    internal static unsafe int GetAacBufferSize(CoreAACHandler* handler, int MaxSize)
    {
        int size;
        if (MaxSize >= 8192)
        {
            size = MaxSize;
        }
        else
        {
            size = 8192;
        }

        MaxSize = size;
        return MaxSize;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsAudioOrVideoType(ElementaryType* type)
    {
        // The stream type code is the first int of the structure.
        int esType = *(int*)type;
        // True only for codes 1 through 5. Zero, negative codes, 6 and 7 give false, even though
        // TryGetMediaType has branches for 6 and 7.
        return esType > 0 && esType < 6;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TryGetMediaType(ElementaryType* type, CMediaType* pmt, int nType)
    {
        // Dispatches on the type code together with nType. A pairing with no branch breaks out to
        // the shared false return.
        switch (*(int*)type)
        {
            case 1:
            case 3:
                // Codes 1 and 3 pass nType through unchanged, so giw decides which values it
                // accepts.
                return giw(type, pmt, nType);
            // Code 2 supports two values of nType, 0 and 1, and each goes to a different helper.
            case 2:
                if (nType == 0)
                {
                    return giv(type, pmt);
                }

                if (nType == 1)
                {
                    return giu(type, pmt);
                }

                // Any other nType for code 2 ends up returning false.
                break;
            // Codes 4 through 7 each support only nType 0.
            case 4:
                if (nType == 0)
                {
                    return gix(type, pmt);
                }

                break;
            case 5:
                if (nType == 0)
                {
                    return giy(type, pmt);
                }

                break;
            case 6:
                if (nType == 0)
                {
                    return giz(type, pmt);
                }

                break;
            case 7:
                if (nType == 0)
                {
                    return gja(type, pmt);
                }

                break;
        }

        // Unknown codes, and unsupported nType values, return false without calling any helper.
        return false;
    }

    internal static unsafe byte* GetDataLinkPointer(DataLink* link)
    {
        // The link's first field is its data pointer; IsNullDataLink tests the same word.
        return *(byte**)link;
    }

    internal static unsafe void ReleaseDataLink(DataLink* link)
    {
        gjh(link);
    }

    internal static unsafe long ConvertToHundredNanoseconds(SampleTimes* times, long nTrack)
    {
        // Multiplies before dividing so integer division doesn't discard precision early; the
        // quotient is truncated. Example: nTrack 45000 with a first field of 90000 gives
        // 450,000,000,000 / 90000 = 5,000,000. A zero first field throws DivideByZeroException.
        return nTrack * 10000000L / *(int*)times;
    }

    internal static unsafe sbyte* CopyBytes(sbyte* _First1, sbyte* _First2, ulong _Count)
    {
        // memmove permits overlapping ranges and returns the destination, so the result is
        // _First1.
        return (sbyte*)memmove(_First1, _First2, _Count);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreCharsEqual(sbyte* _Left, sbyte* _Right)
    {
        // Compares one character each, not whole strings.
        return *_Left == *_Right;
    }

    internal static unsafe sbyte ToSByte(int* _Meta)
    {
        return (sbyte)(*_Meta);
    }

    internal static unsafe int ToByteValue(sbyte* _Ch)
    {
        // Casting through byte maps negative chars to 128..255. Example: -1 becomes 255.
        return (byte)(*_Ch);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreIntsEqual(int* _Left, int* _Right)
    {
        return *_Left == *_Right;
    }

    internal static unsafe int GetNonNegativeValue(int* _Meta)
    {
        int value = *_Meta;
        // Only -1 is mapped to 0; other negatives such as -2 are returned as they are.
        return value == -1 ? 0 : value;
    }

    internal static int GetInvalidValue()
    {
        // This -1 is the value GetNonNegativeValue turns into 0.
        return -1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasTrack(MovieTrack* track)
    {
        // A track counts as present when its first 8 bytes are non-zero.
        return *(long*)track != 0L;
    }

    internal static unsafe ElementaryType.eESType GetElementaryStreamType(ElementaryType* type)
    {
        return (ElementaryType.eESType)(*(int*)type);
    }

    /// <summary>
    /// Runs gkr on the object, then frees its 160 bytes only if bit 0 of flags is set. The original
    /// address is returned even after it has been freed, so callers must not dereference the result
    /// in that case.
    /// </summary>
    internal static unsafe void* DestroyInfo(qualeliaInfo* info, uint flags)
    {
        gkr(info);
        if ((flags & 1u) != 0u)
        {
            delete(info, 160ul);
        }

        return info;
    }

    internal static unsafe void AppendItem(Block24E* container, ItemPtr* _Val)
    {
        gmg(container, _Val);
    }

    internal static unsafe void ClearContainer(Block24E* container)
    {
        got(container);
    }

    /// <summary>
    /// The item holder's first word is the track pointer it holds.
    /// </summary>
    internal static unsafe MovieTrack* GetMovieTrackPointer(ItemPtr* item)
    {
        return *(MovieTrack**)item;
    }

    internal static unsafe void DestroyHandle(ItemPtr* item)
    {
        gov(item);
    }

    internal static unsafe SampleTimes* GetSampleTimesPointer(TimesPtr* times)
    {
        return *(SampleTimes**)times;
    }

    internal static unsafe void DestroyTimes(TimesPtr* times)
    {
        gox(times);
    }

    internal static unsafe KeyMap* GetKeyMapPointer(KeyMapPtr* keyMap)
    {
        return *(KeyMap**)keyMap;
    }

    internal static unsafe void DestroyKeyMap(KeyMapPtr* keyMap)
    {
        goz(keyMap);
    }

    internal static unsafe SampleSizes* GetSampleSizesPointer(SizesPtr* sizes)
    {
        return *(SampleSizes**)sizes;
    }

    internal static unsafe void DestroySampleSizes(SizesPtr* sizes)
    {
        gpb(sizes);
    }

    internal static unsafe ElementaryType* GetElementaryTypePointer(ElementaryPtr* type)
    {
        return *(ElementaryType**)type;
    }

    internal static unsafe void DestroyElementaryType(ElementaryPtr* type)
    {
        gpd(type);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsIteratorNotEqual(IteratorBase* left, IteratorBase* _Right)
    {
        // Iterators are compared by their first 8 bytes, the node or element address, so two
        // iterators over different containers can only be equal if they share an address.
        return *(long*)left != *(long*)_Right;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsIteratorEqual(IteratorBase* left, IteratorBase* _Right)
    {
        return *(long*)left == *(long*)_Right;
    }

    internal static unsafe AtomPtr* GetDataOffset16(IteratorNodePtr* iterator)
    {
        // Reads the node pointer held by the iterator and returns the address 16 bytes into that
        // node, where the held AtomPtr sits.
        return (AtomPtr*)(*(byte**)iterator + 16);
    }

    /// <summary>
    /// Copies the list's first word into result and returns result, so the call can be used inline.
    /// </summary>
    internal static unsafe IteratorNodePtr* AssignPointer(ListBase* list, IteratorNodePtr* result)
    {
        *(long*)result = *(long*)list;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNullDataLink(DataLink* link)
    {
        return *(long*)link == 0L;
    }

    internal static unsafe Atom* GetAtomPointer(AtomPtr* atom)
    {
        return *(Atom**)atom;
    }

    internal static unsafe Atom* GetFirstAtom(AtomPtr* atom)
    {
        return *(Atom**)atom;
    }

    internal static unsafe void DestroyAtomHolder(AtomPtr* atom)
    {
        gpo(atom);
    }

    internal static unsafe PointerIterator* CopyBzPointer(Block24D* block, PointerIterator* result)
    {
        *(long*)result = *(long*)block;
        return result;
    }

    internal static unsafe void SetBlackFramePointer(Block24D* block, qualeliaBlackFrame** _Val)
    {
        gny(block, _Val);
    }

    internal static unsafe void DestroyDe(Block24D* block)
    {
        gpx(block);
    }

    /// <summary>
    /// Hands the holder to FreeJuNode as an allocator, which frees the 32-byte node whose address
    /// is stored in its first word.
    /// </summary>
    internal static unsafe void DestroyJj(ListNodeHolder* holder)
    {
        FreeJuNode((ListAllocator*)holder);
    }

    internal static unsafe sbyte* IdentityCharPointer(sbyte* _Val)
    {
        return _Val;
    }

    internal static unsafe ItemAllocatorBase* CastToOl(ListIteratorBase* iterator)
    {
        return (ItemAllocatorBase*)iterator;
    }

    internal static unsafe void ProcessNoOpRange(Block24E* container, ItemPtr* first, ItemPtr* last)
    {
    }

    internal static unsafe AtomPtr* GetOhDataOffset(IteratorBase* iterator)
    {
        return (AtomPtr*)(*(byte**)iterator + 16);
    }

    internal static unsafe IteratorNodePtr* InitIteratorNode(IteratorNodePtr* iterator, ListNode* _Pnode, ListHead* _Plist)
    {
        *(ListNode**)iterator = _Pnode;
        return iterator;
    }

    internal static unsafe ListNode** CastToKbPointerPointer(ListAllocator* allocator)
    {
        return (ListNode**)allocator;
    }

    internal static unsafe ListHead* CastToKi(ListAllocator* allocator)
    {
        return (ListHead*)allocator;
    }

    internal static unsafe void FreeJuNode(ListAllocator* allocator)
    {
        // Frees the block whose address is in the allocator's first word, not the allocator
        // itself. 32 bytes matches the per-node size used by AllocateKbArray and the other
        // node-freeing methods.
        delete(*(void**)allocator, 32ul);
    }

    internal static unsafe void DestroyHw(ListBase* list)
    {
        gri(list);
    }

    internal static unsafe NodeIterator* CopyHwToOm(ListBase* list, NodeIterator* result)
    {
        *(long*)result = *(long*)list;
        return result;
    }

    internal static unsafe PointerIterator* DecrementBz(PointerIterator* iterator)
    {
        *(long*)iterator = *(long*)iterator - 8L;
        return iterator;
    }

    internal static unsafe qualeliaBlackFrame** GetBzValue(PointerIterator* iterator)
    {
        return *(qualeliaBlackFrame***)iterator;
    }

    /// <summary>
    /// _Pvector is ignored; only the element address is stored.
    /// </summary>
    internal static unsafe PointerIterator* InitBzPointer(PointerIterator* iterator, qualeliaBlackFrame** _Parg, _Container_base0* _Pvector)
    {
        *(qualeliaBlackFrame***)iterator = _Parg;
        return iterator;
    }

    internal static unsafe PointerAllocator* CastDnToDp(AllocatorBase* allocator)
    {
        return (PointerAllocator*)allocator;
    }

    internal static unsafe void ProcessNoOpDeRange(Block24D* block, qualeliaBlackFrame** first, qualeliaBlackFrame** last)
    {
    }

    internal static unsafe void NoOpDrAllocator(RangeAllocator* allocator, EmptyAllocator* _Al)
    {
    }

    /// <summary>
    /// Same cleanup-then-optional-free pattern as DestroyInfo, here with gqt and a 136-byte block.
    /// </summary>
    internal static unsafe void* DestroyMovieTrackWithFlag(MovieTrack* track, uint flags)
    {
        gqt(track);
        if ((flags & 1u) != 0u)
        {
            delete(track, 136ul);
        }

        return track;
    }

    /// <summary>
    /// Cleanup with gqu, then an 88-byte free only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* DestroySampleTimesWithFlag(SampleTimes* times, uint flags)
    {
        gqu(times);
        if ((flags & 1u) != 0u)
        {
            delete(times, 88ul);
        }

        return times;
    }

    /// <summary>
    /// Cleanup with gjr, then a 24-byte free only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* DestroyKeyMapWithFlag(KeyMap* keyMap, uint flags)
    {
        gjr(keyMap);
        if ((flags & 1u) != 0u)
        {
            delete(keyMap, 24ul);
        }

        return keyMap;
    }

    /// <summary>
    /// Cleanup with gqv, then a 96-byte free only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* DestroySampleSizesWithFlag(SampleSizes* sizes, uint flags)
    {
        gqv(sizes);
        if ((flags & 1u) != 0u)
        {
            delete(sizes, 96ul);
        }

        return sizes;
    }

    /// <summary>
    /// Cleanup with gii, then a 152-byte free only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* DestroyElementaryTypeWithFlag(ElementaryType* type, uint flags)
    {
        gii(type);
        if ((flags & 1u) != 0u)
        {
            delete(type, 152ul);
        }

        return type;
    }

    internal static unsafe ItemAllocatorBase* CastKhToOl(ItemBase* item)
    {
        return (ItemAllocatorBase*)item;
    }

    internal static unsafe void ProcessNoOpJt(ListIteratorBase* iterator)
    {
    }

    internal static unsafe void ConstructRange(Block24E* container, ItemPtr* _First, ItemPtr* _Last)
    {
        // The container itself is passed as the allocator argument to gte.
        gte(_First, _Last, (ItemAllocatorBase*)container);
    }

    internal static unsafe ListHead* CastKkToKi(ListNodeBase* node)
    {
        return (ListHead*)node;
    }

    internal static unsafe NodeIterator* InitOm(NodeIterator* iterator, ListNode* _Pnode, ListHead* _Plist)
    {
        *(ListNode**)iterator = _Pnode;
        return iterator;
    }

    internal static unsafe IteratorBase* InitOh(IteratorBase* iterator, ListNode* _Pnode, ListHead* _Plist)
    {
        *(ListNode**)iterator = _Pnode;
        return iterator;
    }

    internal static unsafe ListHead* CastJuToKi(ListAllocator* allocator)
    {
        return (ListHead*)allocator;
    }

    internal static unsafe void FreeKbNode(ListAllocator* allocator, ListNode* _Pnode)
    {
        // Frees the given 32-byte node; the allocator argument isn't used.
        delete(_Pnode, 32ul);
    }

    internal static unsafe PointerAllocator* CastDxToDp(DxBase* allocator)
    {
        return (PointerAllocator*)allocator;
    }

    internal static unsafe PointerIteratorAlt* DecrementDy(PointerIteratorAlt* iterator)
    {
        *(long*)iterator = *(long*)iterator - 8L;
        return iterator;
    }

    internal static unsafe qualeliaBlackFrame** GetDyValue(PointerIteratorAlt* iterator)
    {
        return *(qualeliaBlackFrame***)iterator;
    }

    internal static unsafe PointerIteratorAlt* InitDyPointer(PointerIteratorAlt* iterator, qualeliaBlackFrame** _Parg, _Container_base0* _Pvector)
    {
        *(qualeliaBlackFrame***)iterator = _Parg;
        return iterator;
    }

    internal static unsafe void NoOpDn(AllocatorBase* allocator)
    {
    }

    internal static unsafe void NoOpDeRange(Block24D* block, qualeliaBlackFrame** _First, qualeliaBlackFrame** _Last)
    {
    }

    internal static int ComputeOpenMode(int _Mode)
    {
        // Bit 0 clear starts from 4, and bit 0 set starts from 0. Example: _Mode 1 gives 0, then 2
        // is added because bit 1 is clear, so 2 is returned; _Mode 0 gives 6, and _Mode 3 gives 0.
        int mode = (_Mode & 1) != 0 ? 0 : 4;
        if ((_Mode & 2) == 0)
        {
            mode = mode | 2;
        }

        if ((_Mode & 8) != 0)
        {
            mode = mode | 8;
        }

        // Input bit 2 (value 4) becomes 16 in the result, while input 8 keeps the value 8.
        if ((_Mode & 4) != 0)
        {
            mode = mode | 16;
        }

        return mode;
    }

    internal static unsafe EmptyAllocator* IdentityJx(EmptyAllocator* allocator)
    {
        return allocator;
    }

    internal static unsafe ListHead* CastKkToKiAlt(ListNodeBase* node)
    {
        return (ListHead*)node;
    }

    internal static unsafe NodeIteratorAlt* InitOd(NodeIteratorAlt* iterator, ListNode* _Pnode, ListHead* _Plist)
    {
        *(ListNode**)iterator = _Pnode;
        return iterator;
    }

    internal static unsafe NodeAllocator* CastJuToKj(ListAllocator* allocator)
    {
        return (NodeAllocator*)allocator;
    }

    internal static unsafe ListNode* GetListHead(ListAllocator* allocator)
    {
        // gsb is called with both extra arguments set to null.
        return gsb(allocator, null, null);
    }

    internal static unsafe NodeAllocator* CastKkToKj(ListNodeBase* node)
    {
        return (NodeAllocator*)node;
    }

    internal static unsafe ListNode* AllocateKbArray(NodeAllocator* allocator, ulong _Count)
    {
        // Each node is 32 bytes.
        ulong size = _Count * 32ul;
        // 576460752303423487 is ulong.MaxValue / 32, the largest count whose 32-byte product fits
        // in 64 bits. Larger counts are clamped to ulong.MaxValue, so the product can't wrap
        // around to a small size.
        if (576460752303423487ul < _Count)
        {
            size = ulong.MaxValue;
        }

        void* memory;
        // Requests of 4096 bytes or more go to fue and smaller non-zero ones to @new. Example: 100
        // nodes is 3200 bytes via @new, and 128 nodes is 4096 bytes via fue.
        if (size >= 4096ul)
        {
            memory = fue(size);
        }
        else if (size != 0ul)
        {
            memory = @new(size);
        }
        else
        {
            // A zero count returns null without calling either allocator.
            memory = null;
        }

        return (ListNode*)memory;
    }

    internal static unsafe qualeliaBlackFrame** GetBzValueAlt(PointerIterator* _It)
    {
        return *(qualeliaBlackFrame***)_It;
    }

    internal static unsafe ItemPtr* IdentityHs(ItemPtr* _Arg)
    {
        return _Arg;
    }

    internal static unsafe ItemPtr* IdentityHsPtr(ItemPtr* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe ListHead* IdentityKi(ListHead* _Val)
    {
        return _Val;
    }

    internal static unsafe DzBase* IdentityDz(DzBase* _Val)
    {
        return _Val;
    }

    internal static unsafe qualeliaBlackFrame** IdentityBlackFramePtr(qualeliaBlackFrame** _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe void NoOpDpPtr(PointerAllocator* allocator, qualeliaBlackFrame** _Ptr)
    {
    }

    internal static unsafe qualeliaBlackFrame** IdentityBlackFramePtrB(qualeliaBlackFrame** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void CopyBlackFrame(PointerAllocator* allocator, qualeliaBlackFrame** _Ptr, qualeliaBlackFrame** source)
    {
        *(long*)_Ptr = *(long*)source;
    }

    internal static unsafe DfBase* IdentityDf(DfBase* _Val)
    {
        return _Val;
    }

    internal static unsafe DfBase* IdentityDfArg(DfBase* _Arg)
    {
        return _Arg;
    }

    internal static unsafe EmptyAllocator* IdentityJx2(EmptyAllocator* _Arg)
    {
        return _Arg;
    }

    internal static unsafe sbyte** MaxCharPointer(sbyte** _Left, sbyte** _Right)
    {
        sbyte** result;
        // Addresses are compared as unsigned values; on a tie _Left is returned.
        if ((ulong)(*(long*)_Left) >= (ulong)(*(long*)_Right))
        {
            result = _Left;
        }
        else
        {
            result = _Right;
        }

        return result;
    }

    internal static unsafe sbyte* IdentityCharPtr(sbyte* _Val)
    {
        return _Val;
    }

    internal static unsafe void NoOpJxPair(EmptyAllocator* _Left, EmptyAllocator* _Right)
    {
    }

    internal static unsafe DqBase* IdentityDq(DqBase* _Val)
    {
        return _Val;
    }

    internal static unsafe void FreeKjNode(NodeAllocator* _Al, ListNode* _Ptr)
    {
        // Frees a 32-byte node; the allocator argument isn't used.
        delete(_Ptr, 32ul);
    }

    internal static unsafe void NoOpBlackFrameRange(qualeliaBlackFrame** _First, qualeliaBlackFrame** _Last, PointerAllocator* _Al)
    {
    }

    internal static unsafe AtomPtr* IdentityKs(AtomPtr* _Val)
    {
        return _Val;
    }

    internal static unsafe void DestroyKs(NodeAllocator* allocator, AtomPtr* _Ptr)
    {
        gpo(_Ptr);
    }

    internal static unsafe ListNode** IdentityKbPtr(ListNode** _Val)
    {
        return _Val;
    }

    internal static unsafe void CopyKbPointer(NodeAllocator* allocator, ListNode** _Ptr, ListNode** source)
    {
        *(long*)_Ptr = *(long*)source;
    }

    /// <summary>
    /// Same overflow rule as AllocateKbArray, but only the byte count is returned. Example: 3 gives
    /// 96, and any count above 576460752303423487 gives ulong.MaxValue.
    /// </summary>
    internal static ulong GetMaxCountBytes32(ulong _Count)
    {
        ulong size = _Count * 32ul;
        ulong result;
        if (576460752303423487ul >= _Count)
        {
            result = size;
        }
        else
        {
            result = ulong.MaxValue;
        }

        return result;
    }

    /// <summary>
    /// Runs gpo, then frees a 16-byte holder when bit 0 of flags is set; the returned address may
    /// already be freed.
    /// </summary>
    internal static unsafe void* DestroyKsWithFlag(AtomPtr* atom, uint flags)
    {
        gpo(atom);
        if ((flags & 1u) != 0u)
        {
            delete(atom, 16ul);
        }

        return atom;
    }

    internal static unsafe void CopyRangeHs(Block24E* container, ItemPtr* _First, ItemPtr* _Last, ItemPtr* _Dest)
    {
        // The container doubles as the allocator passed to gvk; CopyRangeHsReturn uses gvf instead
        // and returns its result.
        gvk(_First, _Last, _Dest, (ItemAllocatorBase*)container);
    }

    internal static unsafe ItemPtr* CopyRangeHsReturn(Block24E* container, ItemPtr* _First, ItemPtr* _Last, ItemPtr* _Dest)
    {
        return gvf(_First, _Last, _Dest, (ItemAllocatorBase*)container);
    }

    internal static unsafe ulong GetMaxSizeHq(Block24E* container)
    {
        // 1152921504606846975 is ulong.MaxValue / 16, the same count limit AllocateHsArray applies
        // to 16-byte elements.
        return 1152921504606846975ul;
    }

    internal static unsafe ItemPtr* AllocateHsArray(ItemAllocatorBase* allocator, ulong _Count)
    {
        // Same sizing as AllocateKbArray with 16-byte elements. Example: 10 items is 160 bytes via
        // @new, 256 items is 4096 bytes via fue, and 0 gives null.
        ulong size = _Count * 16ul;
        if (1152921504606846975ul < _Count)
        {
            size = ulong.MaxValue;
        }

        void* memory;
        if (size >= 4096ul)
        {
            memory = fue(size);
        }
        else if (size != 0ul)
        {
            memory = @new(size);
        }
        else
        {
            memory = null;
        }

        return (ItemPtr*)memory;
    }

    internal static unsafe ItemAllocatorBase* IdentityOl(ItemAllocatorBase* allocator)
    {
        return allocator;
    }

    internal static unsafe NodeAllocator* IdentityKj(NodeAllocator* allocator)
    {
        return allocator;
    }

    internal static unsafe qualeliaBlackFrame** GetBzValueB(PointerIterator* iterator)
    {
        return *(qualeliaBlackFrame***)iterator;
    }

    internal static unsafe void CopyRangeBlackFrame(Block24D* block, qualeliaBlackFrame** _First, qualeliaBlackFrame** _Last, qualeliaBlackFrame** _Dest)
    {
        // Both CopyRangeBlackFrame overloads call gvi; this one discards the returned pointer.
        gvi(_First, _Last, _Dest, (PointerAllocator*)block);
    }

    internal static unsafe qualeliaBlackFrame** CopyRangeBlackFrameReturn(Block24D* block, qualeliaBlackFrame** _First, qualeliaBlackFrame** _Last, qualeliaBlackFrame** _Dest)
    {
        return gvi(_First, _Last, _Dest, (PointerAllocator*)block);
    }

    internal static unsafe ulong GetMaxSizeDe(Block24D* block)
    {
        // 2305843009213693951 is ulong.MaxValue / 8, the count limit for 8-byte pointer elements
        // used by AllocateBlackFrameArray.
        return 2305843009213693951ul;
    }

    internal static unsafe qualeliaBlackFrame** AllocateBlackFrameArray(PointerAllocator* allocator, ulong _Count)
    {
        // Same sizing as the other allocators with 8-byte elements. Example: 512 pointers is 4096
        // bytes via fue, and counts above the limit are clamped to ulong.MaxValue.
        ulong size = _Count * 8ul;
        if (2305843009213693951ul < _Count)
        {
            size = ulong.MaxValue;
        }

        void* memory;
        if (size >= 4096ul)
        {
            memory = fue(size);
        }
        else if (size != 0ul)
        {
            memory = @new(size);
        }
        else
        {
            memory = null;
        }

        return (qualeliaBlackFrame**)memory;
    }

    internal static unsafe PointerAllocator* IdentityDp(PointerAllocator* allocator)
    {
        return allocator;
    }

    internal static unsafe ulong GetMaxSizeOl(ItemAllocatorBase* allocator)
    {
        return 1152921504606846975ul;
    }

    internal static unsafe ItemAllocatorBase* CastJtToOl(ListIteratorBase* iterator)
    {
        return (ItemAllocatorBase*)iterator;
    }

    internal static unsafe void CopyRangeHsWithTag(Block24E* container, ItemPtr* _First, ItemPtr* _Last, ItemPtr* _Dest, AllocatorTagB tag)
    {
        gvk(_First, _Last, _Dest, (ItemAllocatorBase*)container);
    }

    internal static unsafe ulong GetMaxSizeHw(ListBase* list)
    {
        // Same limit as GetMaxSizeKj, matching the 32-byte node size.
        return 576460752303423487ul;
    }

    internal static unsafe ulong GetMaxSizeDp(PointerAllocator* allocator)
    {
        return 2305843009213693951ul;
    }

    internal static unsafe PointerAllocator* CastDnToDp2(AllocatorBase* allocator)
    {
        return (PointerAllocator*)allocator;
    }

    internal static unsafe void CopyRangeBlackFrameWithTag(Block24D* block, qualeliaBlackFrame** _First, qualeliaBlackFrame** _Last, qualeliaBlackFrame** _Dest, AllocatorMarker tag)
    {
        gvi(_First, _Last, _Dest, (PointerAllocator*)block);
    }

    internal static unsafe ItemAllocatorBase* CastKhToOl2(ItemBase* item)
    {
        return (ItemAllocatorBase*)item;
    }

    internal static unsafe ulong GetMaxSizeKj(NodeAllocator* allocator)
    {
        return 576460752303423487ul;
    }

    internal static unsafe NodeAllocator* CastJuToKj2(ListAllocator* allocator)
    {
        return (NodeAllocator*)allocator;
    }

    internal static unsafe PointerAllocator* CastDxToDp2(DxBase* allocator)
    {
        return (PointerAllocator*)allocator;
    }

    internal static unsafe NodeAllocator* CastKkToKj2(ListNodeBase* node)
    {
        return (NodeAllocator*)node;
    }

    internal static unsafe void NoOpBzRange(PointerIterator* _First, PointerIterator* _Last)
    {
    }

    internal static unsafe AtomPtr* IdentityKs2(AtomPtr* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void NoOpJxPairTag(EmptyAllocator* _Left, EmptyAllocator* _Right, AllocatorMarker tag)
    {
    }

    internal static unsafe void NoOpKjPtr(NodeAllocator* allocator, ListNode** _Ptr)
    {
    }

    internal static unsafe void NoOpBlackFrameTag(qualeliaBlackFrame** first, qualeliaBlackFrame** last, PointerAllocator* allocator, AllocatorMarker tag)
    {
    }

    internal static unsafe EmptyAllocator* IdentityJx3(EmptyAllocator* _Arg)
    {
        return _Arg;
    }

    internal static unsafe ListNode** IdentityKbPtr2(ListNode** _Arg)
    {
        return _Arg;
    }

    internal static unsafe long GetDistanceHs(ItemPtr** _First, ItemPtr** _Last)
    {
        // The byte difference is shifted right by 4 to count 16-byte elements. Example: 48 bytes
        // apart gives 3. The shift is arithmetic, so a _Last before _First gives a negative count.
        return *(long*)_Last - *(long*)_First >> 4;
    }

    internal static ulong GetMaxSizeHs(ulong _Count)
    {
        // 16-byte version of GetMaxCountBytes32. Example: 5 gives 80.
        ulong size = _Count * 16ul;
        ulong result;
        if (1152921504606846975ul >= _Count)
        {
            result = size;
        }
        else
        {
            result = ulong.MaxValue;
        }

        return result;
    }

    internal static unsafe long GetDistanceBlackFrame(qualeliaBlackFrame*** _First, qualeliaBlackFrame*** _Last)
    {
        // Divides the byte difference by 8, so pointers 24 bytes apart give 3.
        return *(long*)_Last - *(long*)_First >> 3;
    }

    internal static unsafe void NoOpBzTag(PointerIterator* first, PointerIterator* last, AllocatorTagB tag)
    {
    }

    internal static unsafe void DestroyOlHs(ItemAllocatorBase* allocator, ItemPtr* _Ptr)
    {
        // The allocator isn't used; only gov is run on the element.
        gov(_Ptr);
    }

    internal static unsafe ItemPtr* IdentityHs2(ItemPtr* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe long GetDistanceHsTag(ItemPtr** _First, ItemPtr** _Last, random_access_iterator_tag tag)
    {
        return *(long*)_Last - *(long*)_First >> 4;
    }

    internal static unsafe ItemPtr* AdvanceHs(ItemPtr* _Src, long offset)
    {
        // Returns _Src as passed; offset is not added.
        return _Src;
    }

    internal static unsafe _Unused_parameter* IdentityUnused(_Unused_parameter* parameter, AllocatorMarker* marker)
    {
        return parameter;
    }

    internal static unsafe void SetHsIterator(ItemPtr** _It, ItemPtr* _UIt)
    {
        *(ItemPtr**)_It = _UIt;
    }

    internal static unsafe qualeliaBlackFrame** IdentityBlackFramePtr2(qualeliaBlackFrame** _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe long GetDistanceBlackFrameTag(qualeliaBlackFrame*** _First, qualeliaBlackFrame*** _Last, random_access_iterator_tag tag)
    {
        return *(long*)_Last - *(long*)_First >> 3;
    }

    internal static unsafe qualeliaBlackFrame** AdvanceBlackFrame(qualeliaBlackFrame** _Src, long offset)
    {
        return _Src;
    }

    internal static unsafe _Really_trivial_ptr_iterator_tag* IdentityTrivialTag(_Really_trivial_ptr_iterator_tag* tag, qualeliaBlackFrame*** first, qualeliaBlackFrame*** last)
    {
        return tag;
    }

    internal static unsafe void SetBlackFrameIterator(qualeliaBlackFrame*** _It, qualeliaBlackFrame** _UIt)
    {
        *(qualeliaBlackFrame***)_It = _UIt;
    }

    /// <summary>
    /// Runs gov, then frees 16 bytes when bit 0 of flags is set, returning the original address
    /// either way.
    /// </summary>
    internal static unsafe void* DestroyHsWithFlag(ItemPtr* item, uint flags)
    {
        gov(item);
        if ((flags & 1u) != 0u)
        {
            delete(item, 16ul);
        }

        return item;
    }

    internal static unsafe ItemPtr* IdentityHs3(ItemPtr* _Arg)
    {
        return _Arg;
    }

    internal static unsafe qualeliaBlackFrame** IdentityBlackFramePtr3(qualeliaBlackFrame** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void SwapBlackFramePtrs(qualeliaBlackFrame** _Left, qualeliaBlackFrame** _Right)
    {
        // Exchanges the pointer values held in the two slots; the frames they point to are neither
        // moved nor copied.
        qualeliaBlackFrame* temp = *_Left;
        *_Left = *_Right;
        *_Right = temp;
    }

    internal static unsafe void SwapBlackFramePtrsAlt(qualeliaBlackFrame** _Left, qualeliaBlackFrame** _Right)
    {
        // Same exchange as SwapBlackFramePtrs; passing the same slot twice leaves it unchanged.
        qualeliaBlackFrame* temp = *_Left;
        *_Left = *_Right;
        *_Right = temp;
    }
}
