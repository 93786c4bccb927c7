/*
 * Program acts as the host of the OPC XML-DA client: it takes the client's callbacks, records the
 * connection and read status codes and counts data changes. Main walks the client through
 * configuration, a group of three items, subscription, reads and writes, loss and return of the
 * connection, browsing, and teardown against a simulated server, printing each result. Its steps
 * wait on the fields the callbacks set, so each one goes ahead only after the callbacks it needs
 * have arrived, or after WaitFor gives up. Dialogs the client opens are answered through
 * WhenDialogOpens.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using StudioOpcManaged;
using StudioOpcManaged.XmlClient;
using xmldanet;

// Plays the native OPC driver's part: drives every job of the OPC XML-DA client plug-in against
// the stand-in server at http://localhost/xmlda and prints each callback. Run it under Xvfb.
class Program : IStudioOpcClientCallBacks
{
    const string Url = "http://localhost/xmlda";
    /// <summary>
    /// These are set by the callbacks and polled by Main through WaitFor.
    /// </summary>
    int _connectionStatus, _readStatus, _dataChanges;

    public void Trace(string message) => Print("Trace: " + message);

    public void OnUpdateStatus(int group, StatusType type, IStudioOpcStatus status)
    {
        if (type == StatusType.eConnectionStatus) _connectionStatus = status.StatusCode;
        if (type == StatusType.eReadStatus) _readStatus = status.StatusCode;
        Print($"Status of group {group}: {type} {status.StatusCode} {status.StatusText}");
    }

    public void OnDataChange(int group, int item, OpcValue value)
    {
        Interlocked.Increment(ref _dataChanges);
        // Array values print as their comma-joined elements; for example, an int[] {1, 2} prints
        // "1,2".
        object shown = value.Value is Array ? string.Join(",", ((Array)value.Value).Cast<object>()) : value.Value;
        Print($"Data of group {group} item {item}: {shown} (quality 0x{value.StatusCode:X})");
    }

    public void OnCompleteRead(int group) => Print($"Read of group {group} complete");
    public void OnCompleteWrite(int group) => Print($"Write of group {group} complete");

    static void Print(string line)
    {
        lock (typeof(Program)) Console.WriteLine(line);
    }

    static void WaitFor(Func<bool> condition)
    {
        // Polls at most 200 times at 50 ms, about ten seconds. It then returns whether or not the
        // condition holds, so a timeout does not stop Main.
        for (int i = 0; i < 200 && !condition(); i++)
            Thread.Sleep(50);
    }

    /// <summary>
    /// Answers the next dialog that opens: a timer finds it and does what a user would.
    /// </summary>
    static void WhenDialogOpens(Action<Form> answer)
    {
        // A Windows Forms timer ticks only while a message loop runs on this thread, as one does
        // inside a modal dialog. So the answer runs while the client's call is still waiting on
        // that dialog.
        var timer = new System.Windows.Forms.Timer { Interval = 300 };
        timer.Tick += (s, e) =>
        {
            Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
            if (form == null) return;
            // The timer stops at the first modal form it finds, so each call answers one dialog.
            timer.Stop();
            Print($"Dialog '{form.Text}' open with {form.Controls.Count} controls");
            answer(form);
        };
        timer.Start();
    }

    [STAThread]
    static void Main()
    {
        var host = new Program();
        var client = new StudioXmlOpcClient();
        string dir = Path.Combine(Path.GetTempPath(), "OpcXmlHost") + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(dir);
        new OpcConfig().SaveServer(dir, "Conn1", new Connection { ConnectionName = "Conn1", HostName = "localhost", ServerUrl = Url, SubscriptionPingRate = "2000" });
        Print("GetServerList: " + client.GetServerList(dir));
        // This is set up before ConfigServer, whose dialog is then accepted as shown.
        WhenDialogOpens(form => ((Button)form.AcceptButton).PerformClick());
        Print("ConfigServer: " + client.ConfigServer(null, dir, "Conn1"));
        Print("SetConfig: " + client.SetConfig(dir, "Conn1", host));

        Print("AddGroup: " + client.AddGroup(0, 3, false, ""));
        Print("SetItem: " + client.SetItem(0, 0, "Dev/Int1", "", true) + " " + client.SetItem(0, 1, "Dev/Arr", "2", true) + " " + client.SetItem(0, 2, "Dev/Flag", "", true));
        Print("EnableGroup: " + client.EnableGroup(0, true));
        // The subscription is set only after a connection status of 1 has been reported.
        WaitFor(() => host._connectionStatus == 1);
        Print("SetSubscription: " + client.SetSubscription(0, true, 500, 0));
        // After at least three data changes, Dev/Int1 is set to 6 on the simulated server, and a
        // fourth change is awaited.
        WaitFor(() => host._dataChanges >= 3);
        Simulation.Get(Url).Set("Dev/Int1", 6);
        WaitFor(() => host._dataChanges >= 4);

        IStudioOpcStatus read = client.Read(0, 50, 0, false);
        Print($"Read: {read.StatusCode} {read.StatusText}");
        read = client.Read(0, 50, 0, true);
        Print($"Read (asynchronous): {read.StatusCode} {read.StatusText}");
        Thread.Sleep(500);
        // Writes 42 to item 0 (Dev/Int1) and 7 to item 1 (Dev/Arr). The next line reads the
        // simulation's values back.
        IStudioOpcStatus written = client.Write(0, 50, new[] { 0, 1 }, new[] { new OpcValue { Value = 42 }, new OpcValue { Value = 7 } }, false);
        Print($"Write: {written.StatusCode} {written.StatusText}");
        Print("Stand-in now holds Dev/Int1 = " + Simulation.Get(Url).Find("Dev/Int1").Value + ", Dev/Arr = " + string.Join(",", (int[])Simulation.Get(Url).Find("Dev/Arr").Value));
        // Item 2 is Dev/Flag, so this prints the status the client gives for a write to a
        // read-only item.
        written = client.Write(0, 50, new[] { 2 }, new[] { new OpcValue { Value = false } }, false);
        Print($"Write to the read-only Dev/Flag: {written.StatusCode} {written.StatusText}");

        Print("SetActive: " + client.SetActive(0, new[] { 2 }, new[] { false }));
        Simulation server = Simulation.Get(Url);
        // Suspending the server, then removing it from the simulation and restoring it, moves the
        // connection status to 4, then below 0, then back to 1. Each step is awaited.
        server.State = xmldanet.xmlda.serverState.suspended;
        Print("CheckConnectionState: " + client.CheckConnectionState());
        WaitFor(() => host._connectionStatus == 4);
        Simulation.Remove(Url);
        client.CheckConnectionState();
        WaitFor(() => host._connectionStatus < 0);
        server.State = xmldanet.xmlda.serverState.running;
        Simulation.Restore(Url, server);
        WaitFor(() => host._connectionStatus == 1);

        string path = "", nodeId = "";
        WhenDialogOpens(form =>
        {
            var tree = form.Controls.OfType<TreeView>().Single();
            // The first top-level node is chosen as the branch.
            tree.SelectedNode = tree.Nodes[0];
            ((Button)form.AcceptButton).PerformClick();
        });
        // path and nodeId are passed by ref and filled in by the accepted dialog. The branch path
        // from this call is the starting value for the next one.
        Print($"Browse for a branch: {client.Browse(null, "", ref path, ref nodeId, true)} -> {path}");
        WhenDialogOpens(form =>
        {
            var items = form.Controls.OfType<ListBox>().Single();
            // Selects the item Arr and types 2 in the dialog's text box. Single throws if the
            // dialog has no list box or text box, or more than one.
            items.SelectedIndex = items.Items.IndexOf("Arr");
            form.Controls.OfType<TextBox>().Single().Text = "2";
            ((Button)form.AcceptButton).PerformClick();
        });
        Print($"Browse for an item: {client.Browse(null, "", ref path, ref nodeId, false)} -> {path} [{nodeId}]");

        Print("RemoveGroup: " + client.RemoveGroup(0));
        // Waits until the simulated server holds no subscriptions after the group is removed, then
        // prints the count.
        WaitFor(() => Simulation.Get(Url).SubscriptionCount == 0);
        Print("Subscriptions left on the server: " + Simulation.Get(Url).SubscriptionCount);
        client.Clear();
        Print("DeleteServer: " + client.DeleteServer(dir, "Conn1"));
        // The quotes make an empty list after DeleteServer show as ''.
        Print("GetServerList: '" + client.GetServerList(dir) + "'");
    }
}
