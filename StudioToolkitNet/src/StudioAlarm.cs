/*
 * Gives callers a server's alarms as events and as a snapshot dictionary. Each StudioAlarm
 * registers with the dispatcher shared by every watcher of its server. That dispatcher's
 * background thread replaces Alarms and raises AlarmChanged and ConnectionChanged on that thread.
 * Ack only queues an acknowledgement, which that thread sends later. Dispose unregisters the
 * watcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StudioToolkitWrapper;
using StudioToolkitNet;
using System.Runtime.CompilerServices;

namespace StudioToolkitNet {
    public class StudioAlarmEventArgs : EventArgs {
        public StudioToolkitWrapper.AlarmItem Alarm {
            get;
            set;
        }

        public StudioAlarmEventArgs(StudioToolkitWrapper.AlarmItem item) {
            Alarm = item;
        }
    }

    public class StudioAlarmConnectionStatusArgs : EventArgs {
        int _statusCode;
        string _statusMessage;

        public StudioAlarmConnectionStatusArgs(int statusCode, string statusMessage) {
            _statusCode = statusCode;
            _statusMessage = statusMessage;
        }

        public int StatusCode {
            get { return _statusCode; }
        }

        public string StatusMessage {
            get { return _statusMessage; }
        }
    }

    public class StudioAlarm : IDisposable {
        /// <summary>
        /// These static settings are read only when a server's dispatcher creates its alarm
        /// wrapper, which happens for that server's first alarm watcher. Set them before
        /// constructing that first StudioAlarm, because later changes do not reach an existing
        /// wrapper.
        /// </summary>
        public static string WatcherName {
            get {
                return _watcherName;
            }

            set {
                _watcherName = value;
            }
        }

        public static uint WatcherTimeout {
            get {
                return _watcherTimeout;
            }

            set {
                _watcherTimeout = value;
            }
        }

        public static uint WatcherQueueSize {
            get {
                return _watcherQueueSize;
            }

            set {
                _watcherQueueSize = value;
            }
        }
        /// <summary>
        /// Passed unchanged to the AlarmWrapper constructor, as is _watcherTimeout; 16 * 1024 is
        /// 16384.
        /// </summary>
        private static uint _watcherQueueSize = 16 * 1024;
        private static uint _watcherTimeout = 60000;

        /// <summary>
        /// Defaults to a new GUID each time the process starts.
        /// </summary>
        private static string _watcherName = Guid.NewGuid().ToString();

        /// <summary>
        /// The dispatcher replaces this as a whole rather than editing it. It stays null until the
        /// first change or reload arrives.
        /// </summary>
        private Dictionary<string, StudioToolkitWrapper.AlarmItem> _alarms;

        private StudioDispatcherThread _dispatcher;


        /// <summary>
        /// Called on the dispatcher thread, so handlers run there and not on the thread that
        /// created this object.
        /// </summary>
        internal void NotifyAlarmChanged(StudioToolkitWrapper.AlarmItem item) {
            if (this.AlarmChanged != null) {
                this.AlarmChanged(this, new StudioAlarmEventArgs(item));
            }
        }

        /// <summary>
        /// Also called on the dispatcher thread, after every connect attempt, including failed
        /// ones.
        /// </summary>
        internal void NotifyStatusChanged(int statusCode, string statusMessage) {
            if (this.ConnectionChanged != null) {
                this.ConnectionChanged(this, new StudioAlarmConnectionStatusArgs(statusCode, statusMessage));
            }
        }

        /// <summary>
        /// Throws for a null server or port 0. The user and password also replace the credentials
        /// the shared dispatcher uses for later reconnects.
        /// </summary>
        public StudioAlarm(string server, int port, string user, string password) {
            if (server == null || port == 0) {
                throw new ArgumentException("Invalid argument, server cannot be null and port must be different from 0");
            }

            _dispatcher = StudioDispatcherThread.AddAlarmWatcher(server, port, user, password, this);
        }

        public Dictionary<string, StudioToolkitWrapper.AlarmItem> Alarms {
            get {
                lock (this) {
                    return _alarms;
                }
            }
            internal set {
                _alarms = value;
            }
        }

        /// <summary>
        /// Scans every value of the current snapshot for an alarm whose Key matches and writes it
        /// back into item. Returns false and leaves item unchanged when no snapshot exists yet or
        /// nothing matches.
        /// </summary>
        public bool Refresh(ref StudioToolkitWrapper.AlarmItem item) {
            lock (this) {
                string key = item.Key;
                if (_alarms == null)
                    return false;
                var allMatching = from a in _alarms.Values where a.Key == key select a;
                foreach (StudioToolkitWrapper.AlarmItem alarm in allMatching) {
                    item = alarm;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true as soon as the item is queued; whether the server accepted the
        /// acknowledgement is not reported.
        /// </summary>
        public bool Ack(StudioToolkitWrapper.AlarmItem item) {
            _dispatcher.Ack(item);
            return true;
        }

        public object Tag { get; set; }

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event StudioAlarmEventHandler AlarmChanged;

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event StudioAlarmConnectionStatusEventHandler ConnectionChanged;

        /// <summary>
        /// A second call does nothing because _dispatcher is cleared.
        /// </summary>
        public void Dispose() {
            if (_dispatcher != null) {
                _dispatcher.RemoveAlarmWatcher(this);
                _dispatcher = null;
            }
        }
    }
}
