/*
 * Lets a caller subscribe to server expressions and receive their changes. Changes arrive either
 * as ExpressionChanged events raised on the dispatcher thread or by polling GetChangedExpressions.
 * Subscriptions, tag writes and expression execution are forwarded to the dispatcher shared by
 * every watcher of the server. That dispatcher routes changes back through
 * NotifyExpressionChanged.
 */
using System;
using System.Collections.Generic;
using StudioToolkitWrapper;
using System.Runtime.CompilerServices;

namespace StudioToolkitNet {
    public class StudioExpressionEventArgs : EventArgs {
        public ExprInfo ChangedExpression;
        public StudioExpressionEventArgs(ExprInfo changedExpression) {
            ChangedExpression = changedExpression;
        }
    }

    public class StudioExpression : IDisposable {
        /// <summary>
        /// Marks the ids of dynamic expressions among the ids of a screen's bound values.
        /// </summary>
        public const string PREFIX_DYN_EXPR = "@EXPR@";

        private StudioDispatcherThread _dispatcher;
        /// <summary>
        /// Changes since the last GetChangedExpressions call, keyed by expression id.
        /// </summary>
        private Dictionary<object, ExprInfo> _changedExpressions = new Dictionary<object, ExprInfo>();
        private List<object> _subscribedExpressions = new List<object>();
        private object _object_lock = new object();

        /// <summary>
        /// Keeps only the first change per id until the next poll but raises the event for every
        /// change. Two changes to id 5 store the first one and fire the event twice.
        /// </summary>
        internal void NotifyExpressionChanged(ExprInfo changedExpression) {
            lock (_object_lock) {
                if (!_changedExpressions.ContainsKey(changedExpression.Id)) {
                    _changedExpressions.Add(changedExpression.Id, changedExpression);
                }
            }

            ExpressionChanged?.Invoke(this, new StudioExpressionEventArgs(changedExpression));
        }

        /// <summary>
        /// Swaps in an empty dictionary under the lock and returns the old one's values, so each
        /// stored change is returned by one poll only.
        /// </summary>
        public Dictionary<object, ExprInfo>.ValueCollection GetChangedExpressions() {
            Dictionary<object, ExprInfo>.ValueCollection changed;
            lock (_object_lock) {
                changed = _changedExpressions.Values;
                _changedExpressions = new Dictionary<object, ExprInfo>();
            }

            return changed;
        }

        public StudioExpression(string server, int port, string user, string password) {
            if (server == null || port == 0) {
                throw new ArgumentException("Invalid argument, server cannot be null and port must be different from 0");
            }

            // Throws for a null server or port 0 before registering with the shared dispatcher.
            _dispatcher = StudioDispatcherThread.AddExpressionWatcher(server, port, user, password, this);
        }

        /// <summary>
        /// Records the id returned by the dispatcher in _subscribedExpressions before returning it.
        /// </summary>
        public uint Subscribe(string expression, ExprType exprType, bool enable) {
            uint exprId;
            exprId = _dispatcher.Subscribe(expression, this, exprType, enable);
            _subscribedExpressions.Add(exprId);
            return exprId;
        }

        /// <summary>
        /// Only queues the write, which a later dispatcher pass sends. A newer write to the same
        /// tag before then replaces it.
        /// </summary>
        public bool Write(string tag, string value, string user, string station) {
            _dispatcher.WriteTag(tag, value, user, station);
            return true;
        }

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event StudioExpressionEventHandler ExpressionChanged;

        public void ExecuteExpression(string expression) {
            _dispatcher.ExecuteExpression(expression);
        }

        public void Dispose() {
            if (_dispatcher != null) {
                _dispatcher.RemoveExpressionWatcher(this);
                _dispatcher = null;
            }
        }
    }
}
