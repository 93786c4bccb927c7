/*
 * Implements an OPC XML-DA client connection behind IStudioOpcClientConnection. Callers add groups
 * to _groups under its lock and enable them, and enabling the first group starts a background
 * worker that connects to the configured server URL, checks server status, polls subscriptions and
 * runs the read and write requests parked on each group. On each pass the worker copies _groups
 * into _groupsThread under the lock, so the rest of the pass iterates that snapshot without
 * holding the lock. SetConfig must run first, because it loads the connection settings and the
 * callback sink that the worker, Browse and tracing all read. Synchronous Read and Write block
 * until the worker completes the request, and the worker tears down the connection and exits once
 * no group is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace StudioOpcManaged.XmlClient
{
    public class StudioXmlOpcClient : IStudioOpcClientConnection
    {
        /// <summary>
        /// Reads and deletes server entries in the configuration store for GetServerList,
        /// DeleteServer and SetConfig.
        /// </summary>
        private readonly OpcConfig _opcConfig = new OpcConfig();
        private readonly Control _control = new Control();
        /// <summary>
        /// Set by SetConfig. Trace and OnUpdateStatus skip it when null, but GetStatus and the
        /// group methods receive it directly, so it must be set before any group is enabled.
        /// </summary>
        private IStudioOpcClientCallBacks _callBacks = null;
        /// <summary>
        /// Connection settings loaded by SetConfig. It is null until then, and the worker, Browse
        /// and every trace message read its fields.
        /// </summary>
        private Connection _opcConnection = null;
        /// <summary>
        /// Worker-owned proxy to the server. Null means disconnected, and the worker builds a new
        /// one on its next pass. Read and Write only test it for null from the caller's thread.
        /// </summary>
        private xmldanet.XmlServer _xmlServer = null;
        /// <summary>
        /// Manual-reset flag. CheckConnectionState resets it to ask for an immediate status check,
        /// and GetStatus and DestroyConnection set it again.
        /// </summary>
        private EventWaitHandle _connectionStateWait = new EventWaitHandle(false, EventResetMode.ManualReset);
        /// <summary>
        /// Master map of groups keyed by the caller's group number. Its lock also guards the
        /// worker's snapshot rebuild and the creation and clearing of _communicationThread.
        /// </summary>
        public Dictionary<int, StudioOpcXmlGroup> _groups = new Dictionary<int, StudioOpcXmlGroup>();
        /// <summary>
        /// The worker's copy of _groups, rebuilt at the start of each pass. Groups that were
        /// removed since the last rebuild still appear here until the next pass.
        /// </summary>
        public Dictionary<int, StudioOpcXmlGroup> _groupsThread = new Dictionary<int, StudioOpcXmlGroup>();
        public string _name;
        /// <summary>
        /// Null whenever no worker is running. EnableGroup sets it and the worker clears it on
        /// exit, both under the _groups lock.
        /// </summary>
        private Thread _communicationThread = null;
        /// <summary>
        /// Time of the last status check, used to recheck the server roughly every 10 s.
        /// </summary>
        DateTime _lastGetStatus = DateTime.Now;
        /// <summary>
        /// True only when the last status reply reported running or test. It gates polling, reads
        /// and writes in the worker and synchronous requests in Read and Write.
        /// </summary>
        bool _isStatusOk = false;

        /// <summary>
        /// Worker loop. Each pass cancels groups removed since the previous pass, stops when no
        /// group is enabled, connects if needed, rechecks status when due, and then polls, reads
        /// and writes. The only way out is the break taken with no enabled groups. Any other
        /// exception is traced and the next pass begins.
        /// </summary>
        public void ConnectionThreadFunc()
        {
            while (true)
            {
                try
                {
                    // Groups in the previous snapshot that RemoveGroup has flagged Dead. They are
                    // already gone from _groups, so this is the last point at which their server
                    // subscriptions can be cancelled.
                    List<StudioOpcXmlGroup> deadGroupsNow = new List<StudioOpcXmlGroup>();

                    lock (_groups)
                    {
                        foreach (StudioOpcXmlGroup g in _groupsThread.Values)
                        {
                            if (g.Dead)
                            {
                                deadGroupsNow.Add(g);
                            }
                        }
                        // The snapshot is rebuilt under the same lock as the dead scan. A group
                        // removed between two passes is therefore seen exactly once, in the old
                        // snapshot, before it disappears.
                        _groupsThread.Clear();
                        foreach (var kvp in _groups)
                        {
                            _groupsThread.Add(kvp.Key, kvp.Value);
                        }
                    }

                    // Cancelling needs a live proxy. While disconnected, dead groups are dropped
                    // with the snapshot without any server call.
                    if (_xmlServer != null)
                    {
                        foreach (StudioOpcXmlGroup grp in deadGroupsNow)
                        {
                            grp.CancelSubscription(_xmlServer);
                            grp.CancelRequests();
                        }
                    }

                    // With no enabled groups, the connection is torn down and the thread field is
                    // cleared, so the next EnableGroup starts a fresh thread. Both happen under the
                    // lock that EnableGroup takes, so a group enabled meanwhile keeps this thread.
                    lock (_groups)
                    {
                        // For example, if the only enabled group is disabled or removed, the next
                        // pass finds zero here, disconnects with full tracing and ends the thread.
                        var threadGroup = _groups.Values.Where(grp => grp.Enable);
                        if (threadGroup.Count() == 0)
                        {
                            DestroyConnection(true);
                            _communicationThread =null;
                            break;
                        }
                    }
                    // Connect attempt: a new proxy, credentials only when a user name is
                    // configured, a 10000 timeout and an initial status check. A constructor
                    // failure is traced and the next pass tries again.
                    if (_xmlServer == null)
                    {
                        try
                        {
                            Trace(String.Format(Strings.Connecting, _opcConnection.ConnectionName, _opcConnection.HostName, _opcConnection.ServerUrl));
                            _xmlServer = new xmldanet.XmlServer(_opcConnection.ServerUrl);
                            if (_opcConnection.UserName != null && _opcConnection.UserName.Length > 0)
                            {
                                _xmlServer.Credentials = new NetworkCredential(
                                    ConnectionForm.Decrypt(_opcConnection.UserName),
                                    ConnectionForm.Decrypt(_opcConnection.PassWord));
                            }

                            _xmlServer.Timeout = 10000;
                            GetStatus();
                            _lastGetStatus = DateTime.Now;

                            // GetStatus destroys the connection on failure and nulls _xmlServer,
                            // so Connected is traced only when the first status call succeeded.
                            if (_xmlServer != null)
                            {
                                Trace(String.Format(Strings.Connected, _opcConnection.ConnectionName, _opcConnection.HostName, _opcConnection.ServerUrl));
                            }
                        }
                        catch (System.Exception e)
                        {
                            Trace("Error connecting to server => " + e.Message + " (Connection: " + _opcConnection.ConnectionName + ", Server host:  " + _opcConnection.HostName + ", Server ID: " + _opcConnection.ServerUrl);
                        }
                    }

                    {
                        // A status check is due after more than 10000 ms, or as soon as
                        // CheckConnectionState has reset the flag. WaitOne(0) only tests the flag
                        // and does not block. For example, with a check at t=0 and no reset, the
                        // next check comes on the first pass after 10 s.
                        TimeSpan statusTimeDelta = (DateTime.Now - _lastGetStatus);
                        if ((statusTimeDelta.TotalMilliseconds > 10000) || !_connectionStateWait.WaitOne(0, false))
                        {
                            try
                            {
                                // Errors are ignored here because GetStatus reports and handles
                                // its own failures.
                                GetStatus();
                            }
                            catch (System.Exception)
                            {
                            }
                            // The time is stamped even after a failed check, so a dead server is
                            // retried every 10 s rather than on every pass.
                            _lastGetStatus = DateTime.Now;
                        }

                        // While the status is not OK, the pass does nothing but sleep, so queued
                        // requests wait until the server reports running or test.
                        if (_isStatusOk)
                        {
                            PollSubscription();
                            // PollSubscription can drop the connection and null _xmlServer, so
                            // each later step checks it again.
                            if (_xmlServer != null) PerformReads();
                            if (_xmlServer != null) PerformWrites();
                        }
                        // The 10 ms pause limits the loop to about 100 passes a second.
                        Thread.Sleep(10);
                    }
                }
                catch (System.Exception e)
                {
                    Trace(String.Format(Strings.Exceptionmessage, e.Message));
                }
            }
        }

        /// <summary>
        /// Cancels the subscription and requests of every group in the snapshot, sets the status
        /// flag, and then disposes and nulls the proxy. endingThread only switches on the connect
        /// and disconnect traces used at shutdown. A failure for one group is traced and the next
        /// group is still handled; any other exception is swallowed.
        /// </summary>
        private void DestroyConnection(bool endingThread)
        {
            try
            {
                if (endingThread)
                {
                    Trace(String.Format(Strings.Disconnecting, _opcConnection.ConnectionName, _opcConnection.HostName, _opcConnection.ServerUrl));
                }

                foreach (StudioOpcXmlGroup group in _groupsThread.Values)
                {
                    try
                    {
                        if (endingThread)
                        {
                            // Group numbers are shown one-based in these messages, so group 0 is
                            // reported as group 1.
                            Trace(String.Format(Strings.CancellingSubscription, _opcConnection.ConnectionName, group.Number + 1));
                        }

                        group.CancelSubscription(_xmlServer);
                        group.CancelRequests();

                        if (endingThread)
                        {
                            Trace(String.Format(Strings.CancelledSubscription, _opcConnection.ConnectionName, group.Number + 1));
                        }
                    }
                    catch (System.Exception e)
                    {
                        Trace(String.Format(Strings.EndConnectionError, group.Number + 1, e.Message));
                    }
                }
     
                // Setting the flag clears any pending CheckConnectionState request, because the
                // reconnect on the next pass runs GetStatus anyway.
                _connectionStateWait.Set();

                // If _xmlServer is already null, Dispose throws, the outer catch swallows it and
                // the field stays null.
                _xmlServer.Dispose();
                _xmlServer = null;

                if (endingThread)
                {
                    Trace(String.Format(Strings.Disconnected, _opcConnection.ConnectionName, _opcConnection.HostName, _opcConnection.ServerUrl));
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Asks the server for its state and sets _isStatusOk for running or test only. The result
        /// is reported to every enabled group in the snapshot. On any exception the status is
        /// marked bad, each enabled group gets an error code chosen from the message text, and the
        /// connection is destroyed so the worker reconnects on a later pass.
        /// </summary>
        private void GetStatus()
        {
            try
            {
                xmldanet.xmlda.ServerStatus status;
                xmldanet.xmlda.ReplyBase result = _xmlServer.GetStatus(null, null, out status);

                _isStatusOk = (result.ServerState == xmldanet.xmlda.serverState.running) ||
                              (result.ServerState == xmldanet.xmlda.serverState.test);

                // Only groups in the worker's snapshot are notified, so a group enabled after the
                // last rebuild hears nothing until the next pass.
                var gp = _groupsThread.Values.Where(grp => grp.Enable);
                foreach (StudioOpcXmlGroup group in gp)
                {
                    // The state's enum value is shifted by one, so a state whose value is 0 is
                    // reported as 1 and nonzero codes stay distinct from that.
                    _callBacks.OnUpdateStatus(group.Number, StatusType.eConnectionStatus, new StudioXmlStatus((int)result.ServerState + 1, result.ServerState.ToString()));
                }
                _connectionStateWait.Set();
            }
            catch (System.Exception e)
            {
                _isStatusOk = false;
                var gp = _groupsThread.Values.Where(grp => grp.Enable);
                foreach (StudioOpcXmlGroup group in gp)
                {
                    // The first matching substring picks the code, and any message that matches
                    // none of them is reported as -1.
                    if (e.Message.Contains("operation"))
                    {
                        _callBacks.OnUpdateStatus(group.Number, StatusType.eConnectionStatus, new StudioXmlStatus(-2147467259, e.Message));
                    }
                    else if (e.Message.Contains("The value of one"))
                    {
                        _callBacks.OnUpdateStatus(group.Number, StatusType.eConnectionStatus, new StudioXmlStatus(-2147024809, e.Message));
                    }
                    else if (e.Message.Contains("Error 0x8007000E"))
                    {
                        _callBacks.OnUpdateStatus(group.Number, StatusType.eConnectionStatus, new StudioXmlStatus(-2147024882, e.Message));
                    }
                    else
                    {
                        _callBacks.OnUpdateStatus(group.Number, StatusType.eConnectionStatus, new StudioXmlStatus(-1, e.Message));
                    }
                    // The trace sits inside the loop, so it is written once per enabled group and
                    // not at all when none is enabled.
                    Trace(String.Format(Strings.GetStatus, _opcConnection.ConnectionName, e.Message));
                }

                DestroyConnection(false);
            }
        }

        /// <summary>
        /// First hands each enabled group the configured ping rate and lets it update its
        /// subscription. Then, for each enabled group that asks for a poll and has a handle, it
        /// makes one SubscriptionPolledRefresh call per group and passes the returned items to that
        /// group. An invalid handle, a reported error or an exception drops the connection.
        /// </summary>
        private void PollSubscription()
        {
            try
            {
                foreach (StudioOpcXmlGroup group in _groupsThread.Values)
                {
                    if (group.Enable)
                    {
                        group.PingRate = _opcConnection.SubscriptionPingRate;
                        group.UpdateSubscription(_xmlServer, _callBacks);
                    }
                }

                var groups = _groupsThread.Values.Where(grp => grp.NeedSubscriptionPoll && grp.Enable).ToArray();
                // With no group due for a poll, nothing is sent to the server on this pass.
                if (groups.Count() == 0)
                {
                    return;
                }

                int index = 0;
                // A one-element array is reused for each group, so each refresh call carries
                // exactly one subscription handle.
                string[] arraySub = new string[1];
                foreach (StudioOpcXmlGroup group in groups)
                {
                    if (group.Enable && group.SubscriptionHandle != null && group.SubscriptionHandle.Length > 0)
                    {
                        arraySub[0] = group.SubscriptionHandle;

                        xmldanet.xmlda.RequestOptions ro = new xmldanet.xmlda.RequestOptions();
                        try
                        {
                            string[] serverSubHandles;
                            xmldanet.xmlda.SubscribePolledRefreshReplyItemList[] pollResults;
                            xmldanet.xmlda.OPCError[] errors;
                            bool noData;
                            _xmlServer.SubscriptionPolledRefresh(
                                ro,
                                arraySub,
                                System.DateTime.MinValue,
                                false,
                                0,
                                false,
                                out serverSubHandles,
                                out pollResults,
                                out errors,
                                out noData);

                            // This output lists handles the server did not recognise. Receiving
                            // our handle back means the subscription is no longer known, so the
                            // connection is dropped and the next pass reconnects.
                            if ((serverSubHandles != null) && (serverSubHandles.Length > 0) && (serverSubHandles[0] == arraySub[0]))
                            {
                                Trace(String.Format(Strings.PingError,group.Number + 1));
                                DestroyConnection(false);

                                // DestroyConnection only nulls the field after Dispose succeeds,
                                // so this assignment keeps the proxy null even when Dispose threw.
                                _xmlServer = null;
                                return;
                            }

                            // Every returned error is traced with the group number before the
                            // connection is dropped and the remaining groups are skipped for this
                            // pass.
                            if ((errors != null) && (errors.Length > 0))
                            {
                                for (index = 0; index < errors.Length; index++)
                                {
                                    Trace(String.Format(Strings.SubscriptionError,group.Number + 1, errors[index].Text));
                                }

                                DestroyConnection(false);

                                _xmlServer = null;
                                return;
                            }

                            if ((pollResults != null) && (pollResults.Count() > 0) && (pollResults[0] != null))
                            {
                                // If the group's handle no longer equals the one sent, the reply
                                // is discarded and the connection is dropped instead of feeding
                                // items into the wrong subscription.
                                if (group.SubscriptionHandle != arraySub[0])
                                {
                                    DestroyConnection(false);
                                    Trace(String.Format(Strings.InvalidServerSubscriptionHandle, pollResults[0].SubscriptionHandle));
                                    return;
                                }
                                if (group.Enable && pollResults[0].Items != null)
                                {
                                    foreach (xmldanet.xmlda.ItemValue item in pollResults[0].Items)
                                    {
                                        group.OnSubscriptionData(item, _callBacks);
                                    }
                                    // The group reschedules its next poll only after a reply that
                                    // carried items, so an empty reply leaves it due.
                                    if ((pollResults[0].Items != null) && (pollResults[0].Items.Count() > 0))
                                    {
                                        group.ComputeNextPoll();
                                    }
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            // An exception here drops the connection but does not return, so the
                            // remaining groups in the array are still attempted.
                            DestroyConnection(false);
                            Trace(String.Format(Strings.SetSubscriptionException, group.Number + 1, e.Message));
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Hands each group that has a pending read to that group, which talks to the server and
        /// answers through the callbacks. An exception from one group ends the reads for this pass,
        /// and the remaining groups are reached on a later pass.
        /// </summary>
        private void PerformReads()
        {
            try
            {
                var reading = _groupsThread.Values.Where(grp => grp.ReadRequestPending != null);
                foreach (StudioOpcXmlGroup group in reading)
                {
                    group.PerformReadRequest(_xmlServer, _callBacks);
                }
            }
            catch (System.Exception e)
            {
                Trace(String.Format(Strings.PerformReadException, e.Message));
            }
        }

        /// <summary>
        /// Same pattern as PerformReads, for groups with a pending write.
        /// </summary>
        private void PerformWrites()
        {
            try
            {
                var writing = _groupsThread.Values.Where(grp => grp.WriteRequestPending != null);
                foreach (StudioOpcXmlGroup group in writing)
                {
                    group.PerformWriteRequest(_xmlServer, _callBacks);
                }
            }
            catch (System.Exception e)
            {
                Trace(String.Format(Strings.WriteGroupException, e.Message));
            }
        }

        /// <summary>
        /// Returns the list built from the configuration file, or an empty string when the file is
        /// absent or reading fails. The path is concatenated directly, so it must end with a
        /// separator: "cfg/" gives "cfg/OPCXMLCONFIG.xml".
        /// </summary>
        public string GetServerList(string pszConfigPath)
        {
            try
            {
                if (File.Exists(pszConfigPath + "OPCXMLCONFIG.xml"))
                {
                    return _opcConfig.GetServerListFromFile(pszConfigPath);
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception e)
            {
                Trace(String.Format(Strings.OpcConfigException, e.Message));
            }

            return "";
        }

        /// <summary>
        /// Shows the modal connection form. Only an Abort result counts as failure, so any other
        /// result, including Cancel, returns true.
        /// </summary>
        public bool ConfigServer(NativeWindow parent, string pszConfigPath, string pszServer)
        {
            try
            {
                ConnectionForm conf = new ConnectionForm(pszConfigPath, pszServer);

                if (conf.ShowDialog(parent) == DialogResult.Abort)
                {
                    return false;
                }

                return true;
            }
            catch (System.Exception e)
            {
                Trace(String.Format(Strings.ReadConnectionrException, pszServer, e.Message));
            }

            return false;
        }

        public bool DeleteServer(string pszConfigPath, string pszServer)
        {
            return _opcConfig.DeleteServer(pszConfigPath, pszServer);
        }

        /// <summary>
        /// Callbacks are stored before the settings load so that a load failure can still be
        /// traced. This must succeed before Browse or EnableGroup, which read _opcConnection.
        /// </summary>
        public bool SetConfig(
            string pszConfigPath,
            string pszServer,
            IStudioOpcClientCallBacks pCallBacks)
        {
            _callBacks = pCallBacks;
            try
            {
                _opcConnection = _opcConfig.GetOpcConfig(pszConfigPath, pszServer);
                return true;
            }
            catch (System.Exception e)
            {
                Trace(String.Format(Strings.SetConfigException, pszServer, e.Message));
            }

            return false;
        }

        /// <summary>
        /// Opens its own temporary proxy, separate from the worker's, and checks that the server
        /// answers GetStatus before showing a browse dialog. bFolderOnly picks the folder dialog,
        /// which returns the same node in both outputs, or the item dialog, which returns a path
        /// and an ArrayIndex. Any failure shows a message box, is traced and returns false.
        /// </summary>
        public bool Browse(NativeWindow parent, string pszStartingPath, ref string pszPath, ref string pszNodeId, bool bFolderOnly)
        {
            bool bRet = false;
            try
            {
                xmldanet.XmlServer m_OpcServer;
                xmldanet.xmlda.ServerStatus status;
                
                bRet = false;
                m_OpcServer = new xmldanet.XmlServer(_opcConnection.ServerUrl);
                if (_opcConnection.UserName != null && _opcConnection.UserName.Length > 0)
                {
                    m_OpcServer.Credentials = new NetworkCredential(
                                    ConnectionForm.Decrypt(_opcConnection.UserName),
                                    ConnectionForm.Decrypt(_opcConnection.PassWord));
                }

                m_OpcServer.GetStatus(null, null, out status);

                if (m_OpcServer != null)
                {
                    if (bFolderOnly)
                    {
                        browseLst browselst = new browseLst(m_OpcServer, pszStartingPath, pszPath);
                        if (browselst.ShowDialog(parent) == DialogResult.OK)
                        {
                            pszNodeId = pszPath = browselst.SelectedNode;
                            bRet = true;
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                    else
                    {
                        browseItemLst browseItemlst = new browseItemLst(m_OpcServer, pszStartingPath, pszPath);
                        if (browseItemlst.ShowDialog(parent) == DialogResult.OK)
                        {
                            pszPath = browseItemlst.SelectedNode;
                            pszNodeId = browseItemlst.ArrayIndex;
                            bRet = true;
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                }
                // The temporary proxy is disposed on the normal path whether or not the dialog was
                // confirmed.
                m_OpcServer.Dispose();
            }
            catch (System.Exception e)
            {
                MessageBox.Show(String.Format(Strings.Invalidservername), String.Format(Strings.Studioopc));

                Trace(String.Format(Strings.ExceptionBrowse, _opcConnection.ConnectionName, e.Message));
                bRet = false;
            }

            return bRet;
        }


        /// <summary>
        /// Only registers the group. Nothing reaches the server until EnableGroup starts the
        /// worker. A number that is already present is rejected with false.
        /// </summary>
        public bool AddGroup(
            int nGroup,
            int numItems,
            bool bRefreshNodesOnStartup,
            string pszStartingNode)
        {
            try
            {
                lock (_groups)
                {
                    if (_groups.ContainsKey(nGroup))
                    {
                        Trace(String.Format(Strings.DuplicateGroup, nGroup));
                        return false;
                    }

                    StudioOpcXmlGroup grp = new StudioOpcXmlGroup(nGroup, numItems, bRefreshNodesOnStartup, pszStartingNode);
                    _groups.Add(nGroup, grp);
                    
                    return true;
                }
            }
            catch (System.Exception e)
            {
                Trace(String.Format(Strings.AddGroupException, nGroup + 1, e.Message));
            }

            return false;
        }

        /// <summary>
        /// Flags the group Dead and removes it from _groups. For example, if group 3 was in
        /// snapshot N, the worker finds it Dead at the start of pass N+1, cancels its subscription
        /// and rebuilds the snapshot without it.
        /// </summary>
        public bool RemoveGroup(int nGroup)
        {
            try
            {
                lock (_groups)
                {
                    if (!_groups.Keys.Contains(nGroup))
                    {
                        Trace(String.Format(Strings.RemoveInvalidGroup, nGroup + 1));
                        return false;
                    }
                    _groups[nGroup].Dead = true;
                    _groups.Remove(nGroup);
                }

                return true;
            }
            catch (System.Exception e)
            {
                Trace(String.Format(Strings.RemovegroupException, nGroup + 1, e.Message));
            }

            return true;
        }

        /// <summary>
        /// The lock covers the lookup and the group update together, so the group cannot be removed
        /// between the two. A group number not in _groups returns false.
        /// </summary>
        public bool SetItem(
            int nGroup,
            int nItem,
            string pszItemPath,
            string pszNodeId,
            bool bActive)
        {
            try
            {
                lock (_groups)
                {
                    if (!_groups.Keys.Contains(nGroup))
                    {
                        Trace(String.Format(Strings.SetItemInvalidGroup, nGroup));
                        return false;
                    }
                    return _groups[nGroup].SetItem(nItem, pszItemPath, pszNodeId, bActive);
                }
            }
            catch (System.Exception e)
            {
                Trace(String.Format(Strings.SetItemException, nGroup + 1, nItem + 1, e.Message));
            }

            return true;
        }

        /// <summary>
        /// items and active are paired by index. If their lengths differ nothing is changed and
        /// true is returned. The first item the group rejects stops the loop with false, and items
        /// before it keep their new state.
        /// </summary>
        public bool SetActive(
            int nGroup,
            int[] items,
            bool[] active)
        {
            StudioOpcXmlGroup grp;
            int index;
            try
            {
                lock (_groups)
                {
                    if (!_groups.Keys.Contains(nGroup))
                    {
                        Trace(String.Format(Strings.SetActiveInvalidGroup, nGroup));
                        return false;
                    }
                    grp = _groups[nGroup];

                    if (active.Length == items.Length)
                    {
                        for (index = 0; index < items.Length; index++)
                        {
                            if (!grp.SetActive(items[index], active[index]))
                            {
                                return false;
                            }
                        }
                    }
                    return true;
                }
            }
            catch (System.Exception e)
            {
                Trace(String.Format(Strings.SetActiveException, nGroup + 1, e.Message));
            }

            return true;
        }

        /// <summary>
        /// Passes false for the third argument, whereas EnableGroup passes true with a zero rate
        /// and deadband when it re-applies the subscription.
        /// </summary>
        public bool SetSubscription(
            int nGroup,
            bool bEnable,
            uint dwPublishingRate,
            float fPercentDeadband)
        {
            try
            {
                lock (_groups)
                {
                    if (!_groups.Keys.Contains(nGroup))
                    {
                        Trace(String.Format(Strings.SetSubscriptionInvalidGroup, nGroup));
                        return false;
                    }
                    _groups[nGroup].SetSubscription(
                        bEnable,
                        dwPublishingRate,
                        false,
                        fPercentDeadband);
                    return true;
                }
            }
            catch (System.Exception e)
            {
                Trace(String.Format(Strings.SetSubscriptionException, nGroup + 1, e.Message));
            }

            return true;
        }

        /// <summary>
        /// Sets the enabled flag and, when enabling a group whose subscription is on, re-applies
        /// that subscription. If any group is now enabled and no worker exists, one is started.
        /// Disabling the last group does not stop the worker here; it notices on its next pass.
        /// </summary>
        public bool EnableGroup(
            int nGroup,
            bool bEnable)
        {
            try
            {
                lock (_groups)
                {
                    if (!_groups.Keys.Contains(nGroup))
                    {
                        Trace(String.Format(Strings.EnableInvalidGroup, nGroup));
                        return false;
                    }
                    _groups[nGroup].Enable = bEnable;
                    if (_groups[nGroup].Enable && _groups[nGroup].SubscriptionEnabled)
                    {
                        _groups[nGroup].SetSubscription(bEnable, 0, true, 0);
                    }

                    var groupsThread = _groups.Values.Where(grp => grp.Enable);
                    if (groupsThread.Count() > 0)
                    {
                        if (_communicationThread == null)
                        {
                            _communicationThread = new Thread(ConnectionThreadFunc);
                            _communicationThread.Start();
                        }
                    }

                    return true;
                }
            }
            catch (System.Exception e)
            {
                Trace(String.Format(Strings.EnableGroupException, nGroup + 1, e.Message));
            }

            return true;
        }
        /// <summary>
        /// Resetting the flag makes the worker run GetStatus on its next pass instead of waiting
        /// for the 10 s period.
        /// </summary>
        public bool CheckConnectionState()
        {
            try
            {
                _connectionStateWait.Reset();
            }
            catch (System.Exception e)
            {
                Trace(String.Format(Strings.CheckConnectionStateException, _name, e.Message));
            }
            return true;
        }

        /// <summary>
        /// Checks, in order, that the group exists, is enabled and has a connection, and that it
        /// has no read already pending. The group is then given a request for the worker. The early
        /// answers are also sent through OnUpdateStatus, except for an unknown group, which is only
        /// traced. Async returns "Reading" at once; sync waits for the worker's result.
        /// </summary>
        public IStudioOpcStatus Read(
            int nGroup,
            int nMaxItemsPerRead,
            int nMaxAging,
            bool bAsync)
        {
            try
            {
                StudioOpcXmlGroup grp;
                lock (_groups)
                {
                    if (!_groups.Keys.Contains(nGroup))
                    {
                        Trace(String.Format(Strings.ReadInvalidGroup, nGroup));
                        return new StudioXmlStatus(-1, String.Format(Strings.InvalidGroup, "Read"));
                    }
                    grp = _groups[nGroup];
                }

                // The group is taken under the lock, but these checks run outside it.
                if (!grp.Enable)
                {
                    OnUpdateStatus(nGroup, StatusType.eReadStatus, new StudioXmlStatus(0, String.Format(Strings.GroupDisabled)));
                    return new StudioXmlStatus(0, String.Format(Strings.GroupDisabled));
                }

                // An async request needs only a proxy. It is parked even while the status is bad
                // and runs once the worker sees the status as OK.
                if (_xmlServer == null || (!bAsync && !_isStatusOk))
                {
                    OnUpdateStatus(nGroup, StatusType.eReadStatus, new StudioXmlStatus(0, String.Format(Strings.ServerConnection)));
                    return new StudioXmlStatus(0, String.Format(Strings.ServerConnection));
                }
             
                // A group holds at most one read at a time, so a second caller gets "Reading"
                // until the worker finishes the first.
                if (grp.ReadRequestPending != null)
                {
                    OnUpdateStatus(nGroup, StatusType.eReadStatus, new StudioXmlStatus(0, String.Format(Strings.Reading)));
                    return new StudioXmlStatus(0, String.Format(Strings.Reading));
                }

                StudioXmlReadRequest req = new StudioXmlReadRequest();

                req.Group = nGroup;
                req.MaxItemsPerRead = nMaxItemsPerRead;
                req.MaxAging = nMaxAging;
                req.Async = bAsync;
                grp.ReadRequestPending = req;
                if (bAsync)
                {
                    return new StudioXmlStatus(0, String.Format(Strings.Reading));
                }

                // A synchronous call blocks with no timeout until the worker signals Completed.
                // The worker processes requests only while the server status is OK, so one made
                // while it is not is answered above at once.
                req.Completed.WaitOne();

                return req.Status;
            }
            catch (System.Exception e)
            {
                Trace(String.Format(Strings.ReadGroupException, nGroup + 1, e.Message));
            }

            return new StudioXmlStatus(-1, String.Format(Strings.InvalidGroup, "Read"));
        }

        /// <summary>
        /// Same checks and flow as Read, for writes. items and values are stored as given and
        /// paired by the group when the worker performs the write.
        /// </summary>
        public IStudioOpcStatus Write(
            int nGroup,
            int nMaxItemsPerWrite,
            int[] items,
            OpcValue[] values,
            bool bAsync)
        {
            try
            {
                StudioOpcXmlGroup grp;
                lock (_groups)
                {
                    if (!_groups.Keys.Contains(nGroup))
                    {
                        Trace(String.Format(Strings.WriteInvalidGroup, nGroup));
                        return new StudioXmlStatus(-1, String.Format(Strings.InvalidGroup, "Write"));
                    }
                    grp = _groups[nGroup];
                }

                if (!grp.Enable)
                {
                    OnUpdateStatus(nGroup, StatusType.eWriteStatus, new StudioXmlStatus(0, String.Format(Strings.GroupDisabled)));
                    return new StudioXmlStatus(0, String.Format(Strings.GroupDisabled));
                }

                if (_xmlServer == null || (!bAsync && !_isStatusOk))
                {
                    OnUpdateStatus(nGroup, StatusType.eWriteStatus, new StudioXmlStatus(0, String.Format(Strings.ServerConnection)));
                    return new StudioXmlStatus(0, String.Format(Strings.ServerConnection));
                }
             
                if (grp.WriteRequestPending != null)
                {
                    OnUpdateStatus(nGroup, StatusType.eWriteStatus, new StudioXmlStatus(0, String.Format(Strings.Writing)));
                    return new StudioXmlStatus(0, String.Format(Strings.Writing));
                }

                StudioXmlWriteRequest req = new StudioXmlWriteRequest();

                req.Group = nGroup;
                req.MaxItemsPerWrite = nMaxItemsPerWrite;
                req.items = items;
                req.values = values;
                req.Async = bAsync;
                grp.WriteRequestPending = req;
                if (bAsync)
                {
                    return new StudioXmlStatus(0, String.Format(Strings.Writing));
                }

                // Blocks with no timeout, like a synchronous Read, until the worker completes the
                // write.
                req.Completed.WaitOne();

                return req.Status;
            }
            catch (System.Exception e)
            {
                Trace(String.Format(Strings.WriteException, nGroup + 1, e.Message));
            }

            return new StudioXmlStatus(-1, String.Format(Strings.InvalidGroup, "Write"));
        }

        /// <summary>
        /// Does nothing for this client.
        /// </summary>
        public void RetryFailedItems()
        {
        }

        /// <summary>
        /// Not supported by this client. It always returns -1 with "Not Implemented".
        /// </summary>
        public IStudioOpcStatus TranslateBrowsePathsToNodeIds(
            string pszRootNode, 
            int nMaxItemsPerBrowse, 
            string[] nodePaths,
            string[] nodeIds)
        {
            return new StudioXmlStatus(-1, "Not Implemented");
        }

        /// <summary>
        /// Messages are dropped while no callback sink has been set by SetConfig.
        /// </summary>
        private void Trace(string s)
        {
            if (_callBacks != null)
            {
                _callBacks.Trace(s);
            }
        }
        private void OnUpdateStatus(int grpNO, StatusType statusType, StudioXmlStatus status)
        {
            if (_callBacks != null)
            {
                _callBacks.OnUpdateStatus(grpNO, statusType, status);
            }
        }

        /// <summary>
        /// Removes every group in the worker's latest snapshot that is not already Dead. It then
        /// waits in 1 s steps until the worker has dropped the proxy, or about 30 s have passed.
        /// Groups added after the last snapshot are not in _groupsThread and are not removed here.
        /// </summary>
        public void Clear()
        {
            // Holding the lock stops the worker from rebuilding _groupsThread during the loop.
            // RemoveGroup takes the same lock again on this thread, which lock allows.
            lock (_groups)
            {
                foreach (KeyValuePair<int, StudioOpcXmlGroup> g in _groupsThread)
                {
                    if (!g.Value.Dead)
                    {
                        RemoveGroup(g.Key);
                    }
                }
            }

            DateTime dtStart = DateTime.Now;
            while (true)
            {
                Thread.Sleep(1000);

                // The worker nulls the proxy when it finds no enabled group and disconnects, which
                // normally happens on its first pass after the removals.
                if (_xmlServer == null)
                {
                    break;
                }

                TimeSpan ts = DateTime.Now - dtStart;
                if (ts.Seconds >= 30)
                {
                    break;
                }
            }
        }
    }
}
