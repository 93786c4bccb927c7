using System;
using System.Collections.Generic;

namespace StudioToolkitWrapper
{
    /// <summary>
    /// The native half of AlarmWrapper: one runtime alarm watcher, named by the wrapper, whose
    /// queue holds the alarms that changed since the last dequeue.
    /// </summary>
    public partial class AlarmWrapper
    {
        /// <summary>
        /// Registers the watcher and loads the current alarms; on failure the wrapper stays
        /// uninitialized and the next CheckAlarms tries again.
        /// </summary>
        private unsafe void Init()
        {
            fixed (char* name = m_watcherName)
            {
                if (Module1.ALWatcherRegister(name, m_timeOut, m_queueSize) != 0)
                    return;
            }
            LoadAlarms();
            m_changedAlarms = null;
            m_isInitialized = true;
        }

        /// <summary>
        /// Null when nothing changed. A lost watcher (unpolled past its timeout, or its queue
        /// overflowed) is registered again, which reloads the alarms and reports Reloaded.
        /// </summary>
        private unsafe List<AlarmItem> DequeueAlarms()
        {
            List<AlarmItem> changed = null;
            CAlarmItem item;
            int result;
            fixed (char* name = m_watcherName)
            {
                while ((result = Module1.ALWatcherDequeueAlarm(name, &item)) == 1)
                {
                    if (changed == null)
                        changed = new List<AlarmItem>();
                    changed.Add(ConvertAlarmItem(&item));
                }
            }
            if (result < 0)
            {
                m_isInitialized = false;
                Init();
                return null;
            }
            return changed;
        }

        private static DateTime ToDate(long fileTime)
        {
            return fileTime == 0 ? DateTime.MinValue : DateTime.FromFileTime(fileTime);
        }

        /// <summary>
        /// The Key is the tag name and the alarm type: one alarm per tag and limit.
        /// </summary>
        private unsafe AlarmItem ConvertAlarmItem(CAlarmItem* p)
        {
            int state;
            AlarmItem ai = new AlarmItem();
            ai.TagName = new string(p->tagName);
            ai.Type = (AlarmType)p->type;
            ai.AckReq = p->ackReq != 0;
            ai.Active = p->active != 0;
            ai.Priority = p->priority;
            ai.Group = p->group;
            ai.Bias = p->bias;
            ai.ColorBG = p->colorBG;
            ai.ColorFG = p->colorFG;
            ai.Value = p->value;
            ai.PreviousValue = p->previousValue;
            ai.StartTime = ToDate(p->startTime);
            ai.AckTime = ToDate(p->ackTime);
            ai.StopTime = ToDate(p->stopTime);
            ai.EventTime = ToDate(*(long*)Module1.ALGetEventTimeFromItem(p, &state));
            ai.Message = new string(p->message);
            ai.Selection = new string(p->selection);
            ai.UserName = new string(p->userName);
            ai.UserFullName = new string(p->userFullName);
            ai.Station = new string(p->station);
            ai.Substate = new string(p->substate, 0, 10).TrimEnd('\0');
            ai.Comment = new string(p->comment.text, 0, (int)Module1.GetBufferValueLength(&p->comment));
            ai.Key = ai.TagName + "/" + ai.Type;
            return ai;
        }

        private unsafe void ReleaseAlarms()
        {
            fixed (char* name = m_watcherName)
                Module1.ALWatcherUnregister(name);
            m_isInitialized = false;
        }
    }
}
