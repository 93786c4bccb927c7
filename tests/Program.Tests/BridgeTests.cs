/*
 * Checks the ATL bridge from the managed side. The first test builds CStudioManagedCallBacks over
 * a hand-made native object whose table holds function pointers for managed delegates, so each
 * forwarded callback comes back into the test with its arguments. The second test drives Module1
 * through start-up, exit-handler registration, two extra _atexit_m entries and the domain-unload
 * path that runs them.
 */
extern alias atl;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using StudioOpcManaged;
using Xunit;
using CallBacks = atl::CStudioManagedCallBacks;
using AtlModule = atl::Module1;
using NativeCallBacks = atl::StudioOpc.IStudioOpcClientCallBacks;

namespace Program.Tests
{
    /// <summary>
    /// ATL: the callbacks forwarded to the native driver's callbacks object, and the module's
    /// start-up and exit lists.
    /// </summary>
    [Collection("Module")]
    public unsafe class BridgeTests
    {
        class Status : IStudioOpcStatus
        {
            public bool IsBad => StatusCode < 0;
            public int StatusCode { get; set; }
            public string StatusText { get; set; }
        }

        /// <summary>
        /// A native callbacks object: its first field points to the table of the delegates' entry
        /// points, in the interface's member order.
        /// </summary>
        static NativeCallBacks* NativeObject(params Delegate[] table)
        {
            IntPtr* entries = (IntPtr*)Marshal.AllocHGlobal(table.Length * IntPtr.Size);
            for (int i = 0; i < table.Length; i++)
                entries[i] = Marshal.GetFunctionPointerForDelegate(table[i]);
            IntPtr* self = (IntPtr*)Marshal.AllocHGlobal(IntPtr.Size);
            *self = (IntPtr)entries;
            return (NativeCallBacks*)self;
        }

        [Fact]
        public void CallBacksAreForwardedThroughTheNativeTable()
        {
            var calls = new List<string>();
            // self is null until the object exists, and the trace lambda reads it only when
            // called, so "True" proves the callbacks object passes its own native pointer back as
            // the first argument.
            NativeCallBacks* self = null;
            // The delegates go in the interface's member order: trace, status, data change, read
            // complete, write complete. The data-change value arrives as a GCHandle pointer to the
            // OpcValue.
            var table = new Delegate[]
            {
                new CallBacks.TraceCallBack((s, message) => calls.Add((s == self) + " trace " + message)),
                new CallBacks.UpdateStatusCallBack((s, group, type, code, text) => calls.Add($"status {group} {type} {code} {text}")),
                new CallBacks.DataChangeCallBack((s, group, item, value) => calls.Add($"data {group} {item} {((OpcValue)GCHandle.FromIntPtr(value).Target).Value}")),
                new CallBacks.CompleteCallBack((s, group) => calls.Add($"read {group}")),
                new CallBacks.CompleteCallBack((s, group) => calls.Add($"write {group}")),
            };
            self = NativeObject(table);
            IStudioOpcClientCallBacks callBacks = new CallBacks(self);
            callBacks.Trace("connecting");
            callBacks.OnUpdateStatus(2, StatusType.eReadStatus, new Status { StatusCode = -1, StatusText = "Read failed" });
            callBacks.OnDataChange(2, 5, new OpcValue { Value = 42 });
            callBacks.OnCompleteRead(2);
            callBacks.OnCompleteWrite(3);
            Assert.Equal(new[] { "True trace connecting", "status 2 eReadStatus -1 Read failed", "data 2 5 42", "read 2", "write 3" }, calls);
            // Keeps the delegates reachable until every call is done, so their function pointers
            // stay valid.
            GC.KeepAlive(table);
        }

        static readonly List<int> ran = new List<int>();
        static void First() => ran.Add(1);
        static void Second() => ran.Add(2);

        [Fact]
        public void ModuleStartsRegistersItsHandlersAndRunsThemAtUnload()
        {
            // A raw 4-byte block serves as the LanguageSupport instance that AllocateNativeHandle
            // fills and FreeNativeHandle releases.
            IntPtr slot = Marshal.AllocHGlobal(4);
            var pThis = (atl::CrtImplementationDetails.LanguageSupport*)slot;
            AtlModule.AllocateNativeHandle(pThis);
            AtlModule.RunModuleWithLifetime(pThis);
            Assert.True(AtlModule.moduleInitialized);
            AtlModule.RegisterRawDllMainDetach();
            AtlModule.RegisterExitCleanup();
            // Calls every static non-public method whose name starts with RegisterExitHandler, so
            // handlers added to the module later are covered too.
            foreach (var register in typeof(AtlModule).GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
                if (register.Name.StartsWith("RegisterExitHandler"))
                    register.Invoke(null, null);
            ran.Clear();
            Assert.Equal(0, AtlModule._atexit_m(&First));
            AtlModule._atexit_m(&Second);
            // Pins the table's used length, in pointers, and its capacity.
            Assert.Equal(56, (int)((IntPtr*)AtlModule.onExitTableEnd - (IntPtr*)AtlModule.onExitTableBegin));
            Assert.Equal(64u, AtlModule.onExitTableSize);

            AtlModule.OnAppDomainUnload(null, EventArgs.Empty);
            // Unload runs the exit table last-in first-out, so Second (2) runs before First (1).
            Assert.Equal(new[] { 2, 1 }, ran);
            Assert.False(AtlModule.moduleInitialized);
            Assert.True(AtlModule.onExitTableBegin == null);
            AtlModule.FreeNativeHandle(pThis);
            Marshal.FreeHGlobal(slot);
            AtlModule.ResetExitGuard();
        }
    }
}
