internal partial class Module1 {

    /// <summary>
    /// Delegates to the allocator that sits at byte offset 8 of the vector.
    /// GetUInt16AllocatorMaxSize returns 2147483647 for any allocator, so this is the result for
    /// every vector.
    /// </summary>
    internal static unsafe uint GetUInt16VectorMaxSize(std.NativeQualityBuffer* vector) {
        return GetUInt16AllocatorMaxSize((std.UInt16Allocator*)((byte*)vector + 8));
    }

    /// <summary>
    /// Passes the allocator at offset 8 along with the range, so element teardown goes through the
    /// same allocator the vector uses for its other element operations.
    /// </summary>
    internal static unsafe void DestroyUInt16Elements(std.NativeQualityBuffer* vector, ushort* first, ushort* last) {
        DestroyUInt16Range(first, last, (std.UInt16Allocator*)((byte*)vector + 8));
    }

    /// <summary>
    /// Both the allocator and the count are ignored. The block goes back through Module1.delete as
    /// a whole, so the pointer must be one that AllocateUInt16 returned.
    /// </summary>
    internal static unsafe void DeallocateUInt16(std.UInt16Allocator* allocator, ushort* pointer, uint count) {
        Module1.delete((void*)pointer);
    }

    /// <summary>
    /// The allocator argument is not used. Only the element count reaches AllocateUInt16Block, and
    /// the second argument is passed as null.
    /// </summary>
    internal static unsafe ushort* AllocateUInt16(std.UInt16Allocator* allocator, uint count) {
        return AllocateUInt16Block(count, null);
    }

    /// <summary>
    /// Builds an iterator whose position is the pointer stored at offset 16 of the vector, with the
    /// vector as its owner. SetFileTimeIterator accepts a position equal to the owner's offset-16
    /// bound. So the result is a valid end position: it can be compared and advanced backwards, but
    /// DereferenceFileTimeIterator rejects it.
    /// </summary>
    internal static unsafe std.FileTimeIteratorWrapper* MakeFileTimeIterator(std.FileTimeVector* vector, std.FileTimeIteratorWrapper* result) {
        SetFileTimeIteratorPointer(result, (_FILETIME*)(*(int*)((byte*)vector + 16)), (std._Container_base_aux*)vector);
        return result;
    }

    /// <summary>
    /// Like GetUInt16VectorMaxSize, this forwards to the allocator at offset 8. Here the answer is
    /// 536870911 for any allocator.
    /// </summary>
    internal static unsafe uint GetFileTimeVectorMaxSize(std.FileTimeVector* vector) {
        return GetFileTimeAllocatorMaxSize((std.FileTimeAllocator*)((byte*)vector + 8));
    }

    /// <summary>
    /// Forwards the range and the offset-8 allocator to DestroyFileTimeRange. That function walks
    /// the range in 8-byte steps.
    /// </summary>
    internal static unsafe void DestroyFileTimeElements(std.FileTimeVector* vector, _FILETIME* first, _FILETIME* last) {
        DestroyFileTimeRange(first, last, (std.FileTimeAllocator*)((byte*)vector + 8));
    }

    /// <summary>
    /// The count is ignored, and the whole block is released with Module1.delete. It must therefore
    /// be a block that AllocateFileTimes obtained.
    /// </summary>
    internal static unsafe void DeallocateFileTimes(std.FileTimeAllocator* allocator, _FILETIME* pointer, uint count) {
        Module1.delete((void*)pointer);
    }

    /// <summary>
    /// Only the count matters here; the allocator argument is ignored and null is passed as the
    /// second argument.
    /// </summary>
    internal static unsafe _FILETIME* AllocateFileTimes(std.FileTimeAllocator* allocator, uint count) {
        return AllocateFileTimeBlock(count, null);
    }

    /// <summary>
    /// A wrapper iterator has the same layout as a plain one, so this casts the pointer and returns
    /// the wrapper for chaining. All bounds checks happen in SetUInt16Iterator.
    /// </summary>
    internal static unsafe std.UInt16IteratorWrapper* SetUInt16IteratorPointer(std.UInt16IteratorWrapper* iterator, ushort* pointer, std._Container_base_aux* owner) {
        SetUInt16Iterator((std.UInt16Iterator*)iterator, pointer, owner);
        return iterator;
    }

    /// <summary>
    /// The offset counts elements, not bytes. AdvanceUInt16Iterator scales it by 2 and range-checks
    /// it, and the same wrapper pointer comes back so calls can be chained.
    /// </summary>
    internal static unsafe std.UInt16IteratorWrapper* AdvanceUInt16IteratorWrapper(std.UInt16IteratorWrapper* iterator, int offset) {
        AdvanceUInt16Iterator((std.UInt16Iterator*)iterator, offset);
        return iterator;
    }

    /// <summary>
    /// Fails through _invalid_parameter_noinfo if HasIteratorOwner rejects the iterator, or if its position is
    /// at or past owner's +16 bound. So the end position can be compared but never dereferenced.
    /// </summary>
    internal static unsafe ushort* DereferenceUInt16Iterator(std.UInt16Iterator* iterator) {
        if (!HasIteratorOwner((std._Iterator_base_aux*)iterator)) {
            Module1._invalid_parameter_noinfo();
        }
        if ((uint)(*(int*)((byte*)iterator + 4)) >= (uint)(*(int*)((byte*)GetIteratorOwner((std._Iterator_base_aux*)iterator) + 16))) {
            Module1._invalid_parameter_noinfo();
        }
        return (ushort*)(*(int*)((byte*)iterator + 4));
    }

