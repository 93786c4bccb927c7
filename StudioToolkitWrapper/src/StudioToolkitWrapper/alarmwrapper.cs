/*
 * Keeps a dictionary of current alarms keyed by AlarmItem.Key and hands out batches of changed
 * alarms. CheckAlarms runs Init lazily; Reset clears the flag so the next CheckAlarms runs Init
 * again. Only when the previous batch has been taken does it dequeue a new one and merge it into
 * the dictionary, dropping alarms that are neither active nor awaiting acknowledgement.
 * ChangedAlarms and Reloaded are read-once: reading either clears it. LoadAlarms rebuilds the
 * whole dictionary from the native list and raises the Reloaded flag.
 */
using System;
using System.Collections.Generic;

namespace StudioToolkitWrapper
{
    public partial class AlarmWrapper : IDisposable
    {
        private string m_watcherName;

        private List<AlarmItem> m_changedAlarms;
        private Dictionary<string, AlarmItem> m_currentAlarms;
        private bool m_isInitialized = false;
        private bool m_isReloaded = false;

        private uint m_timeOut;
        private uint m_queueSize;

        private unsafe void LoadAlarms()
        {
            CAlarmItem* p;
            AlarmItem ai = null;

            int totalItems = Module1.ALGetListAlarmSize();
            m_currentAlarms = new Dictionary<string, AlarmItem>();

            for (int i = 0; i < totalItems; ++i)
            {
                p = Module1.ALGetAlarmItem(i);
                // The scan stops at the first null item, or at an item whose leading 16-bit field
                // is zero and whose buffer value at that fixed offset is empty. Entries after that
                // item are not read.
                if (p == null || (*(ushort*)p == 0 && Module1.GetBufferValueLength((BufferValue*)((byte*)p + 684)) == 0))
                    break;
                ai = ConvertAlarmItem(p);
                // When two items share a key, the later one overwrites the earlier.
                m_currentAlarms[ai.Key] = ai;
            }
            m_isReloaded = true;
        }

        public AlarmWrapper(string watcherName, uint dwTimeOut, uint dwQueueSize)
        {
            m_watcherName = watcherName;
            m_timeOut = dwTimeOut;
            m_queueSize = dwQueueSize;
        }

        
        public Dictionary<string, AlarmItem> Alarms
        {
            get
            {
                return m_currentAlarms;
            }
        }

        public void Reset()
        {
            m_isInitialized = false;
        }

        /// <summary>
        /// Hands over the pending batch and clears it. A second read returns null until CheckAlarms
        /// dequeues again. An empty batch also yields null.
        /// </summary>
        public List<AlarmItem> ChangedAlarms
        {
            get
            {
                if (m_changedAlarms == null || m_changedAlarms.Count == 0)
                {
                    m_changedAlarms = null;
                    return null;
                }
                else
                {
                    List<AlarmItem> tmp = m_changedAlarms;
                    m_changedAlarms = null;
                    return tmp;
                }
                

            }
        }

        public bool Reloaded
        {
            get
            {
                bool tmp = m_isReloaded;
                m_isReloaded = false;
                return tmp;
            }
        }
        
        public void CheckAlarms()
        {
            if (!m_isInitialized)
                Init();
            // If Init did not set the flag, nothing happens now, and Init is retried on the next
            // call.
            if (!m_isInitialized)
                return;

            // A batch not yet read through ChangedAlarms blocks new dequeues, so changes wait in
            // the native queue.
            if (m_changedAlarms == null)
            {
                m_changedAlarms = DequeueAlarms();
                if (m_changedAlarms != null)
                {
                    foreach (AlarmItem a in m_changedAlarms)
                    {
                        m_currentAlarms[a.Key] = a;
                        // Each item is stored first and then removed when it is inactive and needs
                        // no acknowledgement. The ContainsKey test is therefore always true at
                        // this point.
                        if (!a.AckReq && !a.Active && m_currentAlarms.ContainsKey(a.Key))
                            m_currentAlarms.Remove(a.Key);
                    }
                }
            }
            

        }
      

        #region IDisposable Members

        /// <summary>
        /// This function releases any resources that were allocated
        /// when this AlarmWrapper was created and activated.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseAlarms();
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
    }
}
