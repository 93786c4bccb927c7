/*
 * Drives StudioXmlOpcClient through IStudioOpcClientConnection the way the native driver does.
 * Each test instance gets a Simulation server under a fresh URL and a connection file in a fresh
 * temp folder. Host records every callback as a string, and keeps data changes also as item, value
 * and quality. Because many jobs finish on other threads, tests poll such conditions with WaitFor.
 * Dialogs are answered by a WinForms timer started before the call that opens them. The last test
 * reaches the client through the ATL exports with a hand-built callbacks table.
 */
extern alias atl;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using StudioOpcManaged;
using StudioOpcManaged.XmlClient;
using xmldanet;
using Xunit;
using static Program.Tests.ToolkitTests;
using AtlModule = atl::Module1;

namespace Program.Tests
{
    /// <summary>
    /// The OPC XML-DA client's jobs, driven as the native driver drives them, against in-memory
    /// stand-in servers (one URL per test). WinForms needs a display: run under Xvfb.
    /// </summary>
    [Collection("Opc")]
    public class OpcTests : IDisposable
    {
        /// <summary>
        /// The driver's sink: every callback, in order.
        /// </summary>
        internal class Host : IStudioOpcClientCallBacks
        {
            public readonly List<string> Events = new List<string>();
            public readonly List<(int Item, object Value, uint Quality)> Data = new List<(int, object, uint)>();
            /// <summary>
            /// Holds the last connection status code. It is int.MinValue until the first
            /// eConnectionStatus, so a wait for 1, -1 or 4 cannot pass before any report.
            /// </summary>
            public int Connection = int.MinValue;

            /// <summary>
            /// One lock on Events guards both lists, since callbacks may arrive on other threads
            /// while the test reads them.
            /// </summary>
            void Add(string e) { lock (Events) Events.Add(e); }
            public bool Has(string e) { lock (Events) return Events.Contains(e); }
            public bool Any(Func<string, bool> match) { lock (Events) return Events.Any(match); }
            /// <summary>
            /// Gives the latest value reported for an item index in any group, or null when there
            /// is none (the default tuple's Value).
            /// </summary>
            public object Last(int item) { lock (Events) return Data.LastOrDefault(d => d.Item == item).Value; }

            public void Trace(string message) => Add("trace " + message);
            public void OnUpdateStatus(int group, StatusType type, IStudioOpcStatus status)
            {
                // Only connection statuses update Connection. Every status is also logged as type
                // and code, for example "eReadStatus 1".
                if (type == StatusType.eConnectionStatus) Connection = status.StatusCode;
                Add($"{type} {status.StatusCode}");
            }
            public void OnDataChange(int group, int item, OpcValue value)
            {
                // Appended under the Events lock, so Last and Data queries never see a half-added
                // entry.
                lock (Events) Data.Add((item, value.Value, value.StatusCode));
                Add($"data {item}");
            }
            public void OnCompleteRead(int group) => Add("read complete");
            public void OnCompleteWrite(int group) => Add("write complete");
        }

        /// <summary>
        /// The trailing separator matters: the test joins file names straight onto the folder, as
        /// in _dir + OpcConfig.FileName.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        /// <summary>
        /// A fresh URL gives each test its own server, since Simulation keeps its servers in one
        /// static table keyed by URL.
        /// </summary>
        readonly string _url = "http://localhost/" + Guid.NewGuid().ToString("N");
        readonly Simulation _server;
        readonly Host _host = new Host();
        readonly IStudioOpcClientConnection _client = new StudioXmlOpcClient();

        public OpcTests()
        {
            Directory.CreateDirectory(_dir);
            // Get creates the server on first use. The tests rely on these seeds: element 2 of
            // {1,2,3,4} is 3, and Flag refuses writes.
            _server = Simulation.Get(_url);
            _server.Add("Dev/Int1", 5);
            _server.Add("Dev/Arr", new[] { 1, 2, 3, 4 });
            _server.Add("Dev/Flag", true, readOnly: true);
            new OpcConfig().SaveServer(_dir, null, new Connection { ConnectionName = "Conn1", HostName = "localhost", ServerUrl = _url, SubscriptionPingRate = "2000" });
        }