    /// <summary>
    /// Casts the wrapper to the plain iterator type, which shares its layout. SetFileTimeIterator
    /// then checks the owner range and stores the position.
    /// </summary>
    internal static unsafe std.FileTimeIteratorWrapper* SetFileTimeIteratorPointer(std.FileTimeIteratorWrapper* iterator, _FILETIME* pointer, std._Container_base_aux* owner) {
        SetFileTimeIterator((std.FileTimeIterator*)iterator, pointer, owner);
        return iterator;
    }

    /// <summary>
    /// The offset is counted in FILETIME elements. AdvanceFileTimeIterator multiplies it by 8
    /// before checking it against the owner's bounds.
    /// </summary>
    internal static unsafe std.FileTimeIteratorWrapper* AdvanceFileTimeIteratorWrapper(std.FileTimeIteratorWrapper* iterator, int offset) {
        AdvanceFileTimeIterator((std.FileTimeIterator*)iterator, offset);
        return iterator;
    }

    /// <summary>
    /// Works like DereferenceUInt16Iterator. The iterator must have an owner, and its position must
    /// lie strictly below the owner's offset-16 bound, so the end position cannot be dereferenced.
    /// </summary>
    internal static unsafe _FILETIME* DereferenceFileTimeIterator(std.FileTimeIterator* iterator) {
        if (!HasIteratorOwner((std._Iterator_base_aux*)iterator)) {
            Module1._invalid_parameter_noinfo();
        }
        if ((uint)(*(int*)((byte*)iterator + 4)) >= (uint)(*(int*)((byte*)GetIteratorOwner((std._Iterator_base_aux*)iterator) + 16))) {
            Module1._invalid_parameter_noinfo();
        }
        return (_FILETIME*)(*(int*)((byte*)iterator + 4));
    }

    /// <summary>
    /// A null pointer at offset 12 means no storage, and the result is 0. Otherwise the byte
    /// distance from offset 12 to offset 20 is halved. For example, pointers 0x1000 and 0x100A give
    /// 10 bytes, which is 5 elements.
    /// </summary>
    internal static unsafe uint GetUInt16VectorSize(std.NativeQualityBuffer* vector) {
        int size;
        if (*(int*)((byte*)vector + 12) == 0) {
            size = 0;
        } else {
            size = *(int*)((byte*)vector + 20) - *(int*)((byte*)vector + 12) >> 1;
        }
        return (uint)size;
    }

    /// <summary>
    /// Writes count copies of *value starting at pointer and returns the address just past them.
    /// For a count of 3, that is pointer plus 6 bytes.
    /// </summary>
    internal static unsafe ushort* UninitFillUInt16(std.NativeQualityBuffer* vector, ushort* pointer, uint count, ushort* value) {
        FillUInt16Count(pointer, count, value, (std.UInt16Allocator*)((byte*)vector + 8));
        return (ushort*)((byte*)pointer + (int)(count * 2u));
    }

    /// <summary>
    /// The constant is positive, so the first branch is taken and the result is 2147483647.
    /// </summary>
    internal static unsafe uint GetUInt16AllocatorMaxSize(std.UInt16Allocator* allocator) {
        uint count = 2147483647u;
        uint maxSize;
        if (0u < count) {
            maxSize = count;
        } else {
            maxSize = 1u;
        }
        return maxSize;
    }

    /// <summary>
    /// Mirrors GetUInt16VectorSize with a shift of 3 for 8-byte FILETIME elements. A span of 24
    /// bytes between offsets 12 and 20 gives 3; a null pointer at offset 12 gives 0.
    /// </summary>
    internal static unsafe uint GetFileTimeVectorSize(std.FileTimeVector* vector) {
        int size;
        if (*(int*)((byte*)vector + 12) == 0) {
            size = 0;
        } else {
            size = *(int*)((byte*)vector + 20) - *(int*)((byte*)vector + 12) >> 3;
        }
        return (uint)size;
    }

    /// <summary>
    /// Fills count FILETIME slots through the vector's offset-8 allocator and returns pointer plus
    /// count times 8 bytes. A count of 0 returns pointer unchanged.
    /// </summary>
    internal static unsafe _FILETIME* UninitFillFileTimes(std.FileTimeVector* vector, _FILETIME* pointer, uint count, _FILETIME* value) {
        FillFileTimeCount(pointer, count, value, (std.FileTimeAllocator*)((byte*)vector + 8));
        return (_FILETIME*)((byte*)pointer + (int)(count * 8u));
    }

    /// <summary>
    /// The constant is positive, so every call returns 536870911.
    /// </summary>
    internal static unsafe uint GetFileTimeAllocatorMaxSize(std.FileTimeAllocator* allocator) {
        uint count = 536870911u;
        uint maxSize;
        if (0u < count) {
            maxSize = count;
        } else {
            maxSize = 1u;
        }
        return maxSize;
    }

    /// <summary>
    /// Binds an iterator to an owner at a raw position. The position must not be null-owned and
    /// must lie within the owner's offset-12 to offset-16 pointers, both ends included. That is why
    /// an end position is accepted here.
    /// </summary>
    internal static unsafe std.UInt16Iterator* SetUInt16Iterator(std.UInt16Iterator* iterator, ushort* pointer, std._Container_base_aux* owner) {
        // The base part is reset through ClearIteratorOwner before SetIteratorOwner attaches the new owner.
        ResetUInt16IteratorBase((std.UInt16IteratorBase*)iterator);
        // These are unsigned 32-bit comparisons of the pointers. A null owner is tested first, so
        // the owner's fields are never read through null.
        if (owner == null || (uint)(*(int*)((byte*)owner + 12)) > (uint)pointer || !((uint)pointer <= (uint)(*(int*)((byte*)owner + 16)))) {
            Module1._invalid_parameter_noinfo();
        }
        // The owner is attached before the position is stored at offset 4. Later checks use both
        // the owner and the position.
        SetIteratorOwner((std._Iterator_base_aux*)iterator, owner);
        *(int*)((byte*)iterator + 4) = (int)pointer;
        return iterator;
    }

