/*
 * Handles startup and shutdown for a module that mixes managed and native code, and adds small
 * helpers for file buffers, archive serialization, array removal, checked memory copies, critical
 * sections and a string setter that grows on the heap. On attach and detach, the instance handle
 * and flag saved by RunPostDllMainAttach are read back later by RunPostDllMainDetach. A GC handle
 * slot carries a failure message: AllocGcHandle must run before SetGcHandleMessage, and each later
 * setter replaces the text that a failure will report. The shared counter lockRegistrationCount is
 * raised by RunModuleWithLifetime and lowered by OnAppDomainUnload or ReleaseLoaderLockOnFailure,
 * and whichever caller lowers it to zero runs the default-domain exit callbacks. The at-exit
 * tables are allocated only after EnsureLockObject has created the reference-counted lock object,
 * and the RegisterExitHandler methods add entries through _atexit_m.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;

internal partial class Module1
{
    /// <summary>
    /// Clears the first 32-bit field, then stores in it the result of AfxIsModuleDll and stores the
    /// instance handle at byte offset 4. InternalDllMain gets reason 1 only when that flag is
    /// nonzero. The same pointer is returned so the caller can keep it for RunPostDllMainDetach.
    /// </summary>
    internal static unsafe PostDllMain* RunPostDllMainAttach(PostDllMain* pi)
    {
        *(int*)pi = 0;
        *(int*)pi = AfxIsModuleDll();
        HINSTANCE__* instance = AfxGetInstanceHandleHelper();
        *(int*)((byte*)pi + 4) = (int)instance;
        // RunPostDllMainDetach checks this same flag, so attach and detach dispatch happen
        // together or not at all.
        if (*(int*)pi != 0)
        {
            InternalDllMain(instance, 1u, 0);
        }

        return pi;
    }

    /// <summary>
    /// Reads the flag and handle that RunPostDllMainAttach wrote into the same struct and sends
    /// reason 0 with that handle. It must therefore run on a struct that attach has already filled.
    /// </summary>
    internal static unsafe void RunPostDllMainDetach(PostDllMain* pi)
    {
        if (*(int*)pi != 0)
        {
            InternalDllMain((HINSTANCE__*)(*(int*)((byte*)pi + 4)), 0u, 0);
        }
    }

    /// <summary>
    /// Calls RawDllMain with a null instance and reason 1, and returns pi unchanged without reading
    /// it.
    /// </summary>
    internal static unsafe PostRawDllMain* RunRawDllMainAttach(PostRawDllMain* pi)
    {
        RawDllMain(0, 1u, 0);
        return pi;
    }

    /// <summary>
    /// Runs RawDllMain with reason 1 now, then queues RunRawDllMainDetach on the at-exit list so
    /// that reason 0 is sent when that list runs.
    /// </summary>
    internal static unsafe void RegisterRawDllMainDetach()
    {
        RawDllMain(0, 1u, 0);
        _atexit_m((delegate*<void>)(&RunRawDllMainDetach));
    }

    internal static unsafe void RunRawDllMainDetach()
    {
        RawDllMain(0, 0u, 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNativeRuntimeIdle()
    {
        // If the DllMain reason still holds uint.MaxValue, the native side counts as idle.
        if (__native_dllmain_reason == uint.MaxValue)
        {
            return true;
        }

        // Any vcclrit reason other than uint.MaxValue also counts as idle.
        if (__native_vcclrit_reason != uint.MaxValue)
        {
            return true;
        }

        // Otherwise this is idle only for reasons other than 1 and 0. For example, reason 1 with
        // the vcclrit reason at uint.MaxValue gives false, and reason 2 gives true.
        return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;
    }

    /// <summary>
    /// Ignores the cookie and always returns 0.
    /// </summary>
    internal static unsafe int ReleaseKeepAliveCookie(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldRunNativeExit()
    {
        // True in two cases: the module is attached but moduleInitialized is false, or the domain
        // is attached, domainInitialized is false and the native startup state is still
        // uninitialized.
        return (IsModuleAttached() && !moduleInitialized)
            || (IsDomainAttached() && !domainInitialized && __native_startup_state == __enative_startup_state.__uninitialized);
    }

    /// <summary>
    /// OnAppDomainUnload acts only when exitRequested is nonzero, so setting it to 0 turns that
    /// path off until the value is set again.
    /// </summary>
    internal static void ResetExitRequested()
    {
        exitRequested = 0;
    }

    internal static void ResetExitGuard()
    {
        // Setting exitGuard back to 0 lets the next OnAppDomainUnload win the Interlocked.Exchange
        // and run cleanup again.
        exitGuard = 0;
    }

    internal static void ClearStartupFlag()
    {
        startupFlag = false;
    }

    internal static void ResetLoadProgress()
    {
        // Each of these reset helpers puts one progress field back to NotStarted.
        loadProgress = CrtImplementationDetails.Progress.State.NotStarted;
    }

    internal static void ResetUnloadProgress()
    {
        unloadProgress = CrtImplementationDetails.Progress.State.NotStarted;
    }

    internal static void ResetRegisterProgress()
    {
        registerProgress = CrtImplementationDetails.Progress.State.NotStarted;
    }

    internal static void ResetInitProgress()
    {
        initProgress = CrtImplementationDetails.Progress.State.NotStarted;
    }

    internal static unsafe void OnDefaultDomainLoadFailed(CrtImplementationDetails.LanguageSupport* pThis)
    {
        // Replaces the text held by the GC handle, so a later GetGcHandleMessage reports this
        // default-domain stage. The handle must already exist, from AllocateNativeHandle.
        SetGcHandleMessage((NativeHandleSlot*)pThis, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        AbortDefaultDomainLoad();
    }

    [DebuggerStepThrough]
    internal static unsafe void OnUnloadRegistrationFailed(CrtImplementationDetails.LanguageSupport* pThis)
    {
        // Replaces the text for the unload-registration stage, then takes OnAppDomainUnload off
        // the domain-unload event.
        SetGcHandleMessage((NativeHandleSlot*)pThis, "The C++ module failed to load during registration for the unload events.\n");
        RemoveDomainUnloadHandler(new EventHandler(OnAppDomainUnload));
    }

    internal static void InvokeAppExitCallback()
    {
        // Forwards to _app_exit_callback. ReleaseLoaderLockOnFailure calls this inside its try
        // block, so failures are caught there.
        _app_exit_callback();
    }

    internal static unsafe int RunExitCallbacks(void* cookie)
    {
        // Order: run the exit callback, clear moduleInitialized, and only while processTerminating
        // is set, call _cexit, return the native startup state to uninitialized and clear the
        // flag. domainInitialized is cleared on both paths, and the cookie is ignored.
        _exit_callback();
        moduleInitialized = false;
        if (processTerminating)
        {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            processTerminating = false;
        }

        domainInitialized = false;
        return 0;
    }

    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void OnAppDomainUnload(object source, EventArgs arguments)
    {
        // Runs only when an exit was requested, and the exchange lets just the first caller change
        // exitGuard from 0 to 1, so a second unload event in the same domain does nothing.
        if (exitRequested != 0 && Interlocked.Exchange(ref exitGuard, 1) == 0)
        {
            // The decrement is taken before the callback runs. With two registrations, the first
            // unload drops the count to 1 and skips the default-domain step, and the second drops
            // it to 0 and runs it.
            bool lastRegistration = Interlocked.Decrement(ref lockRegistrationCount) == 0;
            _app_exit_callback();
            if (lastRegistration)
            {
                RunExitCallbacksInDefaultDomain();
            }
        }
    }

    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void ReleaseLoaderLockOnFailure(CrtImplementationDetails.LanguageSupport* pThis, Exception innerException)
    {
        try
        {
            // Same decrement and callback order as OnAppDomainUnload, but without the
            // exitRequested and exitGuard checks, because it is reached only after a failed
            // initialization has counted itself.
            bool lastRegistration = Interlocked.Decrement(ref lockRegistrationCount) == 0;
            InvokeAppExitCallback();
            if (lastRegistration)
            {
                RunExitCallbacksInDefaultDomain();
            }
        }
        catch (Exception ex)
        {
            // A cleanup failure is attached to the original exception instead of replacing it, so
            // the initialization error still reaches the caller.
            AttachInnerException(innerException, ex);
        }
        catch
        {
            // A thrown value that is not an Exception is recorded with a null inner cause.
            AttachInnerException(innerException, null);
        }
    }

    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void RunModuleWithLifetime(CrtImplementationDetails.LanguageSupport* pThis)
    {
        // Set only after the counter is raised, so the catch blocks undo a registration only when
        // one was made.
        bool registeredAppExitCallback = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // A general failure text is stored first. Later stages such as
            // OnDefaultDomainLoadFailed may replace it with a more specific one.
            SetGcHandleMessage((NativeHandleSlot*)pThis, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                // The increment and flag set sit in a finally block inside a constrained region,
                // so an asynchronous exception cannot fall between them and leave the count and
                // the flag out of step.
                Interlocked.Increment(ref lockRegistrationCount);
                registeredAppExitCallback = true;
            }

            // Any exception from here reaches the catch blocks below, which undo the registration
            // and rethrow with the stored text.
            InitializeNativeModule(pThis);
        }
        catch (Exception ex)
        {
            if (registeredAppExitCallback)
            {
                ReleaseLoaderLockOnFailure(pThis, ex);
            }

            // The text is read after cleanup, so it is whatever the last setter stored before the
            // failure.
            ThrowInitializationFailure(GetGcHandleMessage((NativeHandleSlot*)pThis), ex);
        }
        catch
        {
            if (registeredAppExitCallback)
            {
                ReleaseLoaderLockOnFailure(pThis, null);
            }

            ThrowInitializationFailure(GetGcHandleMessage((NativeHandleSlot*)pThis), null);
        }
    }

    /// <summary>
    /// Creates the GC handle that holds messages and returns the same pointer. FreeNativeHandle
    /// releases it.
    /// </summary>
    internal static unsafe CrtImplementationDetails.LanguageSupport* AllocateNativeHandle(CrtImplementationDetails.LanguageSupport* pThis)
    {
        AllocGcHandle((NativeHandleSlot*)pThis);
        return pThis;
    }

    internal static unsafe void FreeNativeHandle(CrtImplementationDetails.LanguageSupport* pThis)
    {
        FreeGcHandle((NativeHandleSlot*)pThis);
    }

    [DebuggerStepThrough]
    internal static unsafe NativeHandleSlot* AllocGcHandle(NativeHandleSlot* pThis)
    {
        // Allocates a handle with no target and stores its value in the first 32-bit field of the
        // slot.
        IntPtr value = (IntPtr)GCHandle.Alloc(null);
        *(int*)pThis = (int)value;
        return pThis;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeGcHandle(NativeHandleSlot* pThis)
    {
        // Rebuilds the handle from the stored int, frees it and zeroes the field.
        GCHandle handle = (GCHandle)new IntPtr(*(int*)pThis);
        handle.Free();
        *(int*)pThis = 0;
    }

    [DebuggerStepThrough]
    internal static unsafe NativeHandleSlot* SetGcHandleMessage(NativeHandleSlot* pThis, string message)
    {
        // Rebuilds the handle from the slot and points it at the new text, so each call replaces
        // the last message.
        GCHandle handle = (GCHandle)new IntPtr(*(int*)pThis);
        handle.Target = message;
        return pThis;
    }

    internal static unsafe string GetGcHandleMessage(NativeHandleSlot* pThis)
    {
        // Returns the handle's target as a string, which is null if no message was ever set.
        GCHandle handle = (GCHandle)new IntPtr(*(int*)pThis);
        return (string)handle.Target;
    }

    [DebuggerStepThrough]
    internal static unsafe ValueType GetStoredValueObject()
    {
        // When lockHandle is non-null, it is turned back into a GCHandle and returned boxed.
        // Otherwise the result is null.
        if (lockHandle != null)
        {
            IntPtr value = new IntPtr(lockHandle);
            return (ValueType)GCHandle.FromIntPtr(value);
        }

        return null;
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasLockObject()
    {
        // The lock counts as present whenever GetLockObject returns something.
        return GetLockObject() != null;
    }

    [DebuggerStepThrough]
    internal static unsafe void EnsureLockObject()
    {
        // The first call creates the object, clears lockHandle before storing it, and resets the
        // count to 0. Every call then adds 1, so the first call leaves the count at 1 and the
        // second at 2.
        if (!HasLockObject())
        {
            object lockObject = new object();
            lockHandle = null;
            StoreLockObject(lockObject);
            lockRefCount = 0;
        }

        lockRefCount = lockRefCount + 1;
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnterLockIfPresent()
    {
        // Returns false without taking any lock when no lock object exists, so the caller knows
        // whether a matching ExitLockIfPresent is needed.
        bool result = false;
        if (HasLockObject())
        {
            Monitor.Enter(GetLockObject());
            result = true;
        }

        return result;
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ExitLockIfPresent()
    {
        // Monitor.Exit here must be called on the thread that entered the lock in
        // EnterLockIfPresent.
        bool result = false;
        if (HasLockObject())
        {
            Monitor.Exit(GetLockObject());
            result = true;
        }

        return result;
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnsureAndCheckLock()
    {
        // Adds a reference even when the lock object then turns out to be missing. The result
        // tells the table initializers whether to allocate.
        EnsureLockObject();
        return HasLockObject();
    }

    [DebuggerStepThrough]
    internal static void ReleaseLockCount()
    {
        // Each release removes one reference, and the lock object is destroyed when the count
        // reaches exactly 0. After two ensures and one release, the count is 1 and the lock is
        // kept.
        lockRefCount = lockRefCount - 1;
        if (lockRefCount == 0)
        {
            DestroyLockObject();
        }
    }

    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m()
    {
        // Stays 0, with no table allocated, when no lock object is available.
        int result = 0;
        if (EnsureAndCheckLock())
        {
            // The table holds 32 function pointers, which matches the size of 32 set just below.
            // The begin pointer is stored encoded.
            IntPtr value = Marshal.AllocHGlobal(32 * IntPtr.Size);
            // The end pointer gets the same encoded value as the begin pointer, which marks the
            // table as having no entries yet.
            onExitTableBegin = (delegate*<void>*)_encode_pointer(value.ToPointer());
            onExitTableEnd = onExitTableBegin;
            onExitTableSize = 32u;
            result = 1;
        }

        return result;
    }

    [DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain()
    {
        // Same setup as _initatexit_m but for the per-appdomain table. This version returns 1 even
        // when no lock object exists and nothing was allocated.
        if (EnsureAndCheckLock())
        {
            IntPtr value = Marshal.AllocHGlobal(32 * IntPtr.Size);
            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(value.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }

        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        // Returns the handle of the module that holds CrtImplementationDetails.ThisModule, which
        // is the module used to resolve method tokens.
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }

    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveMethodFunctionPointer(delegate*<void*> methodToken)
    {
        // The pointer value is treated as a 32-bit metadata method token, resolved in this module,
        // and turned into the method's native entry point.
        ModuleHandle moduleHandle = GetThisModuleHandle();
        RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)(void*)methodToken);
        IntPtr functionPointer = methodHandle.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }

    /// <summary>
    /// Zeroes the 64-bit field at offset 24, then sizes the buffer at offset 32 to 2048 elements.
    /// It zeroes the int at 52, then sizes the buffer at 68 to 128 elements, and zeroes the fields
    /// at 24 and 52 again after each sizing call. The cached position at 56 also starts at 0.
    /// </summary>
    internal static unsafe void InitStdioFileBuffers(CINDStdioFile* pThis)
    {
        *(long*)((byte*)pThis + 24) = 0L;
        SetBufferLength((StdioBuffer*)((byte*)pThis + 32), 2048, -1);
        *(long*)((byte*)pThis + 24) = 0L;
        *(int*)((byte*)pThis + 52) = 0;
        SetBufferLength((StdioBuffer*)((byte*)pThis + 68), 128, -1);
        *(int*)((byte*)pThis + 52) = 0;
        *(long*)((byte*)pThis + 56) = 0L;
        *(int*)((byte*)pThis + 88) = 0;
        *(int*)((byte*)pThis + 92) = 0;
        *(int*)((byte*)pThis + 96) = 0;
    }

    /// <summary>
    /// Seeks through the base stdio file and caches the new position at offset 56, then returns
    /// that cached value.
    /// </summary>
    internal static unsafe ulong SeekStdioFile(CINDStdioFile* pThis, long lOff, uint nFrom)
    {
        *(long*)((byte*)pThis + 56) = (long)SeekStdioFileBase((CStdioFile*)pThis, lOff, nFrom);
        return (ulong)(*(long*)((byte*)pThis + 56));
    }

    internal static unsafe ulong GetStdioFilePosition(CINDStdioFile* pThis)
    {
        // Reads only the cache, so the result is the position from the last SeekStdioFile call or
        // the zero set by InitStdioFileBuffers.
        return (ulong)(*(long*)((byte*)pThis + 56));
    }

    internal static unsafe CRuntimeClass* GetRuntimeClass()
    {
        return GetStdioFileRuntimeClass();
    }

    internal static unsafe void WriteBufferToArchive(StdioBuffer* pSelf, CArchive* ar)
    {
        // Bit 0 of the field at offset 24 in the archive chooses the direction. When it is clear,
        // the element count at offset 8 is written. When it is set, a count is read and the buffer
        // is resized to fit before any data is read.
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            WriteArchiveCount(ar, (uint)(*(int*)((byte*)pSelf + 8)));
        }
        else
        {
            uint count = ReadArchiveCount(ar);
            SetBufferLength(pSelf, (int)count, -1);
        }

        // The data pointer at offset 4 and the count at offset 8 are read after the branch, so
        // when loading they refer to the buffer SetBufferLength just resized.
        ArchiveTransferBytes(ar, (sbyte*)(*(int*)((byte*)pSelf + 4)), *(int*)((byte*)pSelf + 8));
    }

    internal static unsafe void ArchiveTransferBytes(CArchive* ar, sbyte* pElements, int nCount)
    {
        // A null buffer is allowed only with a count of zero, and in that case neither loop runs.
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }

        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            sbyte* current = pElements;
            while (remaining > 0u)
            {
                // Each transfer is capped at int.MaxValue bytes. A 10-byte buffer moves as one
                // chunk of 10.
                uint chunk = remaining < 2147483647u ? remaining : 2147483647u;
                WriteToArchive(ar, (void*)current, chunk);
                remaining -= chunk;
                current += chunk;
            }
        }
        else
        {
            uint remaining = (uint)nCount;
            sbyte* current = pElements;
            while (remaining > 0u)
            {
                uint chunk = remaining < 2147483647u ? remaining : 2147483647u;
                // A short read raises an archive exception with code 3 instead of leaving part of
                // the buffer unfilled without notice.
                if (ReadFromArchive(ar, (void*)current, chunk) != chunk)
                {
                    AfxThrowArchiveException(3, 0);
                    break;
                }

                remaining -= chunk;
                current += chunk;
            }
        }
    }

    internal static unsafe void SetFileName(CFile* pSelf, char* lpszNewName)
    {
        // A null name raises an invalid-argument exception. Otherwise the text is copied into the
        // string object at offset 12.
        if (lpszNewName != null)
        {
            AssignFromChars((StringHandle*)((byte*)pSelf + 12), lpszNewName);
        }
        else
        {
            AfxThrowInvalidArgException();
        }
    }

    internal static unsafe void CopyMemoryChecked(void* _S1, uint _S1max, void* _S2, uint _N)
    {
        // Results 0 and 80 return normally. Result 12 raises a memory exception, and 22, 34 or any
        // other value raises an invalid-argument exception.
        int result = memcpy_s(_S1, _S1max, _S2, _N);
        if (result == 0 || result == 80)
        {
            return;
        }

        if (result == 12)
        {
            AfxThrowMemoryException();
        }

        if (result == 22 || result == 34)
        {
            AfxThrowInvalidArgException();
        }

        AfxThrowInvalidArgException();
    }

    /// <summary>
    /// These three overrides do nothing, so serializing, validating or dumping the object adds
    /// nothing beyond what the caller does.
    /// </summary>
    internal static unsafe void NoOpSerialize(CObject* pSelf, CArchive* ar)
    {
    }

    internal static unsafe void NoOpAssertValid(CObject* pSelf)
    {
    }

    internal static unsafe void NoOpDumpObject(CObject* pSelf, CDumpContext* dc)
    {
    }

    internal static void ThrowOnHresult(int hr)
    {
        // Only this one HRESULT becomes a memory exception. Every other value is passed to
        // AfxThrowOleException, and the sign of hr is not checked here.
        if (hr == -2147024882)
        {
            AfxThrowMemoryException();
        }

        AfxThrowOleException(hr);
    }

    internal static int _AfxInitManaged()
    {
        return 0;
    }

    internal static unsafe void RegisterExitCleanup()
    {
        // Adds ExitCleanup to the at-exit list that _atexit_m maintains.
        _atexit_m((delegate*<void>)(&ExitCleanup));
    }

    internal static unsafe uint* GetElementPointer(DataArray* pSelf, uint index)
    {
        // Address = data pointer at offset 8 + index × 4. For example, index 3 is 12 bytes past
        // the start. Unlike GetConnectionSlot, no range check is made here.
        return (uint*)((int)(index * 4u) + *(int*)((byte*)pSelf + 8));
    }

    internal static unsafe uint GetElementCount(DataArray* pSelf)
    {
        // The element count is kept in the 32-bit field at offset 4.
        return (uint)(*(int*)((byte*)pSelf + 4));
    }

    internal static unsafe void RegisterExitHandler01()
    {
        // Each RegisterExitHandler method adds its matching ExitHandler to the at-exit list
        // through _atexit_m.
        _atexit_m((delegate*<void>)(&ExitHandler01));
    }

    internal static unsafe void RegisterExitHandler02()
    {
        _atexit_m((delegate*<void>)(&ExitHandler02));
    }

    internal static unsafe void RegisterExitHandler03()
    {
        _atexit_m((delegate*<void>)(&ExitHandler03));
    }

    internal static unsafe void RegisterExitHandler04()
    {
        _atexit_m((delegate*<void>)(&ExitHandler04));
    }

    internal static unsafe void RegisterExitHandler05()
    {
        _atexit_m((delegate*<void>)(&ExitHandler05));
    }

    internal static unsafe void RegisterExitHandler06()
    {
        _atexit_m((delegate*<void>)(&ExitHandler06));
    }

    internal static unsafe void RegisterExitHandler07()
    {
        _atexit_m((delegate*<void>)(&ExitHandler07));
    }

    internal static unsafe void RegisterExitHandler08()
    {
        _atexit_m((delegate*<void>)(&ExitHandler08));
    }

    internal static unsafe void RegisterExitHandler09()
    {
        _atexit_m((delegate*<void>)(&ExitHandler09));
    }

    internal static unsafe void RegisterExitHandler10()
    {
        _atexit_m((delegate*<void>)(&ExitHandler10));
    }

    internal static unsafe void RegisterExitHandler11()
    {
        _atexit_m((delegate*<void>)(&ExitHandler11));
    }

    internal static unsafe void RegisterExitHandler12()
    {
        _atexit_m((delegate*<void>)(&ExitHandler12));
    }

    internal static unsafe void RegisterExitHandler13()
    {
        _atexit_m((delegate*<void>)(&ExitHandler13));
    }

    internal static unsafe void RegisterExitHandler14()
    {
        _atexit_m((delegate*<void>)(&ExitHandler14));
    }

    internal static unsafe void RegisterExitHandler15()
    {
        _atexit_m((delegate*<void>)(&ExitHandler15));
    }

    internal static unsafe void RegisterExitHandler16()
    {
        _atexit_m((delegate*<void>)(&ExitHandler16));
    }

    internal static unsafe void RegisterExitHandler17()
    {
        _atexit_m((delegate*<void>)(&ExitHandler17));
    }

    internal static unsafe void RegisterExitHandler18()
    {
        _atexit_m((delegate*<void>)(&ExitHandler18));
    }

    internal static unsafe void RegisterExitHandler19()
    {
        _atexit_m((delegate*<void>)(&ExitHandler19));
    }

    internal static unsafe void RegisterExitHandler20()
    {
        _atexit_m((delegate*<void>)(&ExitHandler20));
    }

    internal static unsafe void RegisterExitHandler21()
    {
        _atexit_m((delegate*<void>)(&ExitHandler21));
    }

    internal static unsafe void RegisterExitHandler22()
    {
        _atexit_m((delegate*<void>)(&ExitHandler22));
    }

    internal static unsafe void RegisterExitHandler23()
    {
        _atexit_m((delegate*<void>)(&ExitHandler23));
    }

    internal static unsafe void RegisterExitHandler24()
    {
        _atexit_m((delegate*<void>)(&ExitHandler24));
    }

    internal static unsafe void RegisterExitHandler25()
    {
        _atexit_m((delegate*<void>)(&ExitHandler25));
    }

    internal static unsafe void RegisterExitHandler26()
    {
        _atexit_m((delegate*<void>)(&ExitHandler26));
    }

    internal static unsafe void RegisterExitHandler27()
    {
        _atexit_m((delegate*<void>)(&ExitHandler27));
    }

    internal static unsafe void RegisterExitHandler28()
    {
        _atexit_m((delegate*<void>)(&ExitHandler28));
    }

    internal static unsafe void RegisterExitHandler29()
    {
        _atexit_m((delegate*<void>)(&ExitHandler29));
    }

    internal static unsafe void RegisterExitHandler30()
    {
        _atexit_m((delegate*<void>)(&ExitHandler30));
    }

    internal static unsafe void RegisterExitHandler31()
    {
        _atexit_m((delegate*<void>)(&ExitHandler31));
    }

    internal static unsafe void RegisterExitHandler32()
    {
        _atexit_m((delegate*<void>)(&ExitHandler32));
    }

    internal static unsafe void RegisterExitHandler33()
    {
        _atexit_m((delegate*<void>)(&ExitHandler33));
    }

    internal static unsafe void RegisterExitHandler34()
    {
        _atexit_m((delegate*<void>)(&ExitHandler34));
    }

    internal static unsafe void RegisterExitHandler35()
    {
        _atexit_m((delegate*<void>)(&ExitHandler35));
    }

    internal static unsafe void RegisterExitHandler36()
    {
        _atexit_m((delegate*<void>)(&ExitHandler36));
    }

    internal static unsafe void RegisterExitHandler37()
    {
        _atexit_m((delegate*<void>)(&ExitHandler37));
    }

    internal static unsafe void RegisterExitHandler38()
    {
        _atexit_m((delegate*<void>)(&ExitHandler38));
    }

    internal static unsafe void RegisterExitHandler39()
    {
        _atexit_m((delegate*<void>)(&ExitHandler39));
    }

    internal static unsafe void RegisterExitHandler40()
    {
        _atexit_m((delegate*<void>)(&ExitHandler40));
    }

    internal static unsafe void RegisterExitHandler41()
    {
        _atexit_m((delegate*<void>)(&ExitHandler41));
    }

    internal static unsafe void RegisterExitHandler42()
    {
        _atexit_m((delegate*<void>)(&ExitHandler42));
    }

    internal static unsafe void RegisterExitHandler43()
    {
        _atexit_m((delegate*<void>)(&ExitHandler43));
    }

    internal static unsafe void RegisterExitHandler44()
    {
        _atexit_m((delegate*<void>)(&ExitHandler44));
    }

    internal static unsafe void RegisterExitHandler45()
    {
        _atexit_m((delegate*<void>)(&ExitHandler45));
    }

    internal static unsafe void RegisterExitHandler46()
    {
        _atexit_m((delegate*<void>)(&ExitHandler46));
    }

    internal static unsafe void RegisterExitHandler47()
    {
        _atexit_m((delegate*<void>)(&ExitHandler47));
    }

    internal static unsafe void RegisterExitHandler48()
    {
        _atexit_m((delegate*<void>)(&ExitHandler48));
    }

    internal static unsafe void RegisterExitHandler49()
    {
        _atexit_m((delegate*<void>)(&ExitHandler49));
    }

    internal static unsafe void RegisterExitHandler50()
    {
        _atexit_m((delegate*<void>)(&ExitHandler50));
    }

    internal static unsafe void RegisterExitHandler51()
    {
        _atexit_m((delegate*<void>)(&ExitHandler51));
    }

    internal static unsafe void RegisterExitHandler52()
    {
        _atexit_m((delegate*<void>)(&ExitHandler52));
    }

    internal static unsafe char* SetIndStringValue(char** pszString, char* szString, int* pnDynamicSize,
                                                  int nStaticSize, char* szNewValue)
    {
        char* ptr = szNewValue;
        // Walks 16-bit units up to the terminating zero to get the new value's length in
        // characters.
        while (*(short*)ptr != 0)
        {
            ptr++;
        }

        int length = (int)(ptr - szNewValue);
        uint current = (uint)(*(int*)pszString);
        int newSize;
        // A nonzero heap pointer means the value currently lives in a buffer from GlobalAlloc,
        // whose capacity is *pnDynamicSize characters.
        if (current != 0u)
        {
            // A length that fills the whole capacity leaves no room for the terminator, so the old
            // block is freed and a larger one allocated.
            if (length > *pnDynamicSize - 1)
            {
                GlobalFree(current);
                // The new size is the larger of length + 1 and twice the old capacity, in
                // characters. GlobalAlloc is then given newSize << 1 bytes because each character
                // takes two bytes.
                int doubled = *pnDynamicSize * 2;
                if (length + 1 > doubled)
                {
                    newSize = length + 1;
                }
                else
                {
                    newSize = doubled;
                }

                *pnDynamicSize = newSize;
                *(int*)pszString = (int)GlobalAlloc(0u, (uint)(newSize << 1));
            }
        }
        else if (length > nStaticSize - 1)
        {
            // The first move to the heap works the same way. With a static size of 16 and a
            // 20-character value, 21 is not above 32, so 32 characters (64 bytes) are allocated. A
            // 10-character value stays in the static buffer.
            if (length + 1 > nStaticSize * 2)
            {
                newSize = length + 1;
            }
            else
            {
                newSize = nStaticSize * 2;
            }

            *pnDynamicSize = newSize;
            *(int*)pszString = (int)GlobalAlloc(0u, (uint)(newSize << 1));
        }

        // Reread because the branches above may have replaced the pointer. A zero still means the
        // static buffer is in use.
        current = (uint)(*(int*)pszString);
        if (current == 0u)
        {
            wcscpy_s(szString, (uint)nStaticSize, szNewValue);
            return szString;
        }

        // The copy is limited to the heap capacity, and the heap pointer is returned as the
        // current storage.
        wcscpy_s((char*)current, (uint)(*pnDynamicSize), szNewValue);
        return (char*)(*(int*)pszString);
    }

    internal static void CloseUALogFile()
    {
        // Forwards to the native routine that closes the log file.
        CloseUALogFileNative();
    }

    internal static unsafe StudioOpc.IStudioOpcClientConnection** GetConnectionSlot(ConnectionArray* pThis, int nIndex)
    {
        // Valid indices run from 0 up to, but not including, the count at offset 8. Each slot is a
        // 4-byte pointer counted from the data pointer at offset 4.
        if (nIndex >= 0 && nIndex < *(int*)((byte*)pThis + 8))
        {
            return (StudioOpc.IStudioOpcClientConnection**)(nIndex * 4 + *(int*)((byte*)pThis + 4));
        }

        // An out-of-range index raises an invalid-argument exception, and the null that follows is
        // returned only if that call returns.
        AfxThrowInvalidArgException();
        return null;
    }

    internal static unsafe void RemoveConnectionRange(ConnectionList* pThis, int nIndex, int nCount)
    {
        // end can overflow int, which is why it is also checked against nIndex and nCount below.
        int end = nIndex + nCount;
        if (nIndex >= 0 && nCount >= 0)
        {
            int size = *(int*)((byte*)pThis + 8);
            // The range must lie inside the array, and end must not have wrapped below either
            // operand.
            if (end <= size && end >= nIndex && end >= nCount)
            {
                // With size 10, nIndex 2 and nCount 3, end is 5, so 5 slots (20 bytes) move from
                // slot 5 down to slot 2 and the size becomes 7.
                int moveCount = size - end;
                if (moveCount != 0)
                {
                    uint bytes = (uint)(moveCount * 4);
                    int data = *(int*)((byte*)pThis + 4);
                    // A move is used because the source and destination ranges can overlap. The
                    // pointers removed are not released here.
                    MoveMemoryChecked((void*)(nIndex * 4 + data), bytes, (void*)(end * 4 + data), bytes);
                }

                *(int*)((byte*)pThis + 8) = *(int*)((byte*)pThis + 8) - nCount;
                return;
            }
        }

        AfxThrowInvalidArgException();
    }

    internal static unsafe void SerializeConnectionList(ConnectionList* pThis, CArchive* ar)
    {
        // Same direction rule as WriteBufferToArchive. When loading, the list is resized to the
        // stored count before the elements are read.
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            WriteArchiveCount(ar, (uint)(*(int*)((byte*)pThis + 8)));
        }
        else
        {
            uint count = ReadArchiveCount(ar);
            SetConnectionListSize(pThis, (int)count, -1);
        }

        // The data pointer and count are read after any resize, so loading fills the new storage.
        ArchiveConnectionElements(ar, (StudioOpc.IStudioOpcClientConnection**)(*(int*)((byte*)pThis + 4)), *(int*)((byte*)pThis + 8));
    }

    internal static unsafe void ArchiveConnectionElements(CArchive* ar, StudioOpc.IStudioOpcClientConnection** pElements, int nCount)
    {
        // A null array is allowed only with a count of zero.
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }

        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            StudioOpc.IStudioOpcClientConnection** current = pElements;
            while (remaining > 0u)
            {
                // Chunks are capped at 536870911 elements, so chunk × 4 is at most 2147483644
                // bytes and stays under int.MaxValue. The raw 4-byte pointer values are what get
                // written.
                uint chunk = remaining < 536870911u ? remaining : 536870911u;
                WriteToArchive(ar, (void*)current, chunk * 4u);
                remaining -= chunk;
                current += chunk;
            }
        }
        else
        {
            uint remaining = (uint)nCount;
            StudioOpc.IStudioOpcClientConnection** current = pElements;
            while (remaining > 0u)
            {
                uint chunk = remaining < 536870911u ? remaining : 536870911u;
                uint bytes = chunk * 4u;
                // A read that returns fewer bytes than requested raises an archive exception with
                // code 3.
                if (ReadFromArchive(ar, (void*)current, bytes) != bytes)
                {
                    AfxThrowArchiveException(3, 0);
                    break;
                }

                remaining -= chunk;
                current += chunk;
            }
        }
    }

    internal static unsafe void MoveMemoryChecked(void* _S1, uint _S1max, void* _S2, uint _N)
    {
        // memmove_s handles overlapping ranges, which RemoveConnectionRange depends on. The
        // results are mapped to exceptions the same way as in CopyMemoryChecked.
        int result = memmove_s(_S1, _S1max, _S2, _N);
        if (result == 0 || result == 80)
        {
            return;
        }

        if (result == 12)
        {
            AfxThrowMemoryException();
        }

        if (result == 22 || result == 34)
        {
            AfxThrowInvalidArgException();
        }

        AfxThrowInvalidArgException();
    }

    internal static unsafe int LockCriticalSectionWithTimeout(CCriticalSection* pSelf, uint dwTimeout)
    {
        // Enters through EnterCriticalSectionChecked and returns its result.
        return EnterCriticalSectionChecked(pSelf);
    }

    internal static unsafe int WaitSyncObjectStub(CSyncObject* pSelf, int t, int* p)
    {
        // Returns 1 without waiting.
        return 1;
    }

    internal static unsafe int InitCriticalSectionChecked(CCriticalSection* pSelf)
    {
        try
        {
            // The critical section structure starts at byte offset 8 of the object.
            InitializeCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)pSelf + 8));
        }
        catch when (-1073741801 == Marshal.GetExceptionCode())
        {
            // Only this one structured exception code becomes a return value of 0. Other
            // exceptions propagate, and success returns 1.
            return 0;
        }

        return 1;
    }

    internal static unsafe int ExitCriticalSectionSafe(CCriticalSection* pSelf)
    {
        // Leaves the section at offset 8. The calling thread must own it from an earlier enter.
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)pSelf + 8));
        return 1;
    }

    internal static unsafe int EnterCriticalSectionChecked(CCriticalSection* pSelf)
    {
        try
        {
            EnterCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)pSelf + 8));
        }
        catch when (-1073741801 == Marshal.GetExceptionCode())
        {
            // The same exception code that InitCriticalSectionChecked turns into 0 is raised here
            // as a memory exception.
            AfxThrowMemoryException();
        }

        return 1;
    }

    internal static unsafe int ReportSubAppNotSupported(HWND__* hwnd, char* pszSubAppName, char* pszSubIdList)
    {
        // Returns a fixed negative value, which as an HRESULT signals failure, and does not use
        // its arguments.
        return -2147467259;
    }

    internal static unsafe CRuntimeClass* GetOpcUaRuntimeClass()
    {
        // Returns the runtime class from GetObjectRuntimeClass.
        return GetObjectRuntimeClass();
    }

    internal static unsafe void BindBrowseTreeControl(COpcUaBrowseDlg* pThis, CDataExchange* pDX)
    {
        // Binds dialog control ID 1000 to the window object stored at byte offset 180 of the
        // dialog.
        DDX_Control(pDX, 1000, (CWnd*)((byte*)pThis + 180));
    }

    internal static unsafe AFX_MSGMAP* GetBrowseDlgMessageMap(COpcUaBrowseDlg* pThis)
    {
        // Returns the message map held by GetBrowseDlgMessageMapEntries.
        return GetBrowseDlgMessageMapEntries();
    }

    internal static unsafe void OnBrowseDlgNotify(COpcUaBrowseDlg* pThis, tagNMHDR* pNMHDR, int* pResult)
    {
        // Handles the notification the same way as the OK command, then sets the result to 0.
        OnBrowseDlgOk(pThis);
        *pResult = 0;
    }

    internal static unsafe void ReleaseStdStorage(StdStorage* pThis)
    {
        // Deletes the object whose pointer is in the first field. The field itself keeps its old
        // value.
        @delete((void*)(*(int*)pThis));
    }
}