        public void Dispose()
        {
            _client.Clear();
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Group 0 with Int1, element 2 of Arr and Flag, enabled and connected.
        /// </summary>
        void Connect()
        {
            // The HOST\ prefix before the connection name is accepted here and in DeleteServer,
            // while other tests pass the bare name.
            Assert.True(_client.SetConfig(_dir, "HOST\\Conn1", _host));
            Assert.True(_client.AddGroup(0, 3, false, "Dev"));
            Assert.True(_client.SetItem(0, 0, "Dev/Int1", "", true));
            // Node id "2" selects element 2, zero-based, so slot 1 reports 3. An empty or null
            // node id takes the whole item.
            Assert.True(_client.SetItem(0, 1, "Dev/Arr", "2", true));
            Assert.True(_client.SetItem(0, 2, "Dev/Flag", null, true));
            Assert.True(_client.EnableGroup(0, true));
            // Enabling connects in the background, so this blocks until Host has seen connection
            // status 1.
            WaitFor(() => _host.Connection == 1);
        }

        static void WhenDialogOpens(Action<Form> answer)
        {
            // A WinForms timer ticks on this thread's message loop, which the modal dialog's own
            // loop pumps. The answer therefore runs while ShowDialog blocks, as long as the timer
            // is started before that call.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (form == null) return;
                timer.Stop();
                answer(form);
            };
            timer.Start();
        }

        [Fact]
        public void ConnectionsAreConfiguredListedAndDeleted()
        {
            // A folder with no configuration lists nothing rather than failing.
            Assert.Equal("", _client.GetServerList(_dir + "none" + Path.DirectorySeparatorChar));
            WhenDialogOpens(form =>
            {
                var dialog = (ConnectionForm)form;
                dialog.NameBox.Text = "Conn2";
                dialog.UrlBox.Text = "http://localhost/other";
                dialog.UserBox.Text = "operator";
                dialog.PasswordBox.Text = "secret";
                ((Button)dialog.AcceptButton).PerformClick();
            });
            // An empty name opens the dialog for a new connection, and accepting it saves Conn2
            // beside Conn1.
            Assert.True(_client.ConfigServer(null, _dir, ""));
            Assert.Equal("Conn1;Conn2", _client.GetServerList(_dir));
            string file = File.ReadAllText(_dir + OpcConfig.FileName);
            // The password is stored encrypted: the plain text is absent from the file, yet
            // ConnectionForm.Decrypt of the stored value returns it.
            Assert.DoesNotContain("secret", file);
            Connection conn2 = new OpcConfig().GetOpcConfig(_dir, "Conn2");
            Assert.Equal("secret", ConnectionForm.Decrypt(conn2.PassWord));

            WhenDialogOpens(form =>
            {
                Assert.Equal("operator", ((ConnectionForm)form).UserBox.Text);
                ((Button)form.CancelButton).PerformClick();
            });
            // Naming an existing connection opens its dialog filled in, and cancelling still
            // returns true.
            Assert.True(_client.ConfigServer(null, _dir, "Conn2"));

            Assert.False(_client.SetConfig(_dir, "Unknown", _host));
            // An unknown connection is reported both by false and by a Host trace.
            Assert.True(_host.Any(e => e.StartsWith("trace Unknown: configuration error")));
            Assert.False(_client.DeleteServer(_dir, "Unknown"));
            Assert.True(_client.DeleteServer(_dir, "HOST\\Conn2"));
            // Deleting from a folder with no configuration fails, even for a name that exists
            // elsewhere.
            Assert.False(_client.DeleteServer(_dir + "none" + Path.DirectorySeparatorChar, "Conn1"));
            Assert.Equal("Conn1", _client.GetServerList(_dir));
        }

        [Fact]
        public void GroupCallsCheckTheirGroupAndItem()
        {
            // Group 5 is never added, so every call on it fails: the boolean calls give false and
            // the status calls give code -1.
            Assert.True(_client.SetConfig(_dir, "Conn1", _host));
            Assert.False(_client.SetItem(5, 0, "Dev/Int1", "", true));
            Assert.False(_client.EnableGroup(5, true));
            Assert.False(_client.SetSubscription(5, true, 500));
            Assert.False(_client.SetActive(5, new[] { 0 }, new[] { true }));
            Assert.False(_client.RemoveGroup(5));
            Assert.Equal(-1, _client.Read(5, 10, 0, false).StatusCode);
            Assert.Equal(-1, _client.Write(5, 10, new[] { 0 }, new[] { new OpcValue() }, false).StatusCode);

            Assert.True(_client.AddGroup(0, 2, false, ""));
            Assert.False(_client.AddGroup(0, 2, false, ""));
            // Group 0 here has no items set and is not enabled. Its read gives code 0, which is
            // also reported to Host as eReadStatus 0.
            Assert.Equal(0, _client.Read(0, 10, 0, false).StatusCode);
            Assert.True(_host.Has("eReadStatus 0"));
            // Gives code -1 even with empty arrays.
            Assert.Equal(-1, _client.TranslateBrowsePathsToNodeIds("", 10, new string[0], new string[0]).StatusCode);
            _client.RetryFailedItems();
            Assert.True(_client.RemoveGroup(0));
        }