    /// <summary>
    /// Moves the position by offset elements of 2 bytes each. The new address must stay within the
    /// owner's offset-12 to offset-16 pointers. For example, position 0x1000 with offset 3 becomes
    /// 0x1006, which is allowed only if the offset-16 pointer is at least 0x1006. A negative offset
    /// may step back as far as offset 12.
    /// </summary>
    internal static unsafe std.UInt16Iterator* AdvanceUInt16Iterator(std.UInt16Iterator* iterator, int offset) {
        if (!HasIteratorOwner((std._Iterator_base_aux*)iterator)) {
            Module1._invalid_parameter_noinfo();
        }
        // The new position is computed once per comparison from the current offset-4 value, and
        // the position is written only after both bounds pass.
        if ((uint)(*(int*)((byte*)iterator + 4) + offset * 2) > (uint)(*(int*)((byte*)GetIteratorOwner((std._Iterator_base_aux*)iterator) + 16))
            || (uint)(*(int*)((byte*)iterator + 4) + offset * 2) < (uint)(*(int*)((byte*)GetIteratorOwner((std._Iterator_base_aux*)iterator) + 12))) {
            Module1._invalid_parameter_noinfo();
        }
        *(int*)((byte*)iterator + 4) = *(int*)((byte*)iterator + 4) + offset * 2;
        return iterator;
    }

    /// <summary>
    /// Negates UInt16IteratorEquals, so the same owner checks run. Iterators from different owners
    /// fail through _invalid_parameter_noinfo instead of comparing as unequal.
    /// </summary>
    internal static unsafe bool UInt16IteratorNotEqual(std.UInt16Iterator* iterator, std.UInt16Iterator* other) {
        return !UInt16IteratorEquals(iterator, other);
    }

    /// <summary>
    /// Same sequence as SetUInt16Iterator, for FILETIME positions: first reset, then the owner
    /// range check, then owner attachment, then the position stored at offset 4.
    /// </summary>
    internal static unsafe std.FileTimeIterator* SetFileTimeIterator(std.FileTimeIterator* iterator, _FILETIME* pointer, std._Container_base_aux* owner) {
        ResetFileTimeIteratorBase((std.FileTimeIteratorBase*)iterator);
        if (owner == null || (uint)(*(int*)((byte*)owner + 12)) > (uint)pointer || !((uint)pointer <= (uint)(*(int*)((byte*)owner + 16)))) {
            Module1._invalid_parameter_noinfo();
        }
        SetIteratorOwner((std._Iterator_base_aux*)iterator, owner);
        *(int*)((byte*)iterator + 4) = (int)pointer;
        return iterator;
    }

    /// <summary>
    /// The element offset is scaled by 8. For example, position 0x2000 with offset -1 becomes
    /// 0x1FF8, which is accepted only if it is not below the owner's offset-12 pointer.
    /// </summary>
    internal static unsafe std.FileTimeIterator* AdvanceFileTimeIterator(std.FileTimeIterator* iterator, int offset) {
        if (!HasIteratorOwner((std._Iterator_base_aux*)iterator)) {
            Module1._invalid_parameter_noinfo();
        }
        if ((uint)(*(int*)((byte*)iterator + 4) + offset * 8) > (uint)(*(int*)((byte*)GetIteratorOwner((std._Iterator_base_aux*)iterator) + 16))
            || (uint)(*(int*)((byte*)iterator + 4) + offset * 8) < (uint)(*(int*)((byte*)GetIteratorOwner((std._Iterator_base_aux*)iterator) + 12))) {
            Module1._invalid_parameter_noinfo();
        }
        *(int*)((byte*)iterator + 4) = *(int*)((byte*)iterator + 4) + offset * 8;
        return iterator;
    }

    /// <summary>
    /// Inherits the owner validation of FileTimeIteratorEquals before the positions are compared.
    /// </summary>
    internal static unsafe bool FileTimeIteratorNotEqual(std.FileTimeIterator* iterator, std.FileTimeIterator* other) {
        return !FileTimeIteratorEquals(iterator, other);
    }

    /// <summary>
    /// One step in the reset chain: base, then core, then ClearIteratorOwner, which detaches the
    /// iterator from any owner.
    /// </summary>
    internal static unsafe std.UInt16IteratorBase* ResetUInt16IteratorBase(std.UInt16IteratorBase* iterator) {
        ResetUInt16IteratorCore((std.UInt16IteratorCore*)iterator);
        return iterator;
    }

    /// <summary>
    /// The FILETIME counterpart of the reset chain. It ends in ClearIteratorOwner.
    /// </summary>
    internal static unsafe std.FileTimeIteratorBase* ResetFileTimeIteratorBase(std.FileTimeIteratorBase* iterator) {
        ResetFileTimeIteratorCore((std.FileTimeIteratorCore*)iterator);
        return iterator;
    }

    /// <summary>
    /// Clears the owner link. SetUInt16Iterator calls this before attaching a new owner.
    /// </summary>
    internal static unsafe std.UInt16IteratorCore* ResetUInt16IteratorCore(std.UInt16IteratorCore* iterator) {
        ClearIteratorOwner((std._Iterator_base_aux*)iterator);
        return iterator;
    }

    /// <summary>
    /// Clears the owner link before SetFileTimeIterator rebinds the iterator.
    /// </summary>
    internal static unsafe std.FileTimeIteratorCore* ResetFileTimeIteratorCore(std.FileTimeIteratorCore* iterator) {
        ClearIteratorOwner((std._Iterator_base_aux*)iterator);
        return iterator;
    }

