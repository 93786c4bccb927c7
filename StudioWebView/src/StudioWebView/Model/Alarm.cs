/*
 * Filters the session's alarms down to what the current area may show, acknowledges alarms for the
 * logged-on user and lists alarm columns. The StudioAlarm under session key "StudioAlarm" holds
 * the alarms. OnAlarmChanged sets the session flag "AlarmChanged", and AlarmData clears it after
 * returning data, so polling clients get null when nothing changed. The current area is the top of
 * "AreaStack", and its Alarm settings decide which items pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using StudioToolkitNet;
using StudioToolkitWrapper;
using MobileAccessConfiguration;
using System.Collections.ObjectModel;
using StudioWebView.Model.Util;
using System.Web.SessionState;

namespace StudioWebView.Model
{
    public class Alarm : ModelBase
    {

        public Alarm(HttpApplicationState appState, HttpSessionState sessionState) 
            : base(appState, sessionState )

        {
        }

        /// <summary>
        /// Returns true if any key matched a current alarm. Unknown keys are skipped, and an empty
        /// array or a missing alarm object gives false.
        /// </summary>
        public bool AckAlarms(string[] keys, string comment, string station)
        {
            StudioAlarm alarm = _sessionState["StudioAlarm"] as StudioAlarm;
            if (alarm == null)
                return false;
            Dictionary<string, AlarmItem> items = alarm.Alarms;
            if (items == null)
                return false;
            AlarmItem item;
            bool ret = false;
            foreach (string key in keys)
            {
                if (items.TryGetValue(key, out item))
                {
                    item.UserName = _sessionState["User"] as string;
                    item.Station = station;
                    item.Comment = comment;
                    alarm.Ack(item);
                    ret = true;
                }
            }
            return ret;
        }


        /// <summary>
        /// Available columns come first, then the selected ones, with duplicates kept. A null
        /// configuration yields code 1.
        /// </summary>
        public ServiceResult Columns(Configuration config)
        {
            if (config == null)
                return new ServiceResult(1, "Not logged on", null);
            ObservableCollection<AlarmColumn> columns = new ObservableCollection<AlarmColumn>();
            foreach (AlarmColumn column in config.GlobalSettings.AlarmAvailableColumns)
                columns.Add(column);
            foreach (AlarmColumn column2 in config.GlobalSettings.AlarmColumns)
                columns.Add(column2);
            return new ServiceResult(0, "", columns);
        }

        /// <summary>
        /// The (bool) unbox throws if the flag was never stored, and an empty area stack throws in
        /// Peek. Both are returned as code 1 with the message.
        /// </summary>
        public ServiceResult AlarmData(bool force)
        {
            try
            {
                //Check if something changed
                bool alarmChanged = (bool)_sessionState["AlarmChanged"];
                if (!alarmChanged && !force)
                    return new ServiceResult(0, "", null); //Nothing changed

                Stack<AreaNode> stack = _sessionState["AreaStack"] as Stack<AreaNode>;
                //Get the alarms
                StudioAlarm alarm = _sessionState["StudioAlarm"] as StudioAlarm;
                if (alarm.Alarms == null)
                    return new ServiceResult(0, "", null);
                AreaNode area = stack.Peek();
                List<AlarmItem> alarms = new List<AlarmItem>();
                foreach (AlarmItem item in alarm.Alarms.Values)
                {
                    if (CheckAreaMatch(item, area))
                        alarms.Add(item);
                }
                _sessionState["AlarmChanged"] = false;
                return new ServiceResult(0, "", alarms);
            }
            catch (Exception e)
            {
                string message = String.Format("[QueryAlarmData]: Error to retrieve alarm data (Message: {0}, Stack Trace {1})", e.Message, e.StackTrace);
                return new ServiceResult(1, message, null);
            }
        }

        public bool CheckAreaMatch(AlarmItem item, AreaNode area)
        {
            MobileAccessConfiguration.Alarm alarm = area.Alarm;
            // Bounds are inclusive: with PriorityFrom 1 and PriorityTo 500, priority 500 passes
            // and 501 fails.
            if (item.Priority < alarm.PriorityFrom || item.Priority > alarm.PriorityTo)
                return false; //Does not match priority filter
            // An empty SelectionFilter accepts any selection; otherwise the whole string must
            // match, ignoring case.
            if (alarm.SelectionFilter.Length > 0 && String.Compare(alarm.SelectionFilter, item.Selection, true) != 0)
                return false; //Does not match selection filter

            //Check if its one of the allowed groups
            if (!alarm.CheckGroup(item.Group))
                return false;

            if (alarm.OnlyProcessValues)
            {
                // Only alarms whose tag is one of the area's process values, compared without
                // regard to case, are kept.
                IEnumerable<ProcessValue> matches = area.ProcessValues.Where(a => (String.Compare(a.TagName, item.TagName, true) == 0));
                return (matches.Count() != 0);
            }

            return true;
        }

        /// <summary>
        /// Relies on the alarm's Tag holding its session, so one static handler can flag the right
        /// session.
        /// </summary>
        public static void OnAlarmChanged(object sender, StudioAlarmEventArgs e)
        {
            StudioAlarm alarm = sender as StudioAlarm;
            HttpSessionState session = alarm.Tag as HttpSessionState;
            session["AlarmChanged"] = true;
        }
    }
}
