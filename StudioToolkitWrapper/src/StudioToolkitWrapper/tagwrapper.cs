/*
 * Registers tags, keyed by TagInfo with its name and data, in two mirrored dictionaries, and
 * queues subscription changes for the native task. UpdateSubscriptions drains the removal queue
 * before the addition queue. m_subscribeCounts holds per-TagInfo counts: RemoveAll clears them,
 * RemoveSubscriptionByData drops matched entries, and Reset saves and restores them across a task
 * restart. Dispose unsubscribes everything, ends the task, and releases the read, quality and
 * timestamp buffers under the instance lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;


namespace StudioToolkitWrapper
{
    public partial class TagWrapper: IDisposable
    {
        #region privater fields

        /// <summary>
        /// Task number. A value of -1 means no task: EndTask sets it, and IsStarted tests for
        /// greater than -1.
        /// </summary>
        private int m_nTask;
        private Dictionary<uint, TagInfo> m_intToTags;
        /// <summary>
        /// Keyed by TagInfo equality, so the same name with different data gives separate entries.
        /// </summary>
        private Dictionary<TagInfo, uint> m_tagsToInt;
        private List<TagInfo> m_addedForNextRead;
        private List<TagInfo> m_pendingSubscriptionAdd;
        private List<TagInfo> m_pendingSubscriptionRemove;

        #region native pointers
        private unsafe std.NativeReadBuffer* m_readBuffer;

        private unsafe std.NativeQualityBuffer* m_qualitiesBuffer;

        private unsafe std.FileTimeVector* m_timeStampsBuffer;
        #endregion

        #endregion

        /// <summary>
        /// Clears the counts before the loop. It iterates a snapshot from GetTagList rather than
        /// m_tagsToInt while Subscribe runs. It takes no lock itself; Dispose and Reset call it
        /// while holding one.
        /// </summary>
        protected void RemoveAll()
        {
            TagInfo ti = null;

            List<TagInfo> list = null;

            try
            {
                m_subscribeCounts.Clear();
                list = this.GetTagList();
                foreach (TagInfo ti_loopVariable in list)
                {
                    ti = ti_loopVariable;
                    this.Subscribe(ti.TagName, ti.TagData, false);
                }
            }
            finally { }

        }

        protected List<TagInfo> GetTagList()
        {
            List<TagInfo> list = null;

            try
            {
                list = new List<TagInfo>();
                list.AddRange(m_tagsToInt.Keys);
                return list;
            }
            finally { }
        }

        /// <summary>
        /// Ends the task only when the number is non-negative and then sets -1, so a second call
        /// does nothing.
        /// </summary>
        protected void EndTask()
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_nTask >= 0)
                {
                    Module1.UNTaskEnd(m_nTask);
                    m_nTask = -1;
                }
            }
            finally { System.Threading.Monitor.Exit(this); }
        }

        /// <summary>
        /// Updates the Tags switching off, and than switching on.
        /// </summary>
        public void UpdateSubscriptions()
        {
            // Removals go first, then additions.
            this.UpdateSubscriptions(m_pendingSubscriptionRemove, false);
            this.UpdateSubscriptions(m_pendingSubscriptionAdd, true);
        }

        #region IDisposable Members

        /// <summary>
        /// This function releases any resources that were allocated
        /// when this TagWrapper was created and activated.
        /// </summary>
        protected virtual unsafe void Dispose(bool disposing)
        {
            // Releases each read-buffer item's first pointer, clears the buffer, then deletes each
            // of the three buffers when its pointer is non-null. All three fields are nulled
            // afterwards.
            if (disposing)
            {
                System.Threading.Monitor.Enter(this);
                try
                {
                    this.RemoveAll();//unsubscribe,release all tags
                    this.EndTask();
                    for (uint i = 0; i < Module1.GetReadBufferCount(m_readBuffer); ++i)
                    {
                        Module1.ReleaseBuffer(*(void**)Module1.GetReadBufferItem(m_readBuffer, i));

                    }
                    Module1.ClearReadBuffer(m_readBuffer);
                    std.NativeReadBuffer* pDel = m_readBuffer;
                    if (pDel != null)
                        Module1.DeleteReadBuffer(pDel, 1u);

                    std.NativeQualityBuffer* pDelQualities = m_qualitiesBuffer;
                    if (pDelQualities != null)
                        Module1.DeleteQualityBuffer(pDelQualities, 1u);

                    std.FileTimeVector* pDelTimeStamps = m_timeStampsBuffer;
                    if (pDelTimeStamps != null)
                        Module1.DeleteFileTimeBuffer(pDelTimeStamps, 1u);
                    m_readBuffer = null;
                    m_qualitiesBuffer = null;
                    m_timeStampsBuffer = null;

                }
                finally { System.Threading.Monitor.Exit(this); }


            }
        }

        /// <summary>
        /// This function implements the IDisposable interface
        /// and just calls the protected Dispose method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        // tags, will be updated with the next FRW call
        public void RemoveSubscriptionByData(Object data)
        {
            TagInfo el = null;
            TagInfo ti = null;
            List<TagInfo> deleteList = null;
            try
            {
                System.Threading.Monitor.Enter(this);
                deleteList = new List<TagInfo>();
                foreach (TagInfo item in m_tagsToInt.Keys)
                {
                    ti = item;
                    // Compares by reference because the operands are typed object.
                    if (ti.TagData == data)
                        deleteList.Add(ti);
                }
                foreach (TagInfo ti_loopVariable in deleteList)
                {
                    el = ti_loopVariable;
                    // The count entry is dropped before the unsubscribe, for each matched tag.
                    m_subscribeCounts.Remove(el);
                    this.Subscribe(el.TagName, el.TagData, false);
                }
            }
            finally { System.Threading.Monitor.Exit(this); }
        }

        /// <summary>
        /// Counts are copied before RemoveAll clears them and restored after re-subscribing. The
        /// new TagInfo objects equal the old keys by name and data, with the same name hash, so the
        /// saved counts still match them. The restored copy replaces whatever the re-subscribe loop
        /// wrote into m_subscribeCounts.
        /// </summary>
        public void Reset()
        {
            TagInfo ti = null;

            List<TagInfo> list = null;
            try
            {
                System.Threading.Monitor.Enter(this);
                list = this.GetTagList();
                Dictionary<TagInfo, int> counts = new Dictionary<TagInfo, int>(m_subscribeCounts);
                this.RemoveAll();
                this.EndTask();
                this.StartTask();

                // Discards the removals that RemoveAll just queued, so the new task is not sent
                // removals for the old entries.
                m_addedForNextRead.Clear();
                m_pendingSubscriptionAdd.Clear();
                m_pendingSubscriptionRemove.Clear();

                foreach (TagInfo ti_loopVariable in list)
                {
                    ti = ti_loopVariable;
                    this.Subscribe(ti.TagName, ti.TagData, true);
                }
                m_subscribeCounts = counts;
            }
            finally { System.Threading.Monitor.Exit(this); }
        }

        public List<TagInfo> GetSubscribesByTagName(string tagName)
        {
            TagInfo removeInfo = null;
            List<TagInfo> retList=null;

            List<TagInfo> allList = null;

            try
            {
                // Locks only while copying. The matching below runs on the snapshot without the
                // lock.
                lock (this)
                    allList = this.GetTagList();
                retList = new List<TagInfo>();
                // A null name gives an empty list. Matching ignores case by lowering both sides.
                if (tagName != null)
                {
                    tagName = tagName.ToLower();
                    // Several entries can match when one name is subscribed with different data.
                    foreach (TagInfo ti_loopVariable in allList)
                    {
                        removeInfo = ti_loopVariable;
                        if (string.Compare(tagName, removeInfo.TagName.ToLower()) == 0)
                            retList.Add(removeInfo);
                    }
                }
            }
            finally { }
            return retList;
        }

        public int GetTaskNumber()
        {
            return m_nTask;
        }
        
        public bool IsStarted
        {
            get
            {
                return (this.m_nTask > -1);
            }
        }
    }
}