    /// <summary>
    /// HasIteratorOwner must accept this iterator and IteratorOwnersEqual must accept the pair. Only then are the raw positions
    /// at +4 compared.
    /// </summary>
    internal static unsafe bool UInt16IteratorEquals(std.UInt16Iterator* iterator, std.UInt16Iterator* other) {
        if (!HasIteratorOwner((std._Iterator_base_aux*)iterator) || !IteratorOwnersEqual((std._Iterator_base_aux*)iterator, (std._Iterator_base_aux*)other)) {
            Module1._invalid_parameter_noinfo();
        }
        return *(int*)((byte*)iterator + 4) == *(int*)((byte*)other + 4);
    }

    /// <summary>
    /// Like UInt16IteratorEquals, this checks that the first iterator has an owner and that both
    /// share owners before the raw positions at offset 4 are compared.
    /// </summary>
    internal static unsafe bool FileTimeIteratorEquals(std.FileTimeIterator* iterator, std.FileTimeIterator* other) {
        if (!HasIteratorOwner((std._Iterator_base_aux*)iterator) || !IteratorOwnersEqual((std._Iterator_base_aux*)iterator, (std._Iterator_base_aux*)other)) {
            Module1._invalid_parameter_noinfo();
        }
        return *(int*)((byte*)iterator + 4) == *(int*)((byte*)other + 4);
    }

    /// <summary>
    /// Copies [first, last) into uninitialized storage at destination through the offset-8
    /// allocator. It returns whatever UninitializedCopyUInt16 reports as the end of the copied run.
    /// </summary>
    internal static unsafe ushort* UninitCopyUInt16(std.NativeQualityBuffer* vector, ushort* first, ushort* last, ushort* destination) {
        return UninitializedCopyUInt16(first, last, destination, (std.UInt16Allocator*)((byte*)vector + 8));
    }

    /// <summary>
    /// Returns the holder untouched; the allocator argument plays no part.
    /// </summary>
    internal static unsafe std.AllocatorHolder* GetUInt16AllocatorHolder(std.AllocatorHolder* holder, std.UInt16Allocator* allocator) {
        return holder;
    }

    /// <summary>
    /// Forwards the FILETIME range, destination and offset-8 allocator to
    /// UninitializedCopyFileTimes and returns its result.
    /// </summary>
    internal static unsafe _FILETIME* UninitCopyFileTimes(std.FileTimeVector* vector, _FILETIME* first, _FILETIME* last, _FILETIME* destination) {
        return UninitializedCopyFileTimes(first, last, destination, (std.FileTimeAllocator*)((byte*)vector + 8));
    }

    /// <summary>
    /// Returns the holder as given; the allocator is ignored.
    /// </summary>
    internal static unsafe std.AllocatorHolder* GetFileTimeAllocatorHolder(std.AllocatorHolder* holder, std.FileTimeAllocator* allocator) {
        return holder;
    }

    /// <summary>
    /// The checked unwrap just reads the pointer stored at *iterator, so the result is the raw
    /// element pointer.
    /// </summary>
    internal static unsafe ushort* UnwrapUInt16Iterator(ushort** iterator) {
        return UnwrapUInt16IteratorChecked(iterator, default(std._Unchanged_checked_iterator_base_type_tag));
    }

    /// <summary>
    /// Returns the caller's tag pointer. The range is ignored; only the tag type steers overload
    /// choice.
    /// </summary>
    internal static unsafe std.random_access_iterator_tag* SelectRandomAccessTag(std.random_access_iterator_tag* tag, ushort** first, ushort** last) {
        return tag;
    }

    /// <summary>
    /// Yields an empty tag value that selects the scalar, memmove-based overloads for ushort
    /// ranges.
    /// </summary>
    internal static unsafe std._Scalar_ptr_iterator_tag SelectUInt16ScalarTag(ushort** first, ushort** last) {
        return default(std._Scalar_ptr_iterator_tag);
    }

    /// <summary>
    /// Element count is the byte distance halved. For example, 8 bytes gives 4 elements and end =
    /// destination + 8. memmove_s is given exactly count*2 bytes as the destination size, and it
    /// handles overlapping ranges. When count is 0, nothing is copied and destination is returned.
    /// </summary>
    internal static unsafe ushort* CopyUInt16Scalar(ushort* first, ushort* last, ushort* destination, std.random_access_iterator_tag iteratorTag, std._Scalar_ptr_iterator_tag pointerTag, std._Range_checked_iterator_tag checkedTag) {
        int count = (int)(((byte*)last - (byte*)first) >> 1);
        ushort* end = (ushort*)((byte*)destination + count * 2);
        if (count > 0) {
            Module1.memmove_s((void*)destination, (uint)(count * 2), (void*)first, (uint)(count * 2));
        }
        return end;
    }

    /// <summary>
    /// ushort elements need no teardown, so this overload has an empty body.
    /// </summary>
    internal static unsafe void DestroyUInt16Range(ushort* first, ushort* last, std.UInt16Allocator* allocator, std._Scalar_ptr_iterator_tag pointerTag) {
    }

    /// <summary>
    /// Assigns *value to each slot from first up to last. The loop stops only on exact equality, so
    /// last must be first plus a whole number of 2-byte elements.
    /// </summary>
    internal static unsafe void FillUInt16(ushort* first, ushort* last, ushort* value) {
        while (first != last) {
            *first = *value;
            first = (ushort*)((byte*)first + 2);
        }
    }

    /// <summary>
    /// Returns an empty move tag so that move requests route to the overloads taking
    /// _Undefined_move_tag.
    /// </summary>
    internal static unsafe std._Undefined_move_tag UnwrapUInt16MoveTag(ushort** pointer) {
        return default(std._Undefined_move_tag);
    }

