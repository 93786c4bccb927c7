/*
 * Lets a caller subscribe to server tags and receive their changes. Subscriptions and writes are
 * forwarded to the dispatcher shared by every watcher of the server. Its thread calls
 * NotifyTagChanged, which records the change for GetChangedTags and raises TagChanged on that
 * thread.
 */
using System;
using System.Collections.Generic;
using StudioToolkitWrapper;
using System.Runtime.CompilerServices;

namespace StudioToolkitNet {
    public class StudioTagEventArgs : EventArgs {
        public TagInfo ChangedTag;
        public StudioTagEventArgs(TagInfo changedTag) {
            ChangedTag = changedTag;
        }
    }

    public class StudioTag : IDisposable {
        /// <summary>
        /// Marks the ids of tag values among the ids of a screen's bound values.
        /// </summary>
        public const string PREFIX_TAG_EXPR = "@TAG@";

        private StudioDispatcherThread _dispatcher;
        /// <summary>
        /// Changes since the last GetChangedTags call, keyed by tag name.
        /// </summary>
        private Dictionary<string, TagInfo> _changedTags = new Dictionary<string, TagInfo>();
        private List<string> _subscribedTags = new List<string>();
        private object _object_lock = new object();

        /// <summary>
        /// Keeps only the first change per tag name until the next poll; later changes for the same
        /// name still raise TagChanged.
        /// </summary>
        internal void NotifyTagChanged(TagInfo changedTag) {
            lock (_object_lock) {
                if (!_changedTags.ContainsKey(changedTag.TagName)) {
                    _changedTags.Add(changedTag.TagName, changedTag);
                }
            }

            this.TagChanged?.Invoke(this, new StudioTagEventArgs(changedTag));
        }

        /// <summary>
        /// Returns the whole accumulated dictionary and starts a fresh one under the lock, so later
        /// changes never reach the returned instance.
        /// </summary>
        public Dictionary<string, TagInfo> GetChangedTags() {
            Dictionary<string, TagInfo> changed;
            lock (_object_lock) {
                changed = _changedTags;
                _changedTags = new Dictionary<string, TagInfo>();
            }

            return changed;
        }

        public StudioTag(string server, int port, string user, string password) {
            if (server == null || port == 0) {
                throw new ArgumentException("Invalid argument, server cannot be null and port must be different from 0");
            }

            // Throws for a null server or port 0 before registering with the shared dispatcher.
            _dispatcher = StudioDispatcherThread.AddTagWatcher(server, port, user, password, this);
        }

        /// <summary>
        /// The result comes from the tag wrapper, called under the dispatcher lock.
        /// </summary>
        public bool Subscribe(string tag, bool enable) {
           return _dispatcher.Subscribe(tag, this, enable);
        }

        /// <summary>
        /// Returns true once the write is queued; the write is sent on a later dispatcher pass.
        /// </summary>
        public bool Write(string tag, string value, string user, string station) {
            _dispatcher.WriteTag(tag, value, user, station);
            return true;
        }

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event StudioTagEventHandler TagChanged;

        public void Dispose() {
            if (_dispatcher != null) {
                _dispatcher.RemoveTagWatcher(this);
                _dispatcher = null;
            }
        }
    }
}
