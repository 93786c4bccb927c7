using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// The Module1 members that the decompiled files call and that were not among them: the buffers
/// of the tag and expression wrappers (pointer-sized, over malloc), the security imports, and the
/// 32-bit STL and buffer helpers that only the decompiled std code calls.
/// </summary>
internal partial class Module1
{
    #region Wrapper buffers
    internal static unsafe uint aus(BufferValue* value)
    {
        return value->length;
    }

    internal static unsafe uint awr(std.NativeReadBuffer* buffer)
    {
        return buffer == null ? 0u : buffer->Count;
    }

    internal static unsafe void** aws(std.NativeReadBuffer* buffer, uint index)
    {
        return buffer->Items + index;
    }

    internal static unsafe void awt(std.NativeReadBuffer* buffer)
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
        if (needed > *capacity)
        {
            *items = *items == null
                ? (void*)Marshal.AllocHGlobal((int)needed * size)
                : (void*)Marshal.ReAllocHGlobal((System.IntPtr)(*items), (System.IntPtr)((int)needed * size));
            for (long i = *capacity * (long)size; i < needed * (long)size; ++i)
                ((byte*)*items)[i] = 0;
            *capacity = needed;
        }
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
        if (buffer != null && (flags & 1u) != 0)
        {
            Marshal.FreeHGlobal((System.IntPtr)(*buffer));
            Marshal.FreeHGlobal((System.IntPtr)buffer);
        }
    }

    internal static unsafe void awn(std.NativeReadBuffer* buffer, uint flags)
    {
        DeleteBuffer((void**)buffer, flags);
    }

    internal static unsafe void brc(std.NativeQualityBuffer* buffer, uint flags)
    {
        DeleteBuffer((void**)buffer, flags);
    }

    internal static unsafe void brd(std.FileTimeVector* buffer, uint flags)
    {
        DeleteBuffer((void**)buffer, flags);
    }

    internal static unsafe T* NewBuffer<T>() where T : unmanaged
    {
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
        void** values = (void**)Reserve((void**)&buffer->Items, &buffer->Count, &buffer->Capacity, count, sizeof(void*));
        for (int i = 0; i < count; i++)
        {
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
        CUniMessage[] messages = new CUniMessage[64];
        int count;
        fixed (CUniMessage* m = messages)
        {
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
    [DllImport("StudioToolkit.dll", EntryPoint = "SELogon")]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int SELogon(void* p0, char* p1, char* p2, void** p3);

    [DllImport("StudioToolkit.dll", EntryPoint = "SECheckSecurityLevel")]
    [SuppressUnmanagedCodeSecurity]
    public static extern int bpi(ushort p0, int p1);

    [DllImport("StudioToolkit.dll", EntryPoint = "SELogoff")]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void bpo(void* p0);
    #endregion

    #region Decompiled STL helpers (32-bit layouts; only the std code calls them)
    internal static unsafe void bub(ushort* first, ushort* last, std.NativeStructSl* allocator)
    {
        DestroyUInt16Range(first, last, allocator, default(std._Scalar_ptr_iterator_tag));
    }

    internal static unsafe void bui(_FILETIME* first, _FILETIME* last, std.NativeStructSp* allocator)
    {
        DestroyFileTimeRange(first, last, allocator, default(std._Nonscalar_ptr_iterator_tag));
    }

    internal static unsafe void buo(ushort* first, uint count, ushort* value, std.NativeStructSl* allocator)
    {
        FillUInt16Count(first, count, value, allocator, default(std._Scalar_ptr_iterator_tag), default(std._Range_checked_iterator_tag));
    }

    internal static unsafe ushort* buu(ushort* first, ushort* last, ushort* destination, std.NativeStructSl* allocator)
    {
        return CopyUInt16Scalar(first, last, destination, default(std.random_access_iterator_tag), default(std._Scalar_ptr_iterator_tag), default(std._Range_checked_iterator_tag));
    }

    internal static unsafe ushort* bvs(ushort* first, ushort* last, ushort* destination, std.NativeStructSl* allocator)
    {
        return MoveUInt16Scalar(first, last, destination, allocator, default(std._Scalar_ptr_iterator_tag), default(std._Range_checked_iterator_tag));
    }

    internal static unsafe void bvp(ushort* first, uint count, ushort* value)
    {
        FillUInt16Range(first, count, value, default(std._Range_checked_iterator_tag));
    }

    internal static unsafe ushort* bug(uint count, void* hint)
    {
        return (ushort*)@new(count * 2u);
    }

    internal static unsafe _FILETIME* bun(uint count, void* hint)
    {
        return (_FILETIME*)@new(count * 8u);
    }

    internal static unsafe void bup(_FILETIME* first, uint count, _FILETIME* value, std.NativeStructSp* allocator)
    {
        for (; count > 0u; --count)
            *first++ = *value;
    }

    internal static unsafe _FILETIME* bvc(_FILETIME* first, _FILETIME* last, _FILETIME* destination, std.NativeStructSp* allocator)
    {
        while (first != last)
            *destination++ = *first++;
        return destination;
    }

    internal static unsafe _FILETIME* bvt(_FILETIME* first, _FILETIME* last, _FILETIME* destination, std.NativeStructSp* allocator)
    {
        return bvc(first, last, destination, allocator);
    }

    internal static unsafe void bvq(_FILETIME* pointer, _FILETIME* value)
    {
        if (pointer != null)
            *pointer = *value;
    }

    /// <summary>
    /// Iterator bases keep their owning container in the 4-byte slot at +0.
    /// </summary>
    internal static unsafe void awd(std._Iterator_base_aux* iterator)
    {
        *(int*)iterator = 0;
    }

    internal static unsafe void awe(std._Iterator_base_aux* iterator, std._Container_base_aux* owner)
    {
        *(int*)iterator = (int)owner;
    }

    internal static unsafe std._Container_base_aux* awf(std._Iterator_base_aux* iterator)
    {
        return (std._Container_base_aux*)(*(int*)iterator);
    }

    internal static unsafe bool awg(std._Iterator_base_aux* iterator, std._Iterator_base_aux* other)
    {
        return *(int*)iterator == *(int*)other;
    }

    internal static unsafe bool awh(std._Iterator_base_aux* iterator)
    {
        return *(int*)iterator != 0;
    }

    internal static unsafe void aro(std.StdAssignable* target, std.StdAssignable* source)
    {
    }

    /// <summary>
    /// CMyBuffer appends: the length at +8 grows by the bytes written at the data pointer (+16),
    /// after ReserveBuffer makes room.
    /// </summary>
    internal static unsafe CMyBuffer* AppendBytes(CMyBuffer* buffer, void* value, uint count)
    {
        uint length = (uint)(*(int*)((byte*)buffer + 8));
        if (length + count <= (uint)(*(int*)((byte*)buffer + 12)) || ReserveBuffer(buffer, length + count) != 0)
        {
            Module1.memmove((void*)(*(int*)((byte*)buffer + 16) + (int)length), value, count);
            *(int*)((byte*)buffer + 8) = (int)(length + count);
        }
        return buffer;
    }

    internal static unsafe CMyBuffer* can(CMyBuffer* buffer, int value)
    {
        return AppendBytes(buffer, &value, 4u);
    }

    internal static unsafe CMyBuffer* cap(CMyBuffer* buffer, int* value)
    {
        return AppendBytes(buffer, value, 4u);
    }

    internal static unsafe CMyBuffer* bwv(CMyBuffer* buffer, ushort value)
    {
        return AppendBytes(buffer, &value, 2u);
    }

    internal static unsafe CMyBuffer* bwv(CMyBuffer* buffer, byte value)
    {
        return AppendBytes(buffer, &value, 1u);
    }

    internal static unsafe CMyBuffer* bwx(CMyBuffer* buffer, ushort* value)
    {
        return AppendBytes(buffer, value, 2u);
    }

    internal static unsafe CMyBuffer* bwx(CMyBuffer* buffer, byte* value)
    {
        return AppendBytes(buffer, value, 1u);
    }

    internal static unsafe void bxb(CMyBuffer* buffer, BufferValue* value)
    {
        AppendBytes(buffer, value, 4u + value->length * 2u);
    }
    #endregion
}