    /// <summary>
    /// Reads the pointer stored at *iterator through UnwrapFileTimeIteratorChecked and returns it.
    /// </summary>
    internal static unsafe _FILETIME* UnwrapFileTimeIterator(_FILETIME** iterator) {
        return UnwrapFileTimeIteratorChecked(iterator, default(std._Unchanged_checked_iterator_base_type_tag));
    }

    /// <summary>
    /// Returns the supplied tag; both range arguments are unused.
    /// </summary>
    internal static unsafe std.random_access_iterator_tag* SelectFileTimeRandomAccessTag(std.random_access_iterator_tag* tag, _FILETIME** first, _FILETIME** last) {
        return tag;
    }

    /// <summary>
    /// FILETIME ranges get the non-scalar tag, so destruction goes element by element rather than
    /// through an empty overload.
    /// </summary>
    internal static unsafe std._Nonscalar_ptr_iterator_tag SelectNonscalarPtrTag(_FILETIME** first, _FILETIME** last) {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    /// <summary>
    /// Calls DestroyFileTime on each 8-byte element, which reaches the empty ReleaseFileTime. The
    /// walk ends only when first equals last exactly, so the span must be a multiple of 8 bytes.
    /// </summary>
    internal static unsafe void DestroyFileTimeRange(_FILETIME* first, _FILETIME* last, std.FileTimeAllocator* allocator, std._Nonscalar_ptr_iterator_tag pointerTag) {
        while (first != last) {
            DestroyFileTime(allocator, first);
            first = (_FILETIME*)((byte*)first + 8);
        }
    }

    /// <summary>
    /// Returns an empty move tag, which picks MoveFileTimeRange's overload.
    /// </summary>
    internal static unsafe std._Undefined_move_tag UnwrapFileTimeMoveTag(_FILETIME** pointer) {
        return default(std._Undefined_move_tag);
    }

    /// <summary>
    /// The allocator and tags only select this overload. The work is the count-driven fill in
    /// FillUInt16Range.
    /// </summary>
    internal static unsafe void FillUInt16Count(ushort* first, uint count, ushort* value, std.UInt16Allocator* allocator, std._Scalar_ptr_iterator_tag pointerTag, std._Range_checked_iterator_tag checkedTag) {
        FillUInt16Range(first, count, value);
    }

    /// <summary>
    /// Constructs one FILETIME at pointer from *value through ConstructFileTime. The allocator is
    /// not consulted.
    /// </summary>
    internal static unsafe void FillFileTime(std.FileTimeAllocator* allocator, _FILETIME* pointer, _FILETIME* value) {
        ConstructFileTime(pointer, value);
    }

    /// <summary>
    /// Per-element teardown used by DestroyFileTimeRange. It defers to ReleaseFileTime.
    /// </summary>
    internal static unsafe void DestroyFileTime(std.FileTimeAllocator* allocator, _FILETIME* pointer) {
        ReleaseFileTime(pointer);
    }

    /// <summary>
    /// Returns the stored pointer as is; the tag only drives overload selection.
    /// </summary>
    internal static unsafe ushort* UnwrapUInt16IteratorChecked(ushort** iterator, std._Unchanged_checked_iterator_base_type_tag baseTag) {
        return *iterator;
    }

    /// <summary>
    /// The tags steer the call here, and the work is done by UninitializedMoveUInt16 with the same
    /// allocator.
    /// </summary>
    internal static unsafe ushort* MoveUInt16Range(ushort* first, ushort* last, ushort* destination, std.UInt16Allocator* allocator, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag checkedTag) {
        return UninitializedMoveUInt16(first, last, destination, allocator);
    }

    /// <summary>
    /// Here destination is the end of the target, not its start. For 3 elements and destination
    /// 0x2006, start is 0x2000. memmove_s copies all 6 bytes so that overlapping shifts toward
    /// higher addresses keep their data, and start is returned.
    /// </summary>
    internal static unsafe ushort* MoveBackwardUInt16(ushort* first, ushort* last, ushort* destination, std.random_access_iterator_tag iteratorTag, std._Scalar_ptr_iterator_tag pointerTag, std._Range_checked_iterator_tag checkedTag) {
        int count = (int)(((byte*)last - (byte*)first) >> 1);
        ushort* start = (ushort*)((byte*)destination - count * 2);
        if (count > 0) {
            Module1.memmove_s((void*)start, (uint)(count * 2), (void*)first, (uint)(count * 2));
        }
        return start;
    }

    /// <summary>
    /// Dereferences the holder and returns the FILETIME pointer inside.
    /// </summary>
    internal static unsafe _FILETIME* UnwrapFileTimeIteratorChecked(_FILETIME** iterator, std._Unchanged_checked_iterator_base_type_tag baseTag) {
        return *iterator;
    }

    /// <summary>
    /// Forwards to UninitializedMoveFileTimes with the same allocator and returns its end pointer.
    /// </summary>
    internal static unsafe _FILETIME* MoveFileTimeRange(_FILETIME* first, _FILETIME* last, _FILETIME* destination, std.FileTimeAllocator* allocator, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag checkedTag) {
        return UninitializedMoveFileTimes(first, last, destination, allocator);
    }

    /// <summary>
    /// FILETIME values need no release, so DestroyFileTimeRange's walk has no effect on memory.
    /// </summary>
    internal static unsafe void ReleaseFileTime(_FILETIME* pointer) {
    }

    /// <summary>
    /// Passes the caller's tag through; the pointer argument is ignored.
    /// </summary>
    internal static unsafe std.random_access_iterator_tag* SelectRandomAccessTagForUInt16(std.random_access_iterator_tag* tag, ushort** pointer) {
        return tag;
    }

    /// <summary>
    /// Same computation as CopyUInt16Scalar, but the count is held as an unsigned value. For
    /// example, 10 bytes gives 5 elements and a return of destination + 10. A count of 0 skips
    /// memmove_s.
    /// </summary>
    internal static unsafe ushort* MoveUInt16Scalar(ushort* first, ushort* last, ushort* destination, std.UInt16Allocator* allocator, std._Scalar_ptr_iterator_tag pointerTag, std._Range_checked_iterator_tag checkedTag) {
        uint count = (uint)(int)(((byte*)last - (byte*)first) >> 1);
        ushort* end = (ushort*)((byte*)destination + (int)(count * 2u));
        if (count > 0u) {
            Module1.memmove_s((void*)destination, count * 2u, (void*)first, count * 2u);
        }
        return end;
    }

    /// <summary>
    /// Writes *value into count consecutive slots starting at first. A count of 0 writes nothing.
    /// </summary>
    internal static unsafe void FillUInt16Range(ushort* first, uint count, ushort* value, std._Range_checked_iterator_tag checkedTag) {
        while (0u < count) {
            *first = *value;
            count = count - 1u;
            first = (ushort*)((byte*)first + 2);
        }
    }

    /// <summary>
    /// CMyBuffer is used as a grow step at offset 4, a length at 8, a capacity at 12, a data
    /// pointer at 16 and inline storage from 20. This resets the length, and allocates grow-step
    /// bytes only when there is no data pointer, so existing storage is reused.
    /// </summary>
    internal static unsafe void ResetBuffer(CMyBuffer* buffer) {
        *(int*)((byte*)buffer + 8) = 0;
        if (*(int*)((byte*)buffer + 16) == 0) {
            AllocateBuffer(buffer, (uint)(*(int*)((byte*)buffer + 4)));
        }
    }

    /// <summary>
    /// FreeBuffer runs first so that any heap block is released. The buffer then points at its own
    /// inline area with capacity 256 and length 0. Because of that, FreeBuffer and ReserveBuffer
    /// must never pass this pointer to free.
    /// </summary>
    internal static unsafe void InitBuffer(CMyBuffer* buffer) {
        FreeBuffer(buffer);
        *(int*)((byte*)buffer + 16) = (int)((byte*)buffer + 20);
        *(int*)((byte*)buffer + 12) = 256;
        *(int*)((byte*)buffer + 8) = 0;
    }

    /// <summary>
    /// Only the length is reset. Storage and capacity stay, so data can be rewritten without
    /// reallocating.
    /// </summary>
    internal static unsafe void ClearBufferLength(CMyBuffer* buffer) {
        *(int*)((byte*)buffer + 8) = 0;
    }

    /// <summary>
    /// Makes the whole capacity count as used. The bytes beyond the previous length keep whatever
    /// was already in storage.
    /// </summary>
    internal static unsafe void SetLengthToCapacity(CMyBuffer* buffer) {
        *(int*)((byte*)buffer + 8) = *(int*)((byte*)buffer + 12);
    }

    /// <summary>
    /// Reads the same offset-8 field as GetBufferCount.
    /// </summary>
    internal static unsafe uint GetBufferLength(CMyBuffer* buffer) {
        return (uint)(*(int*)((byte*)buffer + 8));
    }

    /// <summary>
    /// Capacity is 256 after InitBuffer, the allocated size after AllocateBuffer or ReserveBuffer,
    /// and 0 after FreeBuffer or a failed allocation.
    /// </summary>
    internal static unsafe uint GetBufferCapacity(CMyBuffer* buffer) {
        return (uint)(*(int*)((byte*)buffer + 12));
    }

    /// <summary>
    /// Same value as GetBufferLength.
    /// </summary>
    internal static unsafe uint GetBufferCount(CMyBuffer* buffer) {
        return (uint)(*(int*)((byte*)buffer + 8));
    }

    /// <summary>
    /// May be null after FreeBuffer or a failed AllocateBuffer, and may point into the buffer
    /// itself after InitBuffer.
    /// </summary>
    internal static unsafe byte* GetBufferData(CMyBuffer* buffer) {
        return (byte*)(*(int*)((byte*)buffer + 16));
    }

    /// <summary>
    /// Appends go through the WriteToBuffer overload matching the value's type. The result of that
    /// call is passed back.
    /// </summary>
    internal static unsafe CMyBuffer* AppendInt32(CMyBuffer* buffer, int value) {
        return WriteToBuffer(buffer, value);
    }

    /// <summary>
    /// The cast to int keeps the same 32 bits, so the value is written with the int overload.
    /// </summary>
    internal static unsafe CMyBuffer* AppendUInt32(CMyBuffer* buffer, uint value) {
        return WriteToBuffer(buffer, (int)value);
    }

    /// <summary>
    /// Converted to ushort, which keeps the 16-bit pattern; for example, -1 is written as 0xFFFF.
    /// </summary>
    internal static unsafe CMyBuffer* AppendInt16(CMyBuffer* buffer, short value) {
        return WriteToBuffer(buffer, (ushort)value);
    }

    /// <summary>
    /// Reinterpreted as a byte, so -1 becomes 255.
    /// </summary>
    internal static unsafe CMyBuffer* AppendSByte(CMyBuffer* buffer, sbyte value) {
        return WriteToBuffer(buffer, (byte)value);
    }

    /// <summary>
    /// Stored as a single byte: 1 for true, 0 for false.
    /// </summary>
    internal static unsafe CMyBuffer* AppendBool(CMyBuffer* buffer, bool value) {
        return WriteToBuffer(buffer, (byte)(value ? 1 : 0));
    }

    /// <summary>
    /// Forwards to the pointer overload of WriteToBuffer with the value pointer.
    /// </summary>
    internal static unsafe CMyBuffer* AppendInt32Pointer(CMyBuffer* buffer, int* value) {
        return WriteToBuffer(buffer, value);
    }

    /// <summary>
    /// The uint pointer is recast to int*, which reaches the same overload as AppendInt32Pointer.
    /// </summary>
    internal static unsafe CMyBuffer* AppendUInt32Pointer(CMyBuffer* buffer, uint* value) {
        return WriteToBuffer(buffer, (int*)value);
    }

    /// <summary>
    /// Recast to ushort* so that the 16-bit pointer overload handles it.
    /// </summary>
    internal static unsafe CMyBuffer* AppendInt16Pointer(CMyBuffer* buffer, short* value) {
        return WriteToBuffer(buffer, (ushort*)value);
    }

    /// <summary>
    /// Recast to byte* for the byte-pointer overload.
    /// </summary>
    internal static unsafe CMyBuffer* AppendSBytePointer(CMyBuffer* buffer, sbyte* value) {
        return WriteToBuffer(buffer, (byte*)value);
    }

    /// <summary>
    /// Whatever WriteToBuffer returns is dropped, and the original buffer pointer is returned.
    /// </summary>
    internal static unsafe CMyBuffer* AppendBufferValue(CMyBuffer* buffer, BufferValue* value) {
        WriteToBuffer(buffer, value);
        return buffer;
    }

    /// <summary>
    /// Returns 0 when index is at or past the length, or count is 0. Otherwise count is clamped,
    /// the tail is shifted down, and 1 is returned. For length 10, index 2, count 3, the 5 bytes
    /// from 5 to 9 move to position 2 and the length becomes 7. For index 7 and count 5, count is
    /// clamped to 3, no bytes move, and the length becomes 7.
    /// </summary>
    internal static unsafe int RemoveBufferRange(CMyBuffer* buffer, uint index, uint count) {
        int removed;
        if (index >= (uint)(*(int*)((byte*)buffer + 8)) || count == 0u) {
            removed = 0;
        } else {
            if (count + index > (uint)(*(int*)((byte*)buffer + 8))) {
                count = (uint)(*(int*)((byte*)buffer + 8)) - index;
            }
            uint tail = (uint)(*(int*)((byte*)buffer + 8)) - index - count;
            if (tail > 0u) {
                Module1.memmove((void*)(*(int*)((byte*)buffer + 16) + (int)index), (void*)(*(int*)((byte*)buffer + 16) + (int)(index + count)), tail);
            }
            *(int*)((byte*)buffer + 8) = *(int*)((byte*)buffer + 8) - (int)count;
            removed = 1;
        }
        return removed;
    }

    /// <summary>
    /// Stores the new block pointer without looking at the old one. ResetBuffer calls this only
    /// when the pointer is null. On malloc failure the capacity becomes 0. The length is never
    /// touched here.
    /// </summary>
    internal static unsafe void AllocateBuffer(CMyBuffer* buffer, uint size) {
        *(int*)((byte*)buffer + 16) = (int)Module1.malloc(size);
        uint capacity;
        if (*(int*)((byte*)buffer + 16) != 0) {
            capacity = size;
        } else {
            capacity = 0u;
        }
        *(int*)((byte*)buffer + 12) = (int)capacity;
    }

    /// <summary>
    /// A non-null pointer is freed only when it is not the inline area at offset 20. Pointer,
    /// capacity and length are then all zeroed, so a following ResetBuffer allocates fresh storage.
    /// </summary>
    internal static unsafe void FreeBuffer(CMyBuffer* buffer) {
        if (*(int*)((byte*)buffer + 16) != 0 && !(*(int*)((byte*)buffer + 16) == (int)((byte*)buffer + 20))) {
            Module1.free((void*)(*(int*)((byte*)buffer + 16)));
        }
        *(int*)((byte*)buffer + 16) = 0;
        *(int*)((byte*)buffer + 12) = 0;
        *(int*)((byte*)buffer + 8) = 0;
    }

    /// <summary>
    /// Rounds the requested size up to a multiple of the grow step at offset 4, or to the step
    /// itself when the request is not larger. With a step of 64, a request of 100 becomes 128, 30
    /// becomes 64, and 128 stays 128. On malloc failure it returns 0 and leaves the buffer
    /// unchanged. Because the current length is copied in full, callers are expected to ask for at
    /// least that many bytes.
    /// </summary>
    internal static unsafe int ReserveBuffer(CMyBuffer* buffer, uint size) {
        uint newSize = size;
        int reserved;
        if (size > (uint)(*(int*)((byte*)buffer + 4))) {
            uint remainder = size % (uint)(*(int*)((byte*)buffer + 4));
            if (remainder > 0u) {
                newSize = newSize + ((uint)(*(int*)((byte*)buffer + 4)) - remainder);
            }
        } else {
            newSize = (uint)(*(int*)((byte*)buffer + 4));
        }
        byte* newData = (byte*)Module1.malloc(newSize);
        if (newData == null) {
            reserved = 0;
        } else {
            if (*(int*)((byte*)buffer + 16) != 0) {
                if ((uint)(*(int*)((byte*)buffer + 8)) > 0u) {
                    Module1.memmove((void*)newData, (void*)(*(int*)((byte*)buffer + 16)), (uint)(*(int*)((byte*)buffer + 8)));
                }
                // The inline area at offset 20 is part of the buffer itself and must not be freed;
                // only heap blocks go back to free.
                if (!(*(int*)((byte*)buffer + 16) == (int)((byte*)buffer + 20))) {
                    Module1.free((void*)(*(int*)((byte*)buffer + 16)));
                }
            }
            *(int*)((byte*)buffer + 12) = (int)newSize;
            *(int*)((byte*)buffer + 16) = (int)newData;
            reserved = 1;
        }
        return reserved;
    }
}

namespace std {

