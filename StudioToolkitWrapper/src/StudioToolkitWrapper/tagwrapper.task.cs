using System;
using System.Collections.Generic;

namespace StudioToolkitWrapper
{
    /// <summary>
    /// The native task half of TagWrapper: subscriptions are registered as tag events of one
    /// runtime task, whose messages carry each TagInfo's Key.
    /// </summary>
    public partial class TagWrapper
    {
        private const int MaxValueLength = 1024;
        private uint m_nextKey;
        // The subscribes of an entry beyond its first; RemoveAll and RemoveSubscriptionByData drop them.
        private Dictionary<TagInfo, int> m_subscribeCounts = new Dictionary<TagInfo, int>();

        public unsafe TagWrapper()
        {
            m_intToTags = new Dictionary<uint, TagInfo>();
            m_tagsToInt = new Dictionary<TagInfo, uint>();
            m_addedForNextRead = new List<TagInfo>();
            m_pendingSubscriptionAdd = new List<TagInfo>();
            m_pendingSubscriptionRemove = new List<TagInfo>();
            m_readBuffer = Module1.NewBuffer<std.NativeReadBuffer>();
            m_qualitiesBuffer = Module1.NewBuffer<std.NativeQualityBuffer>();
            m_timeStampsBuffer = Module1.NewBuffer<std.FileTimeVector>();
            m_nTask = -1;
        }

        public unsafe void StartTask()
        {
            lock (this)
            {
                fixed (char* name = "TagWrapper")
                    m_nTask = Module1.UNTaskInit(name, null, 0);
            }
        }

        /// <summary>
        /// Enabling an entry that is already subscribed (same name and data) only counts it.
        /// Disabling returns whether the entry was found; the last one queues the native release
        /// for UpdateSubscriptions.
        /// </summary>
        public bool Subscribe(string tagName, object tagData, bool enable)
        {
            lock (this)
            {
                TagInfo ti = new TagInfo();
                ti.TagName = tagName;
                ti.TagData = tagData;
                uint key;
                int count;
                if (enable)
                {
                    if (m_tagsToInt.ContainsKey(ti))
                    {
                        m_subscribeCounts.TryGetValue(ti, out count);
                        m_subscribeCounts[ti] = count + 1;
                        return true;
                    }
                    ti.Key = ++m_nextKey;
                    ti.IsSubscribed = true;
                    m_intToTags.Add(ti.Key, ti);
                    m_tagsToInt.Add(ti, ti.Key);
                    m_pendingSubscriptionAdd.Add(ti);
                    m_addedForNextRead.Add(ti);
                    return true;
                }
                if (!m_tagsToInt.TryGetValue(ti, out key))
                    return false;
                if (m_subscribeCounts.TryGetValue(ti, out count))
                {
                    if (count > 1) m_subscribeCounts[ti] = count - 1; else m_subscribeCounts.Remove(ti);
                    return true;
                }
                ti = m_intToTags[key];
                ti.IsSubscribed = false;
                m_intToTags.Remove(key);
                m_tagsToInt.Remove(ti);
                m_addedForNextRead.Remove(ti);
                m_pendingSubscriptionRemove.Add(ti);
                return true;
            }
        }

        /// <summary>
        /// Registers (or unregisters and releases) the tag events of the entries, then clears the
        /// list. Nothing happens while no task runs: Reset subscribes everything again.
        /// </summary>
        protected unsafe void UpdateSubscriptions(List<TagInfo> tagList, bool enable)
        {
            lock (this)
            {
                if (tagList.Count == 0 || m_nTask < 0)
                    return;
                CVar[] vars = new CVar[tagList.Count];
                CUniMessage[] messages = new CUniMessage[tagList.Count];
                for (int i = 0; i < tagList.Count; i++)
                {
                    if (enable)
                        tagList[i].Attach();
                    if (tagList[i].GetVar() != IntPtr.Zero)
                        vars[i] = *(CVar*)tagList[i].GetVar();
                    fixed (CUniMessage* message = &messages[i])
                        Module1.UNMakeMessage(message, m_nTask, 0, 0, tagList[i].Key, 0, null);
                }
                fixed (CVar* v = vars)
                fixed (CUniMessage* m = messages)
                    Module1.UNPrepareEventBlock(m_nTask, v, m, vars.Length, enable ? 1 : 0);
                if (!enable)
                    foreach (TagInfo ti in tagList)
                        ti.Dispose();
                tagList.Clear();
            }
        }

        /// <summary>
        /// The tags whose events fired since the last call, plus the newly registered ones, with
        /// their values read. Null when there are none; a lost task is ended, so the dispatcher
        /// resets the wrapper.
        /// </summary>
        public unsafe TagInfo[] GetChangedTags()
        {
            lock (this)
            {
                if (m_nTask < 0)
                    return null;
                List<TagInfo> changed = m_addedForNextRead.FindAll(ti => ti.GetVar() != IntPtr.Zero);
                m_addedForNextRead.RemoveAll(ti => ti.GetVar() != IntPtr.Zero);
                if (!Module1.ReadMessages(m_nTask, key =>
                {
                    TagInfo ti;
                    if (m_intToTags.TryGetValue(key, out ti) && !changed.Contains(ti))
                        changed.Add(ti);
                }))
                {
                    this.EndTask();
                    return null;
                }
                if (changed.Count == 0)
                    return null;

                uint n = (uint)changed.Count;
                char** values = Module1.ReserveTexts(m_readBuffer, n, MaxValueLength);
                ushort* qualities = (ushort*)Module1.Reserve((void**)&m_qualitiesBuffer->Items, &m_qualitiesBuffer->Count, &m_qualitiesBuffer->Capacity, n, sizeof(ushort));
                _FILETIME* times = (_FILETIME*)Module1.Reserve((void**)&m_timeStampsBuffer->Items, &m_timeStampsBuffer->Count, &m_timeStampsBuffer->Capacity, n, sizeof(_FILETIME));
                CVar[] vars = new CVar[n];
                for (int i = 0; i < n; i++)
                    vars[i] = *(CVar*)changed[i].GetVar();
                fixed (CVar* v = vars)
                    Module1.UNReadStringBlock(v, (int)n, values, MaxValueLength, qualities, times);
                for (int i = 0; i < n; i++)
                {
                    changed[i].TagValue = new string(values[i]);
                    changed[i].IsBad = qualities[i] != 192;
                }
                return changed.ToArray();
            }
        }

        public unsafe void Write(string tagName, string value, string user, string station)
        {
            lock (this)
            {
                CVar var;
                fixed (char* name = tagName, v = value, u = user, s = station)
                {
                    if (Module1.DBGetVar(&var, name) != 0)
                        Module1.UNWriteStringAsUser(&var, v, m_nTask, u, s);
                }
            }
        }
    }
}