        [Fact]
        public void SubscriptionReportsValuesAndTheirChanges()
        {
            Connect();
            // A slot left unset by a bad node id is left out of its group's subscription.
            Assert.True(_client.AddGroup(1, 3, false, ""));
            // With slot 0 refused and slot 1 never set, group 1 subscribes only to Flag in slot 2.
            Assert.False(_client.SetItem(1, 0, "Dev/Int1", "x", true));
            Assert.True(_client.SetItem(1, 2, "Dev/Flag", "", true));
            _client.EnableGroup(1, true);
            // Each group gets its own server subscription, which is why the count below is 2.
            Assert.True(_client.SetSubscription(1, true, 200));
            Assert.True(_client.SetSubscription(0, true, 200));
            // Waiting for eReadStatus 1 and a value at index 1 lets both groups deliver their
            // first values before they are checked.
            WaitFor(() => _host.Has("eReadStatus 1") && _host.Last(1) != null);
            Assert.Equal((5, 3, true), (_host.Last(0), _host.Last(1), _host.Last(2)));
            // A change made only on the server must reach Host through a later polled refresh.
            _server.Set("Dev/Int1", 8);
            WaitFor(() => Equals(_host.Last(0), 8));
            Assert.Equal(2, _server.SubscriptionCount);

            lock (_host.Events) _host.Events.Clear();
            // Deactivating Flag changes group 0's item set, and the resubscription must still
            // succeed and report eReadStatus 1.
            Assert.True(_client.SetActive(0, new[] { 2 }, new[] { false }));
            Assert.True(_client.SetSubscription(0, true, 200));
            WaitFor(() => _host.Has("eReadStatus 1"));
            Assert.True(_client.RemoveGroup(0));
            Assert.True(_client.RemoveGroup(1));
            // Removing both groups must end both server subscriptions. The count is polled because
            // the drop may come after RemoveGroup returns.
            WaitFor(() => _server.SubscriptionCount == 0);
        }

        [Fact]
        public void ReadsReturnTheirStatusAndWaitTheirTurn()
        {
            Connect();
            // A synchronous read (last argument false) reports its values and read complete before
            // it returns, which the next asserts rely on.
            IStudioOpcStatus status = _client.Read(0, 2, 0, false);
            Assert.Equal(1, status.StatusCode);
            Assert.True(_host.Has("read complete"));
            Assert.Equal((5, 3, true), (_host.Last(0), _host.Last(1), _host.Last(2)));
            Assert.True(_client.AddGroup(1, 2, false, ""));
            _client.SetItem(1, 0, "Dev/Missing", "", true);
            _client.SetItem(1, 1, "Dev/Int1", "", true);
            _client.EnableGroup(1, true);
            // With one of two items missing the read gives code 2, and the missing item is still
            // delivered, with a null value and quality 0.
            Assert.Equal(2, _client.Read(1, 10, 0, false).StatusCode);
            lock (_host.Events)
                Assert.Contains(_host.Data, d => d.Item == 0 && d.Value == null && d.Quality == 0);

            _server.State = xmldanet.xmlda.serverState.suspended;
            // The suspended state is picked up on this check, and the test expects connection code
            // 4 for it.
            _client.CheckConnectionState();
            WaitFor(() => _host.Connection == 4);
            // Runs on a task with a 5-second limit: while not connected, synchronous reads and
            // writes must fail at once with Not connected rather than block.
            var sync = System.Threading.Tasks.Task.Run(() => (_client.Read(0, 10, 0, false).StatusText,
                _client.Write(0, 10, new[] { 0 }, new[] { new OpcValue { Value = 1 } }, false).StatusText));
            Assert.True(sync.Wait(5000));
            Assert.Equal(("Not connected", "Not connected"), sync.Result);
            // An asynchronous read (last argument true) is accepted with code 0 even while not
            // connected. A second one while it is pending answers Reading and reports eReadStatus
            // 0.
            Assert.Equal(0, _client.Read(0, 10, 0, true).StatusCode);
            lock (_host.Events) _host.Events.Clear();
            Assert.Equal("Reading", _client.Read(0, 10, 0, true).StatusText);
            Assert.True(_host.Has("eReadStatus 0"));
            _server.State = xmldanet.xmlda.serverState.running;
            // Once the server runs again, the pending read goes out and completes.
            _client.CheckConnectionState();
            WaitFor(() => _host.Has("read complete"));
        }