    /// <summary>
    /// A value type with one assignment helper. AssignFrom copies source into target through
    /// Module1.AssignStdValue.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClassAttribute()]
    [global::Microsoft.VisualC.MiscellaneousBitsAttribute(64)]
    [global::Microsoft.VisualC.DebugInfoInPDBAttribute()]
    internal struct StdAssignable {

        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        public static unsafe void AssignFrom(StdAssignable* target, StdAssignable* source) {
            global::Module1.AssignStdValue(target, source);
        }
    }
}

namespace StudioToolkitWrapper {

    /// <summary>
    /// A plain record of one alarm event: tag, state flags, times, user and station data, values,
    /// colors and optional custom strings. Every property reads or writes its field directly, with
    /// no validation.
    /// </summary>
    public class AlarmItem : global::System.ICloneable {
        internal static bool IsUnifiedLimit;
        private string tagName;
        private bool ackReq;
        private bool active;
        private AlarmType type;
        private uint priority;
        private uint group;
        private System.DateTime eventTime;
        private System.DateTime startTime;
        private System.DateTime ackTime;
        private System.DateTime stopTime;
        private string selection;
        private string message;
        private string userName;
        private string userFullName;
        private string station;
        private string comment;
        private double currentValue;
        private double previousValue;
        private int bias;
        private uint colorBG;
        private uint colorFG;
        private string key;
        private string substate;
        private string[] customValues;

