/*
 * Gives the wrapper layer its native-memory helpers: growable pointer-sized buffers on the HGlobal
 * heap, a message reader, three security entry points in StudioToolkit.dll, and 32-bit STL and
 * CMyBuffer helpers. Buffers are made by NewBuffer, grown by Reserve (directly or through
 * ReserveTexts), read through the count and item accessors, emptied by ClearReadBuffer and freed
 * by the Delete methods, which release the item array before the buffer itself. The STL helpers
 * mostly forward to overloads chosen by tag structs, and the CMyBuffer writers all end in
 * AppendBytes, which reads and updates the buffer's length, capacity and data pointer at fixed
 * offsets.
 */
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// The Module1 members that the other files call and that were not among them: the buffers
/// of the tag and expression wrappers (pointer-sized, over malloc), the security imports, and the
/// 32-bit STL and buffer helpers that only the std code calls.
/// </summary>
internal partial class Module1
{
    #region Wrapper buffers
    internal static unsafe uint GetBufferValueLength(BufferValue* value)
    {
        return value->length;
    }

    /// <summary>
    /// A null buffer reads as empty, so callers can ask for the count before any buffer has been
    /// made.
    /// </summary>
    internal static unsafe uint GetReadBufferCount(std.NativeReadBuffer* buffer)
    {
        return buffer == null ? 0u : buffer->Count;
    }

    /// <summary>
    /// Returns the address of the slot rather than its value, so callers can read or replace the
    /// entry; the caller must keep index below the count.
    /// </summary>
    internal static unsafe void** GetReadBufferItem(std.NativeReadBuffer* buffer, uint index)
    {
        return buffer->Items + index;
    }

    /// <summary>
    /// Only the count drops to zero; the array and capacity stay, so a later Reserve reuses the
    /// same slots and their old contents.
    /// </summary>
    internal static unsafe void ClearReadBuffer(std.NativeReadBuffer* buffer)
    {
        if (buffer != null)
            buffer->Count = 0;
    }

    /// <summary>
    /// Grows a buffer's array to at least needed entries of size bytes (new entries zeroed) and
    /// its count to needed; returns the array.
    /// </summary>
    internal static unsafe void* Reserve(void** items, uint* count, uint* capacity, uint needed, int size)
    {
        // Capacity only grows. For example, with capacity 2, needed 5 and size 4, the array
        // becomes 20 bytes and bytes 8 to 19 are zeroed, while bytes 0 to 7 keep their entries.
        if (needed > *capacity)
        {
            *items = *items == null
                ? (void*)Marshal.AllocHGlobal((int)needed * size)
                : (void*)Marshal.ReAllocHGlobal((System.IntPtr)(*items), (System.IntPtr)((int)needed * size));
            // Zeroing only the bytes past the old capacity keeps existing entries intact and gives
            // ReserveTexts null slots to detect.
            for (long i = *capacity * (long)size; i < needed * (long)size; ++i)
                ((byte*)*items)[i] = 0;
            *capacity = needed;
        }
        // The count is raised to needed but never lowered here; ClearReadBuffer is the only helper
        // that shrinks it.
        if (needed > *count)
            *count = needed;
        return *items;
    }

    /// <summary>
    /// Frees one of the wrapper buffers when flag 1 is set: its array (the first field), then the
    /// buffer itself.
    /// </summary>
    private static unsafe void DeleteBuffer(void** buffer, uint flags)
    {
        // With bit 1 clear nothing is freed and the caller keeps ownership. Both frees use the
        // HGlobal heap, matching NewBuffer and Reserve.
        if (buffer != null && (flags & 1u) != 0)
        {
            Marshal.FreeHGlobal((System.IntPtr)(*buffer));
            Marshal.FreeHGlobal((System.IntPtr)buffer);
        }
    }

    internal static unsafe void DeleteReadBuffer(std.NativeReadBuffer* buffer, uint flags)
    {
        DeleteBuffer((void**)buffer, flags);
    }

    internal static unsafe void DeleteQualityBuffer(std.NativeQualityBuffer* buffer, uint flags)
    {
        DeleteBuffer((void**)buffer, flags);
    }

    internal static unsafe void DeleteFileTimeBuffer(std.FileTimeVector* buffer, uint flags)
    {
        DeleteBuffer((void**)buffer, flags);
    }

    internal static unsafe T* NewBuffer<T>() where T : unmanaged
    {
        // The struct is zeroed, so its array pointer starts null and the first Reserve allocates
        // rather than reallocates.
        T* buffer = (T*)Marshal.AllocHGlobal(sizeof(T));
        *buffer = default(T);
        return buffer;
    }