        [Fact]
        public void WritesConvertValuesAndMergeArrayElements()
        {
            Connect();
            _client.Read(0, 10, 0, false);
            // The string "42" is stored as int 42. The 7.0 replaces only element 2 of Arr, keeping
            // the rest, so {1,2,3,4} becomes {1,2,7,4}.
            IStudioOpcStatus status = _client.Write(0, 3, new[] { 0, 1 }, new[] { new OpcValue { Value = "42" }, new OpcValue { Value = 7.0 } }, false);
            Assert.Equal(1, status.StatusCode);
            WaitFor(() => _host.Has("write complete"));
            Assert.Equal(42, _server.Find("Dev/Int1").Value);
            Assert.Equal(new[] { 1, 2, 7, 4 }, _server.Find("Dev/Arr").Value);

            // Flag is read-only: the synchronous write gives -1 and leaves true, and the same
            // write made asynchronously reports E_READONLY in a trace.
            status = _client.Write(0, 10, new[] { 2 }, new[] { new OpcValue { Value = false } }, false);
            Assert.Equal(-1, status.StatusCode);
            Assert.Equal(true, _server.Find("Dev/Flag").Value);
            lock (_host.Events) _host.Events.Clear();
            _client.Write(0, 10, new[] { 2 }, new[] { new OpcValue { Value = false } }, true);
            WaitFor(() => _host.Any(e => e.Contains("Dev/Flag") && e.Contains("E_READONLY")));
            // Twenty back-to-back writes must each land before their call returns.
            for (int i = 0; i < 20; i++)
            {
                Assert.Equal(1, _client.Write(0, 10, new[] { 0 }, new[] { new OpcValue { Value = i } }, false).StatusCode);
                Assert.Equal(i, _server.Find("Dev/Int1").Value);
            }
            // The write's preparation reads trace their failures rather than throw.
            var group = new StudioOpcXmlGroup(0, 1, false, "");
            group.SetItem(0, "Dev/Arr", "2", true);
            // No server is registered at this URL, so every call through this proxy fails to
            // connect.
            var unreachable = new XmlServer("http://localhost/none");
            Assert.True(group.ReadArrays(unreachable, null));
            group.RetrieveItemTypes(unreachable, null, 0, 1, 0, false);
        }

        [Fact]
        public void MixedWritesReportEachItemsOwnReply()
        {
            Connect();
            Assert.True(_client.AddGroup(1, 3, false, ""));
            _client.SetItem(1, 0, "Dev/Int1", "", true);
            _client.SetItem(1, 1, "Dev/Missing", "", true);
            _client.SetItem(1, 2, "Dev/Flag", "", true);
            _client.EnableGroup(1, true);
            OpcValue[] values = { new OpcValue { Value = 9 }, new OpcValue { Value = 1 }, new OpcValue { Value = false } };
            // One item written, one unknown and one read-only give code 2. Int1 is still written,
            // and Flag's own result is traced.
            Assert.Equal(2, _client.Write(1, 3, new[] { 0, 1, 2 }, values, false).StatusCode);
            Assert.Equal(9, _server.Find("Dev/Int1").Value);
            Assert.True(_host.Any(e => e.Contains("Dev/Flag") && e.Contains("E_READONLY")));
        }

        [Fact]
        public void UnreachableServersAreReportedAndReconnected()
        {
            Connect();
            // With the server off its URL, the next check fails to connect and reports -1.
            Simulation.Remove(_url);
            _client.CheckConnectionState();
            WaitFor(() => _host.Connection == -1);
            // Nothing is called after the restore: the client reconnects by itself and reports 1.
            Simulation.Restore(_url, _server);
            WaitFor(() => _host.Connection == 1);

            // The server now requires credentials that Conn1 was saved without, so the next check
            // gets a 401 reply, traced with its text.
            _server.Credentials = new System.Net.NetworkCredential("operator", "secret");
            _client.CheckConnectionState();
            WaitFor(() => _host.Connection == -1);
            Assert.True(_host.Any(e => e.Contains("(401) Unauthorized")));
        }