        public string TagName {
            get { return tagName; }
            set { tagName = value; }
        }

        public bool AckReq {
            get { return ackReq; }
            set { ackReq = value; }
        }

        public bool Active {
            get { return active; }
            set { active = value; }
        }

        public AlarmType Type {
            get { return type; }
            set { type = value; }
        }

        public uint Priority {
            get { return priority; }
            set { priority = value; }
        }

        public uint Group {
            get { return group; }
            set { group = value; }
        }

        public System.DateTime EventTime {
            get { return eventTime; }
            set { eventTime = value; }
        }

        public System.DateTime StartTime {
            get { return startTime; }
            set { startTime = value; }
        }

        public System.DateTime AckTime {
            get { return ackTime; }
            set { ackTime = value; }
        }

        public System.DateTime StopTime {
            get { return stopTime; }
            set { stopTime = value; }
        }

        public string Selection {
            get { return selection; }
            set { selection = value; }
        }

        public string Message {
            get { return message; }
            set { message = value; }
        }

        public string UserName {
            get { return userName; }
            set { userName = value; }
        }

        public string UserFullName {
            get { return userFullName; }
            set { userFullName = value; }
        }

        public string Station {
            get { return station; }
            set { station = value; }
        }

        public string Comment {
            get { return comment; }
            set { comment = value; }
        }