    /// <summary>
    /// The read buffer's first count entries, each a text buffer of length characters, allocated
    /// on first use.
    /// </summary>
    internal static unsafe char** ReserveTexts(std.NativeReadBuffer* buffer, uint count, int length)
    {
        // Slots are pointer-sized. Slots that Reserve newly zeroed are null, while slots kept from
        // an earlier call still hold their text buffers.
        void** values = (void**)Reserve((void**)&buffer->Items, &buffer->Count, &buffer->Capacity, count, sizeof(void*));
        for (int i = 0; i < count; i++)
        {
            // Only empty slots get a new buffer of length * 2 bytes, two per UTF-16 character, so
            // length 10 asks for 20 bytes. Existing buffers are reused as they stand.
            if (values[i] == null)
                values[i] = AllocateBuffer((uint)length * 2);
        }
        return (char**)values;
    }

    /// <summary>
    /// Hands on the lParam of each message waiting for the task; false when the task is lost.
    /// </summary>
    internal static unsafe bool ReadMessages(int task, System.Action<uint> take)
    {
        // Messages are fetched in blocks of up to 64 into one array, which is pinned so native
        // code can fill it.
        CUniMessage[] messages = new CUniMessage[64];
        int count;
        fixed (CUniMessage* m = messages)
        {
            // Reading continues while blocks keep arriving. A zero result ends the loop with true,
            // and a negative result ends it with false.
            while ((count = UNGetMessageBlock(m, messages.Length, task)) > 0)
            {
                for (int i = 0; i < count; i++)
                    take(messages[i].lParam);
            }
        }
        return count == 0;
    }
    #endregion

    #region Security
    /// <summary>
    /// SuppressUnmanagedCodeSecurity skips the runtime's unmanaged-code permission stack walk on
    /// each call to these imports.
    /// </summary>
    [DllImport("StudioToolkit.dll", EntryPoint = "SELogon")]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int SELogon(void* p0, char* p1, char* p2, void** p3);

    [DllImport("StudioToolkit.dll", EntryPoint = "SECheckSecurityLevel")]
    [SuppressUnmanagedCodeSecurity]
    public static extern int SECheckSecurityLevel(ushort p0, int p1);

    [DllImport("StudioToolkit.dll", EntryPoint = "SELogoff")]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void SELogoff(void* p0);
    #endregion

    #region STL helpers (32-bit layouts; only the std code calls them)
    /// <summary>
    /// These wrappers pick the matching overload by passing default tag structs, which carry no
    /// data and only steer overload resolution.
    /// </summary>
    internal static unsafe void DestroyUInt16Range(ushort* first, ushort* last, std.UInt16Allocator* allocator)
    {
        DestroyUInt16Range(first, last, allocator, default(std._Scalar_ptr_iterator_tag));
    }

    internal static unsafe void DestroyFileTimeRange(_FILETIME* first, _FILETIME* last, std.FileTimeAllocator* allocator)
    {
        DestroyFileTimeRange(first, last, allocator, default(std._Nonscalar_ptr_iterator_tag));
    }

    internal static unsafe void FillUInt16Count(ushort* first, uint count, ushort* value, std.UInt16Allocator* allocator)
    {
        FillUInt16Count(first, count, value, allocator, default(std._Scalar_ptr_iterator_tag), default(std._Range_checked_iterator_tag));
    }

    internal static unsafe ushort* UninitializedCopyUInt16(ushort* first, ushort* last, ushort* destination, std.UInt16Allocator* allocator)
    {
        return CopyUInt16Scalar(first, last, destination, default(std.random_access_iterator_tag), default(std._Scalar_ptr_iterator_tag), default(std._Range_checked_iterator_tag));
    }

    internal static unsafe ushort* UninitializedMoveUInt16(ushort* first, ushort* last, ushort* destination, std.UInt16Allocator* allocator)
    {
        return MoveUInt16Scalar(first, last, destination, allocator, default(std._Scalar_ptr_iterator_tag), default(std._Range_checked_iterator_tag));
    }

    internal static unsafe void FillUInt16Range(ushort* first, uint count, ushort* value)
    {
        FillUInt16Range(first, count, value, default(std._Range_checked_iterator_tag));
    }

    /// <summary>
    /// Two bytes per ushort element, so a count of 5 requests 10 bytes.
    /// </summary>
    internal static unsafe ushort* AllocateUInt16Block(uint count, void* hint)
    {
        return (ushort*)@new(count * 2u);
    }

    internal static unsafe _FILETIME* AllocateFileTimeBlock(uint count, void* hint)
    {
        // Eight bytes per _FILETIME, its two 32-bit halves, so a count of 3 requests 24 bytes.
        return (_FILETIME*)@new(count * 8u);
    }

    internal static unsafe void FillFileTimeCount(_FILETIME* first, uint count, _FILETIME* value, std.FileTimeAllocator* allocator)
    {
        for (; count > 0u; --count)
            *first++ = *value;
    }