        [Fact]
        public void BrowseDialogsPickABranchAndAnArrayElement()
        {
            Assert.True(_client.SetConfig(_dir, "Conn1", _host));
            string path = "Dev", nodeId = "";
            // The branch dialog opens with the branch named by path already selected.
            WhenDialogOpens(form =>
            {
                var tree = ((browseLst)form).Tree;
                Assert.Equal("Dev", tree.SelectedNode.Text);
                ((Button)form.AcceptButton).PerformClick();
            });
            // Last argument true browses branches, and accepting returns the branch as both path
            // and node id.
            Assert.True(_client.Browse(null, "", ref path, ref nodeId, true));
            Assert.Equal(("Dev", "Dev"), (path, nodeId));

            WhenDialogOpens(form =>
            {
                var dialog = (browseItemLst)form;
                // Index 1 of Dev's item list is Dev/Arr, and the Index box's 2 comes back as the
                // node id.
                dialog.Items.SelectedIndex = 1;
                dialog.Index.Text = "2";
                ((Button)form.AcceptButton).PerformClick();
            });
            Assert.True(_client.Browse(null, "", ref path, ref nodeId, false));
            Assert.Equal(("Dev/Arr", "2"), (path, nodeId));

            WhenDialogOpens(form => ((Button)form.CancelButton).PerformClick());
            Assert.False(_client.Browse(null, "", ref path, ref nodeId, false));
        }

        /// <summary>
        /// The native driver's calls, through ATL's CStudioManagedServer into this client, and its
        /// results back through CStudioManagedCallBacks to the native callbacks table.
        /// </summary>
        [Fact]
        public unsafe void NativeDriverReachesTheClientThroughTheBridge()
        {
            var calls = new List<string>();
            var table = new Delegate[]
            {
                new atl::CStudioManagedCallBacks.TraceCallBack((s, m) => { }),
                new atl::CStudioManagedCallBacks.UpdateStatusCallBack((s, g, t, c, x) => { lock (calls) calls.Add($"{t} {c}"); }),
                new atl::CStudioManagedCallBacks.DataChangeCallBack((s, g, i, v) => { lock (calls) calls.Add($"data {i} {((OpcValue)GCHandle.FromIntPtr(v).Target).Value}"); }),
                new atl::CStudioManagedCallBacks.CompleteCallBack((s, g) => { lock (calls) calls.Add("read complete"); }),
                new atl::CStudioManagedCallBacks.CompleteCallBack((s, g) => { }),
            };
            // native holds a pointer to the five entries and its address is passed as the
            // callbacks object, the same layout as a native object's table pointer. The stack
            // buffer lives until the method returns.
            IntPtr* entries = stackalloc IntPtr[5];
            for (int i = 0; i < 5; i++)
                entries[i] = Marshal.GetFunctionPointerForDelegate(table[i]);
            IntPtr native = (IntPtr)entries;

            // GCHandles go into the bridge's block as 32-bit values at offsets 4, 12 and 32.
            // handles[0] carries the client, and the one at offset 12 holds the read's status
            // afterwards.
            byte* server = (byte*)Marshal.AllocHGlobal(64);
            var handles = new[] { GCHandle.Alloc(_client), GCHandle.Alloc(null), GCHandle.Alloc(null) };
            *(int*)(server + 4) = (int)GCHandle.ToIntPtr(handles[0]);
            *(int*)(server + 12) = (int)GCHandle.ToIntPtr(handles[1]);
            *(int*)(server + 32) = (int)GCHandle.ToIntPtr(handles[2]);
            var bridge = (atl::CStudioManagedServer*)server;
            // fixed pins the strings, so the bridge gets stable char pointers throughout the
            // calls.
            fixed (char* dir = _dir, name = "Conn1", start = "", item = "Dev/Int1", none = "")
            {
                // Results cross the bridge as ints, with 1 for success.
                Assert.Equal(1, AtlModule.SetServerConfig(bridge, dir, name, (atl::StudioOpc.IStudioOpcClientCallBacks*)&native));
                Assert.Equal(1, AtlModule.AddGroupToServer(bridge, 0, 1, 0, start, 0));
                Assert.Equal(1, AtlModule.SetGroupItem(bridge, 0, 0, item, none, 1));
                Assert.Equal(1, AtlModule.EnableGroup(bridge, 0, 1));
                WaitFor(() => { lock (calls) return calls.Contains("eConnectionStatus 1"); });
                var status = AtlModule.ReadGroupStatus(bridge, 0, 10, 0, 0);
                Assert.Equal(1, AtlModule.IsStatusGood((atl::CStudioManagedStatus*)status));
                Assert.Equal(1, ((IStudioOpcStatus)handles[1].Target).StatusCode);
                Assert.Equal(1, AtlModule.RemoveGroup(bridge, 0));
            }
            lock (calls)
                Assert.Equal(new[] { "data 0 5", "eReadStatus 1", "read complete" }, calls.SkipWhile(c => !c.StartsWith("data")).Take(3));
            GC.KeepAlive(table);
            foreach (GCHandle handle in handles)
                handle.Free();
            Marshal.FreeHGlobal((IntPtr)server);
        }
    }
}
