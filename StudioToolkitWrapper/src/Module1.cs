/*
 * Declares, in one partial class, the static native state and the unmanaged entry points that the
 * rest of the class calls: C runtime helpers from msvcrt, C++ library members from msvcp90, Win32
 * and OLE Automation calls from kernel32 and oleaut32, and the alarm, variable, message, script
 * and trend functions exported by the toolkit DLL. Every member is a field or an extern binding,
 * so nothing here runs on its own; a DllImport binding is resolved when first called, so a missing
 * DLL or export surfaces as DllNotFoundException or EntryPointNotFoundException at that call
 * rather than at load. Native memory handed back through pointers must return to the allocator
 * that produced it, which is why malloc, free, GlobalAlloc, GlobalFree and StudioMemFree all
 * appear here. Each DllImport sets SetLastError, so Marshal.GetLastWin32Error read right after a
 * call reflects that call.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using static CrtImplementationDetails.Progress;
using std;

internal partial class Module1
{
    /// <summary>
    /// FixedAddressValueType makes the runtime keep this static at one address for its whole
    /// lifetime, so native code may hold a pointer to it across garbage collections; the same
    /// attribute on every field below serves that purpose.
    /// </summary>
    [FixedAddressValueType]
    internal static int ThreadSlot;

    /// <summary>
    /// One of four fields of the State type from CrtImplementationDetails.Progress; each sits at a
    /// fixed address, so a pointer taken to it stays valid for as long as the field exists.
    /// </summary>
    [FixedAddressValueType]
    internal static State ProgressStateA;

    /// <summary>
    /// A plain bool; across the native boundary its marshaled size depends on the call, so pass its
    /// address only to code that expects a one-byte value.
    /// </summary>
    [FixedAddressValueType]
    internal static bool IsReporting;

    [FixedAddressValueType]
    internal static State ProgressStateB;

    /// <summary>
    /// A pinned int, which makes it a valid target for the InterlockedIncrement and
    /// InterlockedDecrement bindings below, since those need an address that cannot move.
    /// </summary>
    [FixedAddressValueType]
    internal static int ReportCount;

    [FixedAddressValueType]
    internal static State ProgressStateC;

    [FixedAddressValueType]
    internal static State ProgressStateD;

    /// <summary>
    /// Unsigned, so in C#'s default unchecked context decrementing it from zero wraps to
    /// 4,294,967,295 instead of going negative.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;

    /// <summary>
    /// Points to a run of parameterless unmanaged function pointers; indexing it steps by pointer
    /// size, 4 bytes on x86 and 8 on x64, and calling an entry runs native code with no arguments
    /// or result.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// Has the same type as the field above; when both point into one run, end minus begin counts
    /// entries, not bytes, so two pointers 32 bytes apart on x64 give 4.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Untyped native pointer; it must be cast before it is dereferenced, and the garbage collector
    /// does not track whatever it addresses.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static void* StatePointer;

    /// <summary>
    /// A pinned int like ReportCount, so its address can also be passed to native code or to the
    /// interlocked bindings.
    /// </summary>
    [FixedAddressValueType]
    internal static int ReportIndex;

    /// <summary>
    /// Carries no DllImport, unlike most bindings below, so it is bound only through the Unmanaged
    /// flag; its void* result is untyped and must be cast before use.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* _getFiberPtrId();

    /// <summary>
    /// Reports the runtime error identified by p0 and ends the process, so code after a call to it
    /// is never reached.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "_amsg_exit", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _amsg_exit(int p0);

    /// <summary>
    /// Sets the stack buffer-overrun check cookie; it has to run before any checked native frame
    /// saves the cookie, otherwise that frame compares against a changed value when it returns.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void __security_init_cookie();

    /// <summary>
    /// p0 is in milliseconds: 1000 pauses the calling thread for one second, 0 only gives up the
    /// rest of the time slice, and uint.MaxValue waits forever.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "Sleep", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint p0);

    /// <summary>
    /// No CharSet is given, so the string argument is marshaled as ANSI; the same holds for
    /// LogMessage below.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "LogError", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void LogError(string p0, Exception p1);

    [DllImport("msvcrt", EntryPoint = "LogMessage", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void LogMessage(string p0);

    [DllImport("msvcrt", EntryPoint = "FlushLog", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void FlushLog();

    [DllImport("msvcrt", EntryPoint = "ChainException", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ChainException(Exception p0, Exception p1);

    /// <summary>
    /// The delegate is marshaled as a native function pointer that stays callable only while the
    /// managed delegate is alive, so the caller must keep a reference to it for as long as native
    /// code may invoke it.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "RegisterHandler", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void RegisterHandler(EventHandler p0);

    /// <summary>
    /// Runs the C runtime's registered exit handlers and flushes its streams, then returns to the
    /// caller without ending the process.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "_cexit", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _cexit();

    /// <summary>
    /// Invokes the current C++ terminate handler, which by default aborts the process, so control
    /// does not come back.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "terminate", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void terminate();

    /// <summary>
    /// Encodes a pointer with a per-process secret; only _decode_pointer turns the result back, so
    /// _decode_pointer(_encode_pointer(p)) gives p, and an encoded value means nothing in any other
    /// process.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "_encode_pointer", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* _encode_pointer(void* p0);

    [DllImport("msvcrt", EntryPoint = "_decode_pointer", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* _decode_pointer(void* p0);

    /// <summary>
    /// Returns what _encode_pointer(null) would give, so a stored encoded pointer is tested against
    /// this value, not against null.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "_encoded_null", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* _encoded_null();

    /// <summary>
    /// ThisCall passes the first argument as the C++ object the member acts on, so p0 here, and the
    /// first pointer of every ThisCall binding below, must address a live native object of that
    /// type.
    /// </summary>
    [DllImport("msvcp90.dll", EntryPoint = "?_Decref@facet@locale@std@@QAEPAV123@XZ", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.locale.facet* CloneFacet(std.locale.facet* p0);

    [DllImport("msvcp90.dll", EntryPoint = "??4?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEAAV01@ABV01@@Z", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern basic_string* AssignString(basic_string* p0, basic_string* p1);

    [DllImport("msvcp90.dll", EntryPoint = "??1?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAE@XZ", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void ResetString(basic_string* p0);

    /// <summary>
    /// Returns narrow characters, so Marshal.PtrToStringAnsi turns them into a managed string; copy
    /// them before the native string object passed in is changed or released.
    /// </summary>
    [DllImport("msvcp90.dll", EntryPoint = "?c_str@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QBEPBDXZ", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* GetStringData(basic_string* p0);

    /// <summary>
    /// The @ prefix lets the C# keyword new serve as a method name; it is bound to malloc, as are
    /// AllocateBuffer and malloc below, so memory comes back uninitialized, null signals failure,
    /// and the uint size caps one request at 4,294,967,295 bytes.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "malloc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* @new(uint p0);

    /// <summary>
    /// Bound to free, like ReleaseBuffer and free below, so memory from any of the three malloc
    /// bindings may be released through any of these three; free ignores null, but releasing one
    /// block twice is undefined.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void delete(void* p0);

    [DllImport("msvcrt", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void ReleaseBuffer(void* p0);

    [DllImport("msvcrt", EntryPoint = "SetLogLevel", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void SetLogLevel(int p0);

    [DllImport("msvcrt", EntryPoint = "SetVerbosity", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void SetVerbosity(int p0);

    [DllImport("msvcrt", EntryPoint = "??4exception@std@@QAEAAV01@ABV01@@Z", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern exception* AssignException(exception* p0, exception* p1);

    [DllImport("msvcrt", EntryPoint = "??1exception@std@@UAE@XZ", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DestroyException(exception* p0);

    /// <summary>
    /// Ends the process at once; managed finally blocks and finalizers do not run.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "abort", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void abort();

    [DllImport("msvcrt", EntryPoint = "__FrameUnwindFilter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [DllImport("msvcp90.dll", EntryPoint = "??4_Iterator_base@std@@QAEAAU01@ABU01@@Z", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern _Iterator_base* AssignIterator(_Iterator_base* p0, _Iterator_base* p1);

    /// <summary>
    /// The message comes back as narrow characters owned by the exception object, so copy it before
    /// that object is released.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "?what@exception@std@@UBEPBDXZ", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* ExceptionMessage(exception* p0);

    /// <summary>
    /// A FILETIME is a 64-bit count of 100-nanosecond intervals split into two 32-bit halves;
    /// ((long)high &lt;&lt; 32) | low gives the value DateTime.FromFileTimeUtc expects, and
    /// 10,000,000 units is one second.
    /// </summary>
    [DllImport("StudioToolkit.dll", EntryPoint = "ALGetEventTimeFromItem", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern _FILETIME* ALGetEventTimeFromItem(CAlarmItem* p0, int* p1);

    /// <summary>
    /// C# char* is UTF-16, so pass a string through fixed, which yields a null-terminated pointer;
    /// the same kind of name pointer is the first argument of ALWatcherDequeueAlarm and
    /// ALWatcherUnregister.
    /// </summary>
    [DllImport("StudioToolkit.dll", EntryPoint = "ALWatcherRegister", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int ALWatcherRegister(char* p0, uint p1, uint p2);

    /// <summary>
    /// The returned pointer has the CAlarmItem* type that ALGetEventTimeFromItem takes as its first
    /// argument.
    /// </summary>
    [DllImport("StudioToolkit.dll", EntryPoint = "ALGetAlarmItem", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern CAlarmItem* ALGetAlarmItem(int p0);

    [DllImport("StudioToolkit.dll", EntryPoint = "ALGetListAlarmSize", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int ALGetListAlarmSize();

    [DllImport("StudioToolkit.dll", EntryPoint = "ALWatcherDequeueAlarm", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int ALWatcherDequeueAlarm(char* p0, CAlarmItem* p1);

    [DllImport("StudioToolkit.dll", EntryPoint = "ALWatcherUnregister", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int ALWatcherUnregister(char* p0);

    /// <summary>
    /// Copies p2 bytes and the regions must not overlap; memmove handles overlap, and since a char
    /// is two bytes, copying 10 characters needs p2 = 20.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* memcpy(void* p0, void* p1, uint p2);

    /// <summary>
    /// Atomically subtracts one and returns the new value, so a counter at 1 returns 0; the target
    /// must not move and must be 4-byte aligned, which the pinned int fields above satisfy.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "InterlockedDecrement", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int InterlockedDecrement(int* p0);

    /// <summary>
    /// Atomically adds one and returns the new value; at int.MaxValue the result wraps to
    /// int.MinValue.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "InterlockedIncrement", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int InterlockedIncrement(int* p0);

    /// <summary>
    /// Copies p1 into p0 and returns an HRESULT, 0 on success and negative on failure; the
    /// destination's previous contents are cleared first, so p0 must hold an initialized VARIANT,
    /// not garbage.
    /// </summary>
    [DllImport("oleaut32.dll", EntryPoint = "VariantCopy", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

    /// <summary>
    /// Allocates a BSTR holding p1 bytes copied from p0 plus a terminator; release it with
    /// SysFreeString, never through the malloc and free bindings here.
    /// </summary>
    [DllImport("oleaut32.dll", EntryPoint = "SysAllocStringByteLen", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern char* SysAllocStringByteLen(sbyte* p0, uint p1);

    /// <summary>
    /// Returns the byte length without the terminator, so a BSTR made from 5 bytes through the call
    /// above gives 5, and a null BSTR gives 0.
    /// </summary>
    [DllImport("oleaut32.dll", EntryPoint = "SysStringByteLen", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint SysStringByteLen(char* p0);

    /// <summary>
    /// After this call the section must not be entered again, and it must not be owned by any
    /// thread when called.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "DeleteCriticalSection", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// p1 is the destination capacity and p3 the byte count; it returns 0 on success and nonzero
    /// when p3 exceeds p1 or a pointer is null.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "memcpy_s", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int memcpy_s(void* p0, uint p1, void* p2, uint p3);

    [DllImport("StudioToolkit.dll", EntryPoint = "DBGetVarName", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int DBGetVarName(CVar* p0, char* p1, int p2);

    /// <summary>
    /// Uses StdCall where the other msvcrt bindings use Cdecl; it raises a native C++ exception and
    /// does not return normally.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "_CxxThrowException", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    /// <summary>
    /// p1 is converted to an unsigned char, so 0x1FF fills each of p2 bytes with 0xFF; the return
    /// value is p0.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "memset", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* memset(void* p0, int p1, uint p2);

    /// <summary>
    /// p1 is the destination size in characters including the terminator, so copying "abc" needs at
    /// least 4; it returns 0 on success.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "wcscpy_s", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int wcscpy_s(char* p0, uint p1, char* p2);

    /// <summary>
    /// p1 is a byte count; with flags 0 the result is a directly usable pointer, and null means
    /// failure, with the reason available through Marshal.GetLastWin32Error.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "GlobalAlloc", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* GlobalAlloc(uint p0, uint p1);

    /// <summary>
    /// Returns null on success and the handle passed in on failure, the reverse of most allocation
    /// calls.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "GlobalFree", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* GlobalFree(void* p0);

    /// <summary>
    /// Counts characters before the terminator, so "abc" gives 3, and its buffer needs (3 + 1) * 2
    /// = 8 bytes.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "wcslen", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint wcslen(char* p0);

    [DllImport("StudioToolkit.dll", EntryPoint = "StudioMemFree", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void StudioMemFree(void* p0);

    /// <summary>
    /// p1 must be a null-terminated narrow string; p0 is the target object under ThisCall.
    /// </summary>
    [DllImport("msvcp90.dll", EntryPoint = "??4?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEAAV01@PBD@Z", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern basic_string* AssignStringFromBytes(basic_string* p0, sbyte* p1);

    /// <summary>
    /// Takes an int, the same type UNTaskInit returns.
    /// </summary>
    [DllImport("StudioToolkit.dll", EntryPoint = "UNTaskEnd", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void UNTaskEnd(int p0);

    [DllImport("StudioToolkit.dll", EntryPoint = "UNTaskInit", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int UNTaskInit(char* p0, HWND__* p1, uint p2);

    /// <summary>
    /// Each char** is an array of UTF-16 string pointers followed by its int count; the arrays and
    /// strings must stay pinned for the whole call.
    /// </summary>
    [DllImport("StudioToolkit.dll", EntryPoint = "UNExecuteStringBlock", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int UNExecuteStringBlock(char** p0, int p1, char** p2, int p3);

    [DllImport("StudioToolkit.dll", EntryPoint = "MTGetString", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern char* MTGetString(char* p0, CMathValue* p1);

    /// <summary>
    /// Its sbyte** and int parameters have the same types that MTCompileBlock writes through its
    /// third and fourth parameters.
    /// </summary>
    [DllImport("StudioToolkit.dll", EntryPoint = "MTExecuteBlock2", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int MTExecuteBlock2(sbyte** p0, int p1, CMathValue* p2);

    [DllImport("StudioToolkit.dll", EntryPoint = "UNWriteStringAsUser", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void UNWriteStringAsUser(CVar* p0, char* p1, int p2, char* p3, char* p4);

    [DllImport("StudioToolkit.dll", EntryPoint = "UNGetMessageBlock", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int UNGetMessageBlock(CUniMessage* p0, int p1, int p2);

    /// <summary>
    /// Reads a string-pointer array and count, and writes through CVar** and int*, the same shape
    /// as MTCompileBlock's last two parameters.
    /// </summary>
    [DllImport("StudioToolkit.dll", EntryPoint = "UNGetVarsInStringBlock", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int UNGetVarsInStringBlock(char** p0, int p1, CVar** p2, int* p3);

    [DllImport("StudioToolkit.dll", EntryPoint = "UNPrepareEventBlock", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int UNPrepareEventBlock(int p0, CVar* p1, CUniMessage* p2, int p3, int p4);

    [DllImport("StudioToolkit.dll", EntryPoint = "UNMakeMessage", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void UNMakeMessage(CUniMessage* p0, int p1, uint p2, ushort p3, uint p4, int p5, HWND__* p6);

    /// <summary>
    /// The first two parameters are an input array of UTF-16 string pointers and its count; the
    /// pointer-to-pointer and int* pairs after them let native code return buffers and their
    /// counts.
    /// </summary>
    [DllImport("StudioToolkit.dll", EntryPoint = "MTCompileBlock", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int MTCompileBlock(char** p0, int p1, sbyte** p2, int* p3, CVar** p4, int* p5);

    /// <summary>
    /// Invokes the C runtime's invalid-parameter handler, which by default ends the process.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "_invalid_parameter_noinfo", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _invalid_parameter_noinfo();

    [DllImport("msvcrt", EntryPoint = "??0exception@std@@QAE@ABV01@@Z", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern exception* CopyException(exception* p0);

    /// <summary>
    /// p1 is the address of a narrow string pointer, an sbyte**, not the characters themselves.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "??0exception@std@@QAE@ABQBD@Z", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern exception* ConstructException(exception* p0, sbyte** p1);

    [DllImport("msvcrt", EntryPoint = "malloc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* AllocateBuffer(uint p0);

    [DllImport("msvcrt", EntryPoint = "__CxxUnregisterExceptionObject", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("msvcrt", EntryPoint = "__CxxQueryExceptionSize", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();

    [DllImport("msvcrt", EntryPoint = "__CxxDetectRethrow", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int __CxxDetectRethrow(void* p0);

    [DllImport("msvcrt", EntryPoint = "__CxxRegisterExceptionObject", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("msvcrt", EntryPoint = "__CxxExceptionFilter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    /// <summary>
    /// Like memcpy_s, with p1 as destination capacity and p3 as byte count, but the source and
    /// destination may overlap.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "memmove_s", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int memmove_s(void* p0, uint p1, void* p2, uint p3);

    [DllImport("StudioToolkit.dll", EntryPoint = "DBGetVar", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int DBGetVar(CVar* p0, char* p1);

    /// <summary>
    /// Uses Cdecl while every other toolkit binding uses StdCall; on x86 a mismatched convention
    /// unbalances the stack.
    /// </summary>
    [DllImport("StudioToolkit.dll", EntryPoint = "APReadWebFile", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int APReadWebFile(char* p0, byte** p1);

    /// <summary>
    /// Called when a pure virtual function is invoked; by default it ends the process.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "_purecall", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int _purecall();

    /// <summary>
    /// p1 is the whole destination capacity in characters, existing text and terminator included,
    /// so appending "cd" to "ab" needs at least 5.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "wcscat_s", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int wcscat_s(char* p0, uint p1, char* p2);

    /// <summary>
    /// Parsing stops at the first non-digit, so "42x" gives 42, while text with no leading digits
    /// gives 0, which cannot be told apart from "0".
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "_wtoi", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int _wtoi(char* p0);

    /// <summary>
    /// Returns null on failure, with the error read through Marshal.GetLastWin32Error; loading an
    /// already loaded library returns the same handle and raises its reference count.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "LoadLibraryW", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern HINSTANCE__* LoadLibraryW(char* p0);

    /// <summary>
    /// Ends with ushort* and _FILETIME* parameters; the time uses the same 100-nanosecond layout as
    /// ALGetEventTimeFromItem.
    /// </summary>
    [DllImport("StudioToolkit.dll", EntryPoint = "UNReadStringBlock", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void UNReadStringBlock(CVar* p0, int p1, char** p2, int p3, ushort* p4, _FILETIME* p5);

    [DllImport("StudioToolkit.dll", EntryPoint = "DBGetVarBlock", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DBGetVarBlock(CVar* p0, int p1, char** p2);

    [DllImport("msvcp90.dll", EntryPoint = "?getloc@ios_base@std@@QBE?AVlocale@2@XZ", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern ios_base* GetStreamLocale(ios_base* p0);

    [DllImport("msvcp90.dll", EntryPoint = "??1ios_base@std@@UAE@XZ", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void ReleaseStream(ios_base* p0);

    [DllImport("msvcp90.dll", EntryPoint = "??4ios_base@std@@QAEAAV01@ABV01@@Z", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern ios_base* AssignStream(ios_base* p0, ios_base* p1);

    [DllImport("msvcp90.dll", EntryPoint = "?seekp@?$basic_ostream@_WU?$char_traits@_W@std@@@std@@QAEAAV12@JH@Z", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern ios_base* SeekStream(ios_base* p0, uint p1, uint p2);

    [DllImport("msvcp90.dll", EntryPoint = "?rdbuf@ios_base@std@@QBEPAVstreambuf@2@XZ", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern char* StreamBuffer(ios_base* p0);

    [DllImport("msvcp90.dll", EntryPoint = "?tellp@?$basic_ostream@_WU?$char_traits@_W@std@@@std@@QAE?AV?$fpos@H@2@XZ", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint StreamPosition(ios_base* p0);

    [DllImport("msvcp90.dll", EntryPoint = "?width@ios_base@std@@QAEHH@Z", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void SetStreamPosition(ios_base* p0, uint p1);

    /// <summary>
    /// The two _FILETIME pointers use the 100-nanosecond layout described above, and the trailing
    /// int* and byte** let native code return a count and a buffer.
    /// </summary>
    [DllImport("StudioToolkit.dll", EntryPoint = "TRGetSamplesBuffer", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int TRGetSamplesBuffer(char* p0, _FILETIME* p1, _FILETIME* p2, int p3, int p4, int p5, int* p6, byte** p7);

    /// <summary>
    /// Uses Cdecl where the other msvcp90 bindings use ThisCall.
    /// </summary>
    [DllImport("msvcp90.dll", EntryPoint = "??6std@@YAAAV?$basic_ostream@_WU?$char_traits@_W@std@@@std@@AAV10@PB_W@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern ios_base* OpenStream(ios_base* p0, ios_base* p1, char* p2);

    /// <summary>
    /// A third binding to free, interchangeable with delete and ReleaseBuffer.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void free(void* p0);

    /// <summary>
    /// A third binding to malloc; the same uninitialized and null-on-failure rules apply.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "malloc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* malloc(uint p0);

    /// <summary>
    /// p2 is the destination size in bytes; it returns the bytes written without a terminator, no
    /// terminator is written when p2 is reached, a character that cannot be converted yields
    /// uint.MaxValue, and a null p0 returns the size needed.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "wcstombs", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint wcstombs(sbyte* p0, char* p1, uint p2);

    /// <summary>
    /// The reverse of wcstombs: p2 and the result count wide characters, and a null p0 returns the
    /// count needed.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "mbstowcs", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint mbstowcs(char* p0, sbyte* p1, uint p2);

    /// <summary>
    /// Copies p2 bytes correctly even when the regions overlap, which memcpy does not.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "memmove", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* memmove(void* p0, void* p1, uint p2);
}
