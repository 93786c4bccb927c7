/*
 * Keeps the module's start-up flags and two exit lists, copies memory and wide strings with
 * CRT-style result codes, and binds MFC, kernel32, user32, oleaut32 and msvcrt entry points
 * through P/Invoke. The exit lists are growable unmanaged tables of function pointers: _atexit_m
 * appends under the lock and doubles the capacity when the table is full, and RunExitList later
 * calls the entries in reverse order and frees the table. InitializeNativeModule must run before
 * anything is appended: it builds both lists, marks the module and domain initialised and
 * subscribes to the domain's unload event. A lock object is held through a GCHandle stored in
 * lockHandle. Many of the remaining members return fixed values or have empty bodies.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

/// <summary>
/// The Module1 members the other files use and that were not among them: the C++/CLI start-up
/// state and exit lists (own managed logic), the CRT's secure copies, the MFC, Win32 and UA entry
/// points of the lost native half, and its members that nothing here can run (empty bodies).
/// </summary>
internal unsafe static partial class Module1
{
    #region Start-up state and exit lists
    /// <summary>
    /// Both reason fields start at uint.MaxValue, and none of the members below read or write
    /// either of them.
    /// </summary>
    internal static uint __native_dllmain_reason = uint.MaxValue;
    internal static uint __native_vcclrit_reason = uint.MaxValue;
    /// <summary>
    /// Defaults to __uninitialized, the zero member of __enative_startup_state.
    /// </summary>
    internal static __enative_startup_state __native_startup_state;
    /// <summary>
    /// InitializeNativeModule sets this and domainInitialized to true only after both exit lists
    /// have been built.
    /// </summary>
    internal static bool moduleInitialized;
    internal static bool domainInitialized;
    internal static bool startupFlag;
    internal static bool processTerminating;
    /// <summary>
    /// InitializeNativeModule sets this to 1 just before it subscribes to DomainUnload.
    /// </summary>
    internal static int exitRequested;
    internal static int exitGuard;
    internal static int lockRegistrationCount;
    internal static int lockRefCount;
    /// <summary>
    /// All four progress fields default to NotStarted, the zero member of Progress.State.
    /// </summary>
    internal static CrtImplementationDetails.Progress.State loadProgress;
    internal static CrtImplementationDetails.Progress.State unloadProgress;
    internal static CrtImplementationDetails.Progress.State registerProgress;
    internal static CrtImplementationDetails.Progress.State initProgress;
    /// <summary>
    /// Holds a GCHandle in IntPtr form, and is null while no lock object is stored. StoreLockObject
    /// sets it, and DestroyLockObject frees the handle and clears the field.
    /// </summary>
    internal static void* lockHandle;

    // The exit lists are tables of function pointers (delegate*<void>), kept as void* because a
    // field of type delegate*<void>* aborts Mono's JIT. Begin and end change together.
    internal static uint onExitTableSize;
    /// <summary>
    /// Size of the domain list. _atexit_m never changes it or that list; only _app_exit_callback
    /// walks the list, through RunExitList.
    /// </summary>
    internal static uint __exit_list_size_app_domain;
    internal static void* onExitTableBegin;
    internal static void* onExitTableEnd;
    internal static void* __onexitbegin_app_domain;
    internal static void* __onexitend_app_domain;

    /// <summary>
    /// Without the native initialisers neither the module nor the domain is attached natively.
    /// </summary>
    internal static bool IsModuleAttached()
    {
        return false;
    }

    internal static bool IsDomainAttached()
    {
        return false;
    }

    /// <summary>
    /// Returns the pointer unchanged. The value stored in onExitTableBegin is therefore the raw
    /// block address, which RunExitList casts and frees directly.
    /// </summary>
    internal static void* _encode_pointer(void* p0)
    {
        return p0;
    }

    /// <summary>
    /// Appends func to the module exit list under the lock, doubling the table when it is full.
    /// Returns 0, or -1 when the list is not initialised.
    /// </summary>
    internal static int _atexit_m(delegate*<void> func)
    {
        // Returns -1 without touching the table when EnterLockIfPresent reports false. Past this
        // point the finally always calls ExitLockIfPresent, including on the -1 return below.
        if (!EnterLockIfPresent())
            return -1;
        try
        {
            // A null begin means the list was never set up or RunExitList has already freed it; in
            // either case nothing is appended.
            if (onExitTableBegin == null)
                return -1;
            IntPtr* begin = (IntPtr*)onExitTableBegin;
            IntPtr* end = (IntPtr*)onExitTableEnd;
            // The table is full when the entry count equals the capacity. With capacity 32 and 32
            // entries, the block is reallocated to 64 * IntPtr.Size bytes, which is 512 in a
            // 64-bit process.
            if ((uint)(end - begin) == onExitTableSize)
            {
                long count = end - begin;
                begin = (IntPtr*)Marshal.ReAllocHGlobal((IntPtr)begin, (IntPtr)(onExitTableSize * 2 * IntPtr.Size));
                // The block may move, so end is rebuilt from the saved count instead of keeping
                // the old pointer.
                end = begin + count;
                // Capacity is doubled only after ReAllocHGlobal returns. If it throws
                // OutOfMemoryException, the fields still describe the old block.
                onExitTableSize *= 2;
                onExitTableBegin = _encode_pointer(begin);
            }
            *end++ = (IntPtr)func;
            onExitTableEnd = end;
            return 0;
        }
        finally
        {
            ExitLockIfPresent();
        }
    }

    /// <summary>
    /// Runs a table's entries last-registered first, then frees it.
    /// </summary>
    private static void RunExitList(ref void* begin, ref void* end)
    {
        // A null begin, before set-up or after an earlier run, makes this a no-op, so running the
        // same list twice does nothing the second time.
        if (begin == null)
            return;
        // Walks from end down to begin, so entries registered as A, B, C run as C, B, A.
        for (IntPtr* entry = (IntPtr*)end; entry != (IntPtr*)begin;)
        {
            delegate*<void> func = (delegate*<void>)*--entry;
            // If an entry throws, the entries below it do not run and the block is neither freed
            // nor cleared.
            func();
        }
        // FreeHGlobal matches the HGlobal block that _atexit_m grows with ReAllocHGlobal.
        Marshal.FreeHGlobal((IntPtr)begin);
        // Clearing through the refs resets the static fields themselves, so a later _atexit_m on
        // the module list returns -1.
        begin = null;
        end = null;
    }

    /// <summary>
    /// Runs the module list; _app_exit_callback runs the domain list the same way.
    /// </summary>
    internal static void _exit_callback()
    {
        RunExitList(ref onExitTableBegin, ref onExitTableEnd);
    }

    internal static void _app_exit_callback()
    {
        RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain);
    }

    internal static void _cexit()
    {
    }

    internal static object GetLockObject()
    {
        // Returns null when no lock object has been stored, or after DestroyLockObject.
        return lockHandle == null ? null : GCHandle.FromIntPtr((IntPtr)lockHandle).Target;
    }

    internal static void StoreLockObject(object lockObject)
    {
        // Allocates a normal GCHandle, which keeps lockObject reachable until DestroyLockObject
        // frees it.
        lockHandle = (void*)GCHandle.ToIntPtr(GCHandle.Alloc(lockObject));
    }

    internal static void DestroyLockObject()
    {
        // Clearing lockHandle after Free means a second call finds null and does not free the same
        // handle again, which GCHandle would reject.
        if (lockHandle != null)
            GCHandle.FromIntPtr((IntPtr)lockHandle).Free();
        lockHandle = null;
    }

    /// <summary>
    /// The load work of the module: the exit lists, then the unload hook.
    /// </summary>
    internal static void InitializeNativeModule(CrtImplementationDetails.LanguageSupport* pThis)
    {
        // Each SetGcHandleMessage call passes the text for the step that follows it: first
        // building the exit lists, then registering for the unload event.
        SetGcHandleMessage((NativeHandleSlot*)pThis, "The C++ module failed to load during native initialization.\n");
        // Both lists are built before the initialised flags are set, so the flags become true only
        // once the lists exist.
        _initatexit_m();
        _initatexit_app_domain();
        moduleInitialized = true;
        domainInitialized = true;
        SetGcHandleMessage((NativeHandleSlot*)pThis, "The C++ module failed to load during registration for the unload events.\n");
        exitRequested = 1;
        // Every call adds another OnAppDomainUnload subscription, and RemoveDomainUnloadHandler
        // removes one per call.
        AppDomain.CurrentDomain.DomainUnload += OnAppDomainUnload;
    }

    internal static void ThrowInitializationFailure(string message, Exception inner)
    {
        // Never returns normally; the message and inner exception are passed through unchanged.
        throw new Exception(message, inner);
    }

    internal static void AttachInnerException(Exception inner, Exception nested)
    {
        // Always throws. When inner is present, its message is used and it becomes the inner
        // exception. When inner is null, the fixed text is used and nested becomes the inner
        // exception, so AttachInnerException(null, e) throws with e inside.
        throw new Exception(inner == null ? "The C++ module failed to load." : inner.Message, inner ?? nested);
    }

    internal static void RunExitCallbacksInDefaultDomain()
    {
        // Passes null as the only argument.
        RunExitCallbacks(null);
    }

    internal static void AbortDefaultDomainLoad()
    {
    }

    internal static void RemoveDomainUnloadHandler(EventHandler handler)
    {
        AppDomain.CurrentDomain.DomainUnload -= handler;
    }

    internal static void ExitCleanup()
    {
    }

    /// <summary>
    /// ExitHandler01 through ExitHandler52 all have empty bodies, so registering any of them with
    /// _atexit_m adds an entry that does nothing when the list runs.
    /// </summary>
    internal static void ExitHandler01()
    {
    }

    internal static void ExitHandler02()
    {
    }

    internal static void ExitHandler03()
    {
    }

    internal static void ExitHandler04()
    {
    }

    internal static void ExitHandler05()
    {
    }

    internal static void ExitHandler06()
    {
    }

    internal static void ExitHandler07()
    {
    }

    internal static void ExitHandler08()
    {
    }

    internal static void ExitHandler09()
    {
    }

    internal static void ExitHandler10()
    {
    }

    internal static void ExitHandler11()
    {
    }

    internal static void ExitHandler12()
    {
    }

    internal static void ExitHandler13()
    {
    }

    internal static void ExitHandler14()
    {
    }

    internal static void ExitHandler15()
    {
    }

    internal static void ExitHandler16()
    {
    }

    internal static void ExitHandler17()
    {
    }

    internal static void ExitHandler18()
    {
    }

    internal static void ExitHandler19()
    {
    }

    internal static void ExitHandler20()
    {
    }

    internal static void ExitHandler21()
    {
    }

    internal static void ExitHandler22()
    {
    }

    internal static void ExitHandler23()
    {
    }

    internal static void ExitHandler24()
    {
    }

    internal static void ExitHandler25()
    {
    }

    internal static void ExitHandler26()
    {
    }

    internal static void ExitHandler27()
    {
    }

    internal static void ExitHandler28()
    {
    }

    internal static void ExitHandler29()
    {
    }

    internal static void ExitHandler30()
    {
    }

    internal static void ExitHandler31()
    {
    }

    internal static void ExitHandler32()
    {
    }

    internal static void ExitHandler33()
    {
    }

    internal static void ExitHandler34()
    {
    }

    internal static void ExitHandler35()
    {
    }

    internal static void ExitHandler36()
    {
    }

    internal static void ExitHandler37()
    {
    }

    internal static void ExitHandler38()
    {
    }

    internal static void ExitHandler39()
    {
    }

    internal static void ExitHandler40()
    {
    }

    internal static void ExitHandler41()
    {
    }

    internal static void ExitHandler42()
    {
    }

    internal static void ExitHandler43()
    {
    }

    internal static void ExitHandler44()
    {
    }

    internal static void ExitHandler45()
    {
    }

    internal static void ExitHandler46()
    {
    }

    internal static void ExitHandler47()
    {
    }

    internal static void ExitHandler48()
    {
    }

    internal static void ExitHandler49()
    {
    }

    internal static void ExitHandler50()
    {
    }

    internal static void ExitHandler51()
    {
    }

    internal static void ExitHandler52()
    {
    }
    #endregion

    #region CRT
    /// <summary>
    /// Returns 34 without copying when count exceeds the destination size in bytes. Otherwise it
    /// copies count bytes and returns 0, so a count of 0 copies nothing and succeeds.
    /// </summary>
    internal static int memcpy_s(void* destination, uint size, void* source, uint count)
    {
        if (count > size)
            return 34;
        // size is passed as the destination limit, and count was just checked against it, so
        // MemoryCopy does not throw on length here.
        Buffer.MemoryCopy(source, destination, size, count);
        return 0;
    }

    internal static int memmove_s(void* destination, uint size, void* source, uint count)
    {
        // Applies the same check and result codes as memcpy_s.
        return memcpy_s(destination, size, source, count);
    }

    /// <summary>
    /// size is counted in chars. The source is scanned to its terminator, then length + 1 chars,
    /// terminator included, are copied. For example, "abc" fits in size 4 (8 bytes copied) but
    /// returns 34 with size 3.
    /// </summary>
    internal static int wcscpy_s(char* destination, uint size, char* source)
    {
        uint length = 0;
        while (source[length] != 0)
            length++;
        if (length >= size)
            return 34;
        // Byte counts are char counts times 2, the width of a UTF-16 char.
        Buffer.MemoryCopy(source, destination, size * 2, (length + 1) * 2);
        return 0;
    }

    internal static int wcscat_s(char* destination, uint size, char* source)
    {
        uint length = 0;
        // The scan stops at size, so an unterminated destination is not read past its buffer.
        while (length < size && destination[length] != 0)
            length++;
        // Returns 22 when no terminator lies within size chars. Otherwise it copies source over
        // the terminator with the room left: size 10 and destination "abc" give length 3, so
        // source may hold up to 6 chars.
        return length == size ? 22 : wcscpy_s(destination + length, size - length, source);
    }

    internal static double ceil(double value)
    {
        // Rounds toward positive infinity: 2.1 gives 3 and -1.5 gives -1.
        return Math.Ceiling(value);
    }
    #endregion

    #region MFC
    internal static void AfxThrowArchiveException(int cause, int fileName)
    {
        // Reinterprets the int fileName as a char pointer and forwards to the overload that takes
        // char*.
        AfxThrowArchiveException(cause, (char*)fileName);
    }

    /// <summary>
    /// SetLastError = true on these imports lets Marshal.GetLastWin32Error read the error code each
    /// call leaves. Each entry point is matched by its exact decorated name.
    /// </summary>
    [DllImport("mfc90u.dll", EntryPoint = "?AfxIsModuleDll@@YGHXZ", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int AfxIsModuleDll();

    [DllImport("mfc90u.dll", EntryPoint = "?AfxGetInstanceHandleHelper@@YGPAUHINSTANCE__@@XZ", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HINSTANCE__* AfxGetInstanceHandleHelper();

    [DllImport("mfc90u.dll", EntryPoint = "?AfxThrowMemoryException@@YGXXZ", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void AfxThrowMemoryException();

    [DllImport("mfc90u.dll", EntryPoint = "?AfxThrowOleException@@YGXJ@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void AfxThrowOleException(int p0);

    /// <summary>
    /// ThisCall entries take the object pointer first, as p0; the remaining parameters follow in
    /// native order.
    /// </summary>
    [DllImport("mfc90u.dll", EntryPoint = "?WriteCount@CArchive@@QAEXK@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void WriteArchiveCount(CArchive* p0, uint p1);

    [DllImport("mfc90u.dll", EntryPoint = "?ReadCount@CArchive@@QAEKXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint ReadArchiveCount(CArchive* p0);

    [DllImport("mfc90u.dll", EntryPoint = "?Seek@CStdioFile@@UAE_K_JI@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ulong SeekStdioFileBase(CStdioFile* p0, long p1, uint p2);

    [DllImport("mfc90u.dll", EntryPoint = "?GetThisClass@CStdioFile@@SGPAUCRuntimeClass@@XZ", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern CRuntimeClass* GetStdioFileRuntimeClass();

    [DllImport("mfc90u.dll", EntryPoint = "?Create@CDialog@@UAEHPB_WPAVCWnd@@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int CreateDialogFromTemplate(CDialog* p0, char* p1, CWnd* p2);

    [DllImport("mfc90u.dll", EntryPoint = "?SetItem@CTreeCtrl@@QAEHPAU_TREEITEM@@IPB_WHHIIJ@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int SetTreeItem(CTreeCtrl* p0, _TREEITEM* p1, uint p2, char* p3, int p4, int p5, uint p6, uint p7, int p8);

    /// <summary>
    /// Takes ATL.StringBuffer, the namespaced struct, not the global StringBuffer of the same name.
    /// </summary>
    [DllImport("mfc90u.dll", EntryPoint = "?GetString@?$CSimpleStringT@_W$00@ATL@@QBEPB_WXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern char* GetStringBuffer(ATL.StringBuffer* p0);

    [DllImport("mfc90u.dll", EntryPoint = "?Compare@?$CStringT@_WV?$StrTraitMFC_DLL@_WV?$ChTraitsCRT@_W@ATL@@@@@ATL@@QBEHPB_W@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int CompareStringValue(StringHandle* p0, char* p1);

    [DllImport("mfc90u.dll", EntryPoint = "??0?$CStringT@_WV?$StrTraitMFC_DLL@_WV?$ChTraitsCRT@_W@ATL@@@@@ATL@@QAE@ABV01@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern StringHandle* CopyString(StringHandle* p0, StringHandle* p1);

    [DllImport("mfc90u.dll", EntryPoint = "??1?$CStringT@_WV?$StrTraitMFC_DLL@_WV?$ChTraitsCRT@_W@ATL@@@@@ATL@@QAE@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void DestroyString(StringHandle* p0);

    [DllImport("mfc90u.dll", EntryPoint = "?OnOK@CDialog@@MAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void OnBrowseDlgOk(COpcUaBrowseDlg* p0);
    #endregion

    #region Win32
    [DllImport("kernel32.dll", EntryPoint = "GlobalAlloc", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* GlobalAlloc(uint p0, uint p1);

    /// <summary>
    /// Two GlobalFree overloads bind the same entry: a uint argument picks this one and a pointer
    /// argument picks the void* one below.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "GlobalFree", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint GlobalFree(uint p0);

    /// <summary>
    /// A critical section must be initialised here before EnterCriticalSection or
    /// LeaveCriticalSection uses it.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "InitializeCriticalSection", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void InitializeCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [DllImport("kernel32.dll", EntryPoint = "EnterCriticalSection", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [DllImport("kernel32.dll", EntryPoint = "LeaveCriticalSection", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [DllImport("kernel32.dll", EntryPoint = "GetModuleHandleW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HINSTANCE__* GetModuleHandleW(char* p0);

    [DllImport("kernel32.dll", EntryPoint = "LoadLibraryW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HINSTANCE__* LoadLibraryW(char* p0);

    [DllImport("user32.dll", EntryPoint = "EnableWindow", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int EnableWindow(HWND__* p0, int p1);

    [DllImport("oleaut32.dll", EntryPoint = "VariantClear", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int VariantClear(tagVARIANT* p0);

    [DllImport("kernel32.dll", EntryPoint = "GlobalFree", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* GlobalFree(void* p0);

    /// <summary>
    /// Named delete in C#, but bound to free in msvcrt with the cdecl convention.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void delete(void* p0);
    #endregion

    #region Lost native half
    /// <summary>
    /// Returns 1 for every instance and reason without doing any work, as RawDllMain does too.
    /// </summary>
    internal static int InternalDllMain(HINSTANCE__* instance, uint reason, int reserved)
    {
        return 1;
    }

    internal static int RawDllMain(int instance, uint reason, int reserved)
    {
        return 1;
    }

    internal static UaClientSdk.UaClient.ServerStatus GetServerStatus(UaClientSdk.UaSession* session)
    {
        // Reports Disconnected whatever session is passed, including null.
        return UaClientSdk.UaClient.ServerStatus.Disconnected;
    }

    /// <summary>
    /// These UA helpers have empty bodies and leave their arguments as they were.
    /// </summary>
    internal static void ClearNodeId(UaNodeId* nodeId)
    {
    }

    internal static void CopyUaStatus(UaStatus* i, UaStatus* t)
    {
    }

    internal static void ReleaseUaStatus(UaStatus* i)
    {
    }

    internal static void CopyUaString(UaString* i, UaString* t)
    {
    }

    internal static void ReleaseUaString(UaString* i)
    {
    }

    /// <summary>
    /// Each message-map getter returns null.
    /// </summary>
    internal static AFX_MSGMAP* GetBrowseDlgMessageMapEntries()
    {
        return null;
    }

    internal static AFX_MSGMAP* GetDiscoveryDlgMessageMapEntries()
    {
        return null;
    }

    internal static AFX_MSGMAP* GetSecurityDlgMessageMapEntries()
    {
        return null;
    }

    internal static AFX_MSGMAP* GetServerDlgMessageMapEntries()
    {
        return null;
    }

    internal static void InitDiscoveryDialog(COpcUaDiscoveryDlg* dialog, bool enable)
    {
    }

    internal static void LoadServerInfo(COpcUaServerInfo* info, char* url)
    {
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    internal static void CloseUALogFileNative()
    {
    }

    /// <summary>
    /// The resize helpers ignore size and grow and change nothing.
    /// </summary>
    internal static void SetBufferLength(StdioBuffer* buffer, int size, int grow)
    {
    }

    internal static void SetConnectionListSize(ConnectionList* array, int size, int grow)
    {
    }

    internal static void SetIntArraySize(IntArray* array, int size, int grow)
    {
    }

    internal static void SetItemArraySize(ItemArray* array, int size, int grow)
    {
    }

    internal static void SetItemPointerArraySize(ItemPointerArray* array, int size, int grow)
    {
    }

    internal static void SetObjectArraySize(ObjectArray* array, int size, int grow)
    {
    }

    internal static void SetStorageBlockSize(StorageBlock* array, int size, int grow)
    {
    }

    internal static void SetUintArraySize(UintArray* array, int size, int grow)
    {
    }

    /// <summary>
    /// Removes nothing; both map helpers leave the map unchanged.
    /// </summary>
    internal static void RemoveAllAssocs(AssocMap* map)
    {
    }

    internal static void RemoveAllShortAssocs(ShortKeyMap* map)
    {
    }

    /// <summary>
    /// The ItemRecord helpers are empty, so a target keeps its prior bytes after construct, copy or
    /// assign.
    /// </summary>
    internal static void ConstructItemRecord(std.ItemRecord* target, std.ItemRecord* source)
    {
    }

    internal static void CopyConstructItemRecord(std.ItemRecord* target, std.ItemRecord* source)
    {
    }

    internal static void AssignItemRecord(std.ItemRecord* target, std.ItemRecord* source)
    {
    }

    internal static void DestroyItemRecord(std.ItemRecord* record)
    {
    }
    #endregion
}