        public double Value {
            get { return currentValue; }
            set { currentValue = value; }
        }

        public double PreviousValue {
            get { return previousValue; }
            set { previousValue = value; }
        }

        public int Bias {
            get { return bias; }
            set { bias = value; }
        }

        public uint ColorBG {
            get { return colorBG; }
            set { colorBG = value; }
        }

        public uint ColorFG {
            get { return colorFG; }
            set { colorFG = value; }
        }

        public string Key {
            get { return key; }
            set { key = value; }
        }

        public string Substate {
            get { return substate; }
            set { substate = value; }
        }

        /// <summary>
        /// Returns and stores the array reference itself, so changes made through either reference
        /// are visible in the item.
        /// </summary>
        public string[] CustomValues {
            get { return customValues; }
            set { customValues = value; }
        }

        /// <summary>
        /// All four timestamps begin at DateTime.MinValue. An alarm whose times were never set
        /// therefore compares equal on them.
        /// </summary>
        public AlarmItem() {
            StartTime = System.DateTime.MinValue;
            StopTime = System.DateTime.MinValue;
            AckTime = System.DateTime.MinValue;
            EventTime = System.DateTime.MinValue;
        }

        /// <summary>
        /// Two items are equal when every property except EventTime, ColorBG and ColorFG matches.
        /// Strings compare by value, so two nulls match. Doubles use !=, so a NaN Value or
        /// PreviousValue makes an item unequal even to itself. CustomValues match when both are
        /// null, or when both have the same length and equal strings at each index.
        /// </summary>
        public override bool Equals(object other) {
            AlarmItem item = other as AlarmItem;
            if (item == null) {
                return false;
            }
            if (item.AckReq.CompareTo(AckReq) != 0) {
                return false;
            }
            if (item.AckTime.CompareTo(AckTime) != 0) {
                return false;
            }
            if (item.Active != Active
                || item.Bias != Bias
                || item.Group != Group
                || item.Message != Message
                || item.PreviousValue != PreviousValue
                || item.Value != Value
                || item.Priority != Priority
                || item.Selection != Selection) {
                return false;
            }
            if (item.StartTime.CompareTo(StartTime) != 0) {
                return false;
            }
            if (item.StopTime.CompareTo(StopTime) != 0) {
                return false;
            }
            if (item.Station != Station
                || item.TagName != TagName
                || item.Type != Type
                || item.UserFullName != UserFullName
                || item.UserName != UserName
                || item.Comment != Comment
                || item.Key != Key
                || item.Substate != Substate) {
                return false;
            }
            // These two checks reject the case where exactly one side is null. After them, the
            // element loop runs only when both arrays exist.
            if (item.CustomValues != null && CustomValues == null) {
                return false;
            }
            if (item.CustomValues == null && CustomValues != null) {
                return false;
            }
            if (item.CustomValues != null && CustomValues != null) {
                if (item.CustomValues.Length != CustomValues.Length) {
                    return false;
                }
                for (int i = 0; i < item.CustomValues.Length; i++) {
                    if (item.CustomValues[i] != CustomValues[i]) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Strings and DateTimes behave as values, but the
        /// clone shares the same CustomValues array as the original.
        /// </summary>
        public virtual object Clone() {
            return MemberwiseClone();
        }
    }
}