    internal static unsafe _FILETIME* UninitializedCopyFileTimes(_FILETIME* first, _FILETIME* last, _FILETIME* destination, std.FileTimeAllocator* allocator)
    {
        while (first != last)
            *destination++ = *first++;
        return destination;
    }

    /// <summary>
    /// _FILETIME is plain data, so a move is the same element-by-element copy as
    /// UninitializedCopyFileTimes.
    /// </summary>
    internal static unsafe _FILETIME* UninitializedMoveFileTimes(_FILETIME* first, _FILETIME* last, _FILETIME* destination, std.FileTimeAllocator* allocator)
    {
        return UninitializedCopyFileTimes(first, last, destination, allocator);
    }

    internal static unsafe void ConstructFileTime(_FILETIME* pointer, _FILETIME* value)
    {
        // A null destination is skipped, so no value is written.
        if (pointer != null)
            *pointer = *value;
    }

    /// <summary>
    /// Iterator bases keep their owning container in the 4-byte slot at +0.
    /// </summary>
    internal static unsafe void ClearIteratorOwner(std._Iterator_base_aux* iterator)
    {
        *(int*)iterator = 0;
    }

    /// <summary>
    /// The owner pointer is stored as a 4-byte int to match the 32-bit layout the other owner
    /// helpers read back.
    /// </summary>
    internal static unsafe void SetIteratorOwner(std._Iterator_base_aux* iterator, std._Container_base_aux* owner)
    {
        *(int*)iterator = (int)owner;
    }

    internal static unsafe std._Container_base_aux* GetIteratorOwner(std._Iterator_base_aux* iterator)
    {
        return (std._Container_base_aux*)(*(int*)iterator);
    }

    internal static unsafe bool IteratorOwnersEqual(std._Iterator_base_aux* iterator, std._Iterator_base_aux* other)
    {
        // Two iterators compare equal here only when their stored owner slots hold the same value.
        return *(int*)iterator == *(int*)other;
    }

    internal static unsafe bool HasIteratorOwner(std._Iterator_base_aux* iterator)
    {
        return *(int*)iterator != 0;
    }

    internal static unsafe void AssignStdValue(std.StdAssignable* target, std.StdAssignable* source)
    {
    }

    /// <summary>
    /// CMyBuffer appends: the length at +8 grows by the bytes written at the data pointer (+16),
    /// after ReserveBuffer makes room.
    /// </summary>
    internal static unsafe CMyBuffer* AppendBytes(CMyBuffer* buffer, void* value, uint count)
    {
        // Offsets +8, +12 and +16 hold the length, the capacity and the data pointer. Data is only
        // written when the new total fits the capacity or ReserveBuffer reports success.
        uint length = (uint)(*(int*)((byte*)buffer + 8));
        // For example, length 10, capacity 12 and count 4 gives 14, which exceeds 12, so
        // ReserveBuffer is asked for 14. On success the bytes land at data + 10 and the length
        // becomes 14; on failure the buffer is left unchanged.
        if (length + count <= (uint)(*(int*)((byte*)buffer + 12)) || ReserveBuffer(buffer, length + count) != 0)
        {
            Module1.memmove((void*)(*(int*)((byte*)buffer + 16) + (int)length), value, count);
            *(int*)((byte*)buffer + 8) = (int)(length + count);
        }
        // The buffer is returned so writes can be chained.
        return buffer;
    }

    internal static unsafe CMyBuffer* WriteToBuffer(CMyBuffer* buffer, int value)
    {
        // The overloads that take a value copy the address of their own parameter, while the
        // pointer overloads copy from the caller's memory.
        return AppendBytes(buffer, &value, 4u);
    }

    internal static unsafe CMyBuffer* WriteToBuffer(CMyBuffer* buffer, int* value)
    {
        return AppendBytes(buffer, value, 4u);
    }

    internal static unsafe CMyBuffer* WriteToBuffer(CMyBuffer* buffer, ushort value)
    {
        return AppendBytes(buffer, &value, 2u);
    }

    internal static unsafe CMyBuffer* WriteToBuffer(CMyBuffer* buffer, byte value)
    {
        return AppendBytes(buffer, &value, 1u);
    }

    internal static unsafe CMyBuffer* WriteToBuffer(CMyBuffer* buffer, ushort* value)
    {
        return AppendBytes(buffer, value, 2u);
    }

    internal static unsafe CMyBuffer* WriteToBuffer(CMyBuffer* buffer, byte* value)
    {
        return AppendBytes(buffer, value, 1u);
    }

    internal static unsafe void WriteToBuffer(CMyBuffer* buffer, BufferValue* value)
    {
        // Copies 4 + length * 2 bytes starting at the value itself, so a length of 3 appends 10
        // bytes.
        AppendBytes(buffer, value, 4u + value->length * 2u);
    }
    #endregion
}
