/*
 * Managed copies of the native structures that the wrapper methods hand to Module1's runtime calls
 * as raw pointers, plus empty types reached only through pointers. Because nothing is marshalled,
 * each explicit offset and size must match the native layout byte for byte; CAlarmItem feeds
 * AlarmWrapper.ConvertAlarmItem, and CVar, CUniMessage and CMathValue arrays feed the task
 * wrappers' block calls.
 */
using System.Runtime.InteropServices;

// Declarations of the native types this assembly uses. The layouts shared with the runtime's
// StudioToolkit.dll (CVar, CAlarmItem, BufferValue, CUniMessage, CMathValue) are those of
// stubs/StudioToolkit/StudioToolkit.h; the rest are opaque.

/// <summary>
/// A runtime tag: the same 8 bytes as StudioVariable.CVar in StudioToolkitNet.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct CVar
{
    /// <summary>
    /// Copied whole out of TagInfo.GetVar() into arrays for UNPrepareEventBlock and
    /// UNReadStringBlock, so the order and the 2+2+4 byte widths must stay.
    /// </summary>
    public short m_nVar;
    public short m_nIndex;
    public int m_nVal1;
}

internal struct _FILETIME
{
    public uint dwLowDateTime;
    public uint dwHighDateTime;
}

[StructLayout(LayoutKind.Explicit, Size = 516)]
internal unsafe struct BufferValue
{
    /// <summary>
    /// The 516 bytes are the 4-byte length plus 256 UTF-16 chars of 2 bytes each; ConvertAlarmItem
    /// takes the comment's length from GetBufferValueLength, not from a terminating NUL.
    /// </summary>
    [FieldOffset(0)] public uint length;
    [FieldOffset(4)] public fixed char text[256];
}

[StructLayout(LayoutKind.Explicit, Size = 1328)]
internal unsafe struct CAlarmItem
{
    [FieldOffset(0)] public ushort tagId;
    [FieldOffset(2)] public ushort type;
    [FieldOffset(4)] public int ackReq;
    [FieldOffset(8)] public int active;
    [FieldOffset(12)] public uint priority;
    [FieldOffset(16)] public uint group;
    [FieldOffset(20)] public int bias;
    [FieldOffset(24)] public uint colorBG;
    [FieldOffset(28)] public uint colorFG;
    [FieldOffset(32)] public double value;
    [FieldOffset(40)] public double previousValue;
    /// <summary>
    /// These are FILETIME counts, and ConvertAlarmItem turns 0 into DateTime.MinValue. No field
    /// covers bytes 72 to 87, which the explicit offsets and Size keep.
    /// </summary>
    [FieldOffset(48)] public long startTime;
    [FieldOffset(56)] public long ackTime;
    [FieldOffset(64)] public long stopTime;
    [FieldOffset(88)] public fixed char tagName[64];
    [FieldOffset(216)] public fixed char message[128];
    [FieldOffset(472)] public fixed char selection[32];
    [FieldOffset(536)] public fixed char userName[32];
    [FieldOffset(600)] public fixed char station[32];
    /// <summary>
    /// It holds only 10 chars, which ConvertAlarmItem reads with an explicit length and trimmed of
    /// trailing NULs, while the other text fields are read up to their first NUL.
    /// </summary>
    [FieldOffset(664)] public fixed char substate[10];
    [FieldOffset(684)] public BufferValue comment;
    [FieldOffset(1200)] public fixed char userFullName[64];
}

[StructLayout(LayoutKind.Sequential)]
internal struct CUniMessage
{
    public int task;
    public uint msg;
    public uint wParam;
    public uint lParam;
    public int extra;
    public int reserved;
}

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct CMathValue
{
    public int type;
    /// <summary>
    /// A nonzero status makes GetChangedExprs mark the expression bad; the whole struct goes to
    /// MTGetString for the expression's text Value.
    /// </summary>
    public int status;
    public double number;
    public fixed char text[256];
}

/// <summary>
/// These are empty in C# (1 byte), so they serve only as pointer targets and are never copied or
/// used to size native memory.
/// </summary>
internal struct CMyBuffer { }
internal struct CSecurityCallBack { }
internal struct CTagAccess { }
internal struct HWND__ { }
internal struct HINSTANCE__ { }
internal struct tagVARIANT { }
internal struct _RTL_CRITICAL_SECTION { }
internal struct _s__ThrowInfo { }
internal struct _EXCEPTION_POINTERS { }
internal struct exception { }

namespace CrtImplementationDetails
{
    internal class Progress { internal enum State { NotStarted, Started, Finished } }
}

namespace std
{
    /// <summary>
    /// The read buffers of the tag and expression wrappers: growable arrays with pointer-sized
    /// entries, managed by Module1.GetReadBufferCount, GetReadBufferItem, ClearReadBuffer and
    /// DeleteReadBuffer.
    /// </summary>
    internal unsafe struct NativeReadBuffer
    {
        public void** Items;
        public uint Count;
        public uint Capacity;
    }

    internal unsafe struct NativeQualityBuffer
    {
        /// <summary>
        /// GetChangedTags passes Items, Count and Capacity by address to Module1.Reserve with the
        /// element size, then indexes n entries through the returned pointer; FileTimeVector is
        /// used the same way.
        /// </summary>
        public ushort* Items;
        public uint Count;
        public uint Capacity;
    }

    internal unsafe struct FileTimeVector
    {
        public _FILETIME* Items;
        public uint Count;
        public uint Capacity;
    }

    internal struct locale
    {
        internal struct facet { }
    }

    internal struct basic_string { }
    internal struct ios_base { }
    internal struct _Iterator_base { }
    internal struct UInt16Allocator { }
    internal struct FileTimeAllocator { }
    internal struct _Container_base_aux { }
    internal struct _Iterator_base_aux { }
    internal struct UInt16Iterator { }
    internal struct UInt16IteratorBase { }
    internal struct UInt16IteratorCore { }
    internal struct UInt16IteratorWrapper { }
    internal struct FileTimeIterator { }
    internal struct FileTimeIteratorBase { }
    internal struct FileTimeIteratorCore { }
    internal struct FileTimeIteratorWrapper { }
    internal struct AllocatorHolder { }
    internal struct random_access_iterator_tag { }
    internal struct _Scalar_ptr_iterator_tag { }
    internal struct _Nonscalar_ptr_iterator_tag { }
    internal struct _Range_checked_iterator_tag { }
    internal struct _Undefined_move_tag { }
    internal struct _Unchanged_checked_iterator_base_type_tag { }
}
