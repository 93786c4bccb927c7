/*
 * Runs one background polling thread per server name, shared by every alarm, tag, expression and
 * trend watcher registered for that server. The static Add*Watcher methods find or create the
 * dispatcher in _threads and register the watcher, and a registration while no thread runs starts
 * ThreadProc. Each pass reconnects if needed, polls the wrappers and raises watcher events on this
 * thread. It then sends acknowledgements and tag writes that callers queued through Ack and
 * WriteTag. When all four watcher lists are empty, CheckThreadStop disposes the wrappers and
 * clears _executionThread, which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using StudioToolkitWrapper;
using StudioToolkitNet;
using System.Linq;

namespace StudioToolkitNet {
    class StudioDispatcherThread {
        /// <summary>
        /// Registered watchers of each kind. CheckThreadStop keeps the thread alive while any of
        /// the four lists is non-empty.
        /// </summary>
        private List<StudioAlarm> _alarms = new List<StudioAlarm>();
        private List<StudioTag> _tags = new List<StudioTag>();
        /// <summary>
        /// Filled by Ack from caller threads; sent and cleared by AckAlarms on the loop thread.
        /// </summary>
        private List<StudioToolkitWrapper.AlarmItem> _alarmsToAck = new List<StudioToolkitWrapper.AlarmItem>();
        private List<StudioTrend> _trends = new List<StudioTrend>();
        private List<StudioExpression> _expressions = new List<StudioExpression>();
        /// <summary>
        /// Keyed by tag name; each array holds value, user and station in that order. A later
        /// WriteTag for the same tag replaces the earlier entry, so if "A" is set to 1 and then 2
        /// before a pass, only 2 is written.
        /// </summary>
        private Dictionary<string, string[]> _pendingWrites = new Dictionary<string, string[]>();

        /// <summary>
        /// Refilled from the trend wrapper on each pass and emptied by GenerateTrendEvents.
        /// </summary>
        private Dictionary<object, TrendRequest> _completedTrendRequests;

        /// <summary>
        /// Each wrapper is created by the first watcher of its kind. CheckThreadStop disposes and
        /// nulls the alarm, tag and expression wrappers.
        /// </summary>
        AlarmWrapper _alarmWrapper;
        TagWrapper _tagsWrapper;
        TrendWrapper _trendWrapper;
        ExprWrapper _exprWrapper;

        bool _stopThread = false;

        /// <summary>
        /// Last result of Connect, where 0 means connected. It starts at -1, so the tag and
        /// expression wrappers are not reset before a successful connect.
        /// </summary>
        int _connStatus = -1;

        string _server;
        int _port;
        /// <summary>
        /// Overwritten by every Add*Watcher call, so reconnects use the credentials of the most
        /// recently registered watcher.
        /// </summary>
        string _user;
        string _password;

        /// <summary>
        /// Names the current loop thread. ThreadProc exits once this no longer refers to itself,
        /// either because CheckThreadStop cleared it or because CheckThreadStart replaced it with a
        /// newer thread.
        /// </summary>
        Thread _executionThread = null;

        /// <summary>
        /// Dispatchers are keyed by server name only and guarded by locking this dictionary. A
        /// watcher for the same server on another port reuses the existing dispatcher and its port.
        /// </summary>
        static Dictionary<string, StudioDispatcherThread> _threads = new Dictionary<string, StudioDispatcherThread>();

        object _lock_obj = new object();

        /// <summary>
        /// Private; instances come only from the static Add*Watcher methods.
        /// </summary>
        StudioDispatcherThread(string server, int port, string user, string password) {
            _server = server;
            _port = port;
            _user = user;
            _password = password;

        }

        /// <summary>
        /// The connection belongs to this thread and is disposed when the loop ends. The first
        /// Connect result is reported even on failure, and a failed connection is retried inside
        /// the loop.
        /// </summary>
        private void ThreadProc() {
            StudioToolkit connection = new StudioToolkit();
            int connStatus;
            connStatus = connection.Connect(_server, _port, _user, _password);
            ReportConnStatus(connStatus);

            while (_stopThread == false && _executionThread == Thread.CurrentThread) {
                try {
                    // After a lost connection the alarm wrapper is reset before reconnecting. A
                    // failed reconnect checks for stop and waits one second instead of polling.
                    if (connection.IsConnected == false) {
                        if (_alarmWrapper != null) _alarmWrapper.Reset();
                        connStatus = connection.Connect(_server, _port, _user, _password);
                        ReportConnStatus(connStatus);
                        if (connStatus != 0) {
                            CheckThreadStop();
                            Thread.Sleep(1000);
                            continue;
                        }
                    }

                    TagInfo[] tagChanges = null;
                    ExprInfo[] exprChanges = null;


                    StudioAlarm[] alarms = null;
                    // The watcher list is copied under the lock so that handlers adding or
                    // removing watchers do not disturb the iteration in GenerateAlarmEvents.
                    lock (_lock_obj) {
                        alarms = _alarms.ToArray();
                    }

                    if (_tagsWrapper != null) {
                        // A wrapper that has not started is reset only when the last connect
                        // succeeded.
                        if (_tagsWrapper.IsStarted == false)
                            if (_connStatus == 0) {
                                _tagsWrapper.Reset();
                            }

                        _tagsWrapper.UpdateSubscriptions();
                        tagChanges = _tagsWrapper.GetChangedTags();
                    }

                    if (_trendWrapper != null) {
                        _trendWrapper.CheckRequests();
                        // Replaces the previous reference; GenerateTrendEvents clears whichever
                        // dictionary this holds.
                        _completedTrendRequests = _trendWrapper.GetCompletedRequests();
                    }

                    if (_exprWrapper != null) {
                        if (_exprWrapper.IsStarted == false)
                            if (_connStatus == 0) {
                                _exprWrapper.Reset();
                            }

                        _exprWrapper.UpdateSubscriptions();
                        exprChanges = _exprWrapper.GetChangedExprs();
                    }

                    if (_alarmWrapper != null) {
                        // Runs before GenerateAlarmEvents, which reads ChangedAlarms and Reloaded
                        // from this wrapper.
                        _alarmWrapper.CheckAlarms();
                    }

                    GenerateAlarmEvents(alarms);
                    if (tagChanges != null) GenerateTagEvents(tagChanges);
                    if (exprChanges != null) GenerateExpressionEvents(exprChanges);
                    if (_completedTrendRequests != null) GenerateTrendEvents();
                    
                    // Queued acknowledgements and writes are sent after events, so any that
                    // handlers queue during this pass go out in the same pass.
                    AckAlarms(connection);
                    if (_tagsWrapper != null) {
                        WriteTags();
                    }

                    // Ends the loop once no watchers remain; otherwise the thread pauses 30 ms
                    // before the next pass.
                    CheckThreadStop();
                    Thread.Sleep(30);
                }
                catch {
                    CheckThreadStop();
                    Thread.Sleep(30);
                    continue;
                }
            }

            connection.Dispose();
        }

        private void ReportConnStatus(int status) {
            _connStatus = status;
            string msg;
            if (status == 0) {
                msg = string.Format("Connected to server '{0}:{1}'", _server, _port);
            }
            else {
                msg = string.Format("Fail to connect to server '{0}:{1}'", _server, _port);
            }

            // Handlers run while _lock_obj is held. Adding or removing watchers from a handler on
            // this thread still works because the lock is re-entrant and the list is copied.
            lock (_lock_obj) {
                foreach (StudioAlarm alarm in _alarms.ToArray()) {
                    alarm.NotifyStatusChanged(status, msg);
                }
            }
        }

        /// <summary>
        /// Routes each change to the StudioTag stored as its subscription data and skips entries
        /// whose data is not a StudioTag.
        /// </summary>
        private void GenerateTagEvents(TagInfo[] tags) {
            if (tags == null || tags.Length == 0)
                return;

            foreach (TagInfo tag in tags) {
                StudioTag itag = tag.TagData as StudioTag;
                if (itag != null)
                    itag.NotifyTagChanged(tag);
            }
        }

        /// <summary>
        /// Routes each change to the StudioExpression stored as its subscription data and skips any
        /// other data.
        /// </summary>
        private void GenerateExpressionEvents(ExprInfo[] exprs) {
            if (exprs == null || exprs.Length == 0)
                return;

            foreach (ExprInfo expr in exprs) {
                StudioExpression iexpr = expr.ExprData as StudioExpression;
                if (iexpr != null)
                    iexpr.NotifyExpressionChanged(expr);
            }
        }

        /// <summary>
        /// Keys are the objects that made the requests, and each StudioTrend key receives its
        /// request. The dictionary is then cleared, so each completion is delivered once.
        /// </summary>
        private void GenerateTrendEvents() {
            if (_completedTrendRequests == null || _completedTrendRequests.Count == 0)
                return;

            foreach (var kvp in _completedTrendRequests) {
                StudioTrend itrd = kvp.Key as StudioTrend;

                if (itrd != null)
                    itrd.CompleteRequest(kvp.Value);
            }

            _completedTrendRequests.Clear();
        }

        /// <summary>
        /// Runs even when ChangedAlarms is null, so a wrapper that only reports Reloaded still
        /// pushes a fresh snapshot to every watcher.
        /// </summary>
        private void GenerateAlarmEvents(StudioAlarm[] alarms) {
            if (alarms == null || alarms.Length == 0)
               return;


            List<StudioToolkitWrapper.AlarmItem> changed = _alarmWrapper.ChangedAlarms;

            /* prepare to call user event */
            if (changed != null || _alarmWrapper.Reloaded == true) {
                // A new dictionary is built each time, and the same instance goes to every
                // watcher. A reference a caller took from Alarms earlier is therefore not changed
                // by this update.
                Dictionary<string, StudioToolkitWrapper.AlarmItem> alarms2 = new Dictionary<string, StudioToolkitWrapper.AlarmItem>();
                foreach (KeyValuePair<string, StudioToolkitWrapper.AlarmItem> alarm in _alarmWrapper.Alarms) {
                    alarms2[alarm.Key] = alarm.Value;
                }
                /* update the user change list after its properties */
                /* this will ensure sync. work properly after he/she calls some methods */
                foreach (StudioAlarm alarm in alarms) {
                    alarm.Alarms = alarms2;
                }
            }

            // Every changed item is raised on every watcher; with 3 changes and 2 watchers,
            // AlarmChanged fires 6 times.
            if (changed == null) return;
            foreach (StudioToolkitWrapper.AlarmItem item in changed) {
                foreach (StudioAlarm alarm in alarms) {
                    alarm.NotifyAlarmChanged(item);
                }
            }
        }

        /// <summary>
        /// Called under _lock_obj by every Add*Watcher and does nothing while a thread is
        /// registered. The new thread is a background thread, so it does not keep the process
        /// alive.
        /// </summary>
        private void CheckThreadStart() {
            lock (_lock_obj) {
                if (_executionThread != null)
                    return;
                _stopThread = false;
                _executionThread = new Thread(new ThreadStart(ThreadProc));
                _executionThread.IsBackground = true;
                _executionThread.Start();
            }
        }

        /// <summary>
        /// Sends each queued item with its Type converted to text, then empties the queue. Ack
        /// callers wait on the lock while this runs.
        /// </summary>
        private void AckAlarms(StudioToolkit connection) {
            lock (_lock_obj) {
                foreach (StudioToolkitWrapper.AlarmItem alarmItem in _alarmsToAck) {
                    connection.AckAlarms(alarmItem.TagName, alarmItem.Type.ToString(), alarmItem.Comment, alarmItem.UserName, alarmItem.Station);
                }
                _alarmsToAck.Clear();
            }
        }

        /// <summary>
        /// Sends each pending write through the tag wrapper under the lock, then empties the queue.
        /// </summary>
        private void WriteTags() {
            lock (_lock_obj) {
                foreach (var kvp in _pendingWrites) {
                    _tagsWrapper.Write(kvp.Key, kvp.Value[0], kvp.Value[1], kvp.Value[2]);
                }
                _pendingWrites.Clear();
            }
        }

        /// <summary>
        /// Called on the loop thread after every pass and after failed reconnects. Returns without
        /// change while any watcher list is non-empty or no thread is registered.
        /// </summary>
        private void CheckThreadStop() {
            lock (_lock_obj) {
                if (_executionThread == null)
                    return;
                if (_alarms.Count > 0 || _tags.Count > 0 || _expressions.Count > 0 || _trends.Count > 0)
                    return;

                if (_tagsWrapper != null) {
                    _tagsWrapper.Dispose();
                    _tagsWrapper = null;
                }

                if (_alarmWrapper != null) {
                    _alarmWrapper.Dispose();
                    _alarmWrapper = null;
                }

                if (_exprWrapper != null) {
                    _exprWrapper.Dispose();
                    _exprWrapper = null;
                }

                // Clearing _executionThread ends the current loop and lets a later
                // CheckThreadStart create a new thread.
                _stopThread = true;
                _executionThread = null;
            }
        }

        /// <summary>
        /// Creates the alarm wrapper from StudioAlarm's static watcher settings only if none exists
        /// yet.
        /// </summary>
        private void AddAlarmWatcher(StudioAlarm aw, string user, string password) {
            lock (_lock_obj) {
                if (_alarmWrapper == null)
                    _alarmWrapper = new AlarmWrapper(StudioAlarm.WatcherName, StudioAlarm.WatcherTimeout, StudioAlarm.WatcherQueueSize);

                _user = user;
                _password = password;

                _alarms.Add(aw);
                CheckThreadStart();
            }
        }

        public void RemoveAlarmWatcher(StudioAlarm aw) {
            lock (_lock_obj) {
                // Removes every entry that is this exact object. The thread stops at its next
                // CheckThreadStop if this left all lists empty.
                _alarms.RemoveAll((StudioAlarm x) => x == aw);
            }
        }

        /// <summary>
        /// Uses _trendWrapper, which only AddTrendWatcher creates. Results come back later through
        /// GenerateTrendEvents.
        /// </summary>
        public void PerformRequest(TrendRequest req) {
            lock (_lock_obj) {
                _trendWrapper.AddRequest(req);
            }
        }

        private void AddTrendWatcher(StudioTrend tw, string user, string password) {
            lock (_lock_obj) {
                _user = user;
                _password = password;
                _trends.Add(tw);

                if (_trendWrapper == null)
                    _trendWrapper = new TrendWrapper();

                CheckThreadStart();
            }
        }

        public void RemoveTrendWatcher(StudioTrend tw) {
            lock (_lock_obj) {
                _trends.RemoveAll((StudioTrend x) => x == tw);
            }
        }


        private void AddTagWatcher(StudioTag tw, string user, string password) {
            lock (_lock_obj) {
                _user = user;
                _password = password;
                _tags.Add(tw);

                if (_tagsWrapper == null)
                    _tagsWrapper = new TagWrapper();

                CheckThreadStart();
            }
        }

        /// <summary>
        /// Runs on the caller's thread under _lock_obj. The StudioTag is stored as subscription
        /// data, which GenerateTagEvents later uses to route changes.
        /// </summary>
        public bool Subscribe(string tagName, StudioTag tw, bool enable) {
            bool ret;
            lock (_lock_obj) {
                ret = _tagsWrapper.Subscribe(tagName, tw, enable);
            }
            return ret;
        }

        public void RemoveTagWatcher(StudioTag tw) {
            lock (_lock_obj) {
                _tags.RemoveAll((StudioTag x) => x == tw);
                // Also drops subscriptions that carry this watcher as data, so no further changes
                // are routed to it.
                if (_tagsWrapper != null) _tagsWrapper.RemoveSubscriptionByData(tw);
            }
        }

        private void AddExprWatcher(StudioExpression ew, string user, string password) {
            lock (_lock_obj) {
                _user = user;
                _password = password;
                _expressions.Add(ew);

                if (_exprWrapper == null)
                    _exprWrapper = new ExprWrapper();

                CheckThreadStart();
            }
        }

        /// <summary>
        /// Returns the id assigned by the expression wrapper. The watcher becomes the subscription
        /// data that GenerateExpressionEvents uses to route changes.
        /// </summary>
        public uint Subscribe(string expression, StudioExpression ew, ExprType exprType, bool enable) {
            uint ret;
            lock (_lock_obj) {
                ret = _exprWrapper.Subscribe(expression, ew, exprType, enable);
            }
            return ret;
        }

        public void RemoveExpressionWatcher(StudioExpression ew) {
            lock (_lock_obj) {
                _expressions.RemoveAll((StudioExpression x) => x == ew);
                if (_exprWrapper != null) _exprWrapper.RemoveSubscriptionByData(ew);
            }
        }

        /// <summary>
        /// Does nothing when no expression watcher exists.
        /// </summary>
        public void ExecuteExpression(string expression) {
            lock (_lock_obj) {
                if (_exprWrapper != null) _exprWrapper.ExecuteExpression(expression);
            }
        }

        /// <summary>
        /// Only queues the item; AckAlarms sends it on the loop thread during a later pass.
        /// </summary>
        internal void Ack(StudioToolkitWrapper.AlarmItem item) {
            lock (_lock_obj) {
                _alarmsToAck.Add(item);
            }
        }

        /// <summary>
        /// Replaces any pending write for the same tag name.
        /// </summary>
        internal void WriteTag(string tag, string value, string user, string station) {
            lock (_lock_obj) {
                _pendingWrites[tag] = new string[] { value, user, station };
            }
        }


        /// <summary>
        /// All four static registration methods follow the same pattern. Under the _threads lock,
        /// each creates the dispatcher for this server if it is absent, registers the watcher with
        /// the given credentials, and returns that dispatcher.
        /// </summary>
        public static StudioDispatcherThread AddTagWatcher(string server, int port, string user, string password, StudioTag tw) {
            StudioDispatcherThread ret;
            lock (_threads) {
                if (_threads.ContainsKey(server) == false)
                    _threads.Add(server, new StudioDispatcherThread(server, port, user, password));
                _threads[server].AddTagWatcher(tw, user, password);
                ret = _threads[server];
            }

            return ret;
        }

        /// <summary>
        /// The returned dispatcher is the one StudioAlarm keeps for Ack and Dispose.
        /// </summary>
        public static StudioDispatcherThread AddAlarmWatcher(string server, int port, string user, string password, StudioAlarm aw) {
            StudioDispatcherThread ret;
            lock (_threads) {
                if (_threads.ContainsKey(server) == false)
                    _threads.Add(server, new StudioDispatcherThread(server, port, user, password));
                _threads[server].AddAlarmWatcher(aw, user, password);
                ret = _threads[server];
            }

            return ret;
        }

        public static StudioDispatcherThread AddTrendWatcher(string server, int port, string user, string password, StudioTrend tw) {
            StudioDispatcherThread ret;
            lock (_threads) {
                if (_threads.ContainsKey(server) == false)
                    _threads.Add(server, new StudioDispatcherThread(server, port, user, password));
                _threads[server].AddTrendWatcher(tw, user, password);
                ret = _threads[server];
            }

            return ret;
        }

        public static StudioDispatcherThread AddExpressionWatcher(string server, int port, string user, string password, StudioExpression ew) {
            StudioDispatcherThread ret;
            lock (_threads) {
                if (_threads.ContainsKey(server) == false)
                    _threads.Add(server, new StudioDispatcherThread(server, port, user, password));
                _threads[server].AddExprWatcher(ew, user, password);
                ret = _threads[server];
            }

            return ret;
        }
    }
}
