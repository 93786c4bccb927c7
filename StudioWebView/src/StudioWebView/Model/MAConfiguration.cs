/*
 * The model is built anew on each call. Its constructor reloads the session's copy of the Mobile
 * Access configuration when the file is newer than the stamp kept in session. Then, if a user is
 * set but no StudioTag exists yet, it creates the session's four runtime watchers and an area
 * stack rooted at the configuration's root area. GlobalSettings, Screens and SetNavigationPoint
 * read that session state. Navigation moves the stack and shifts tag subscriptions from the old
 * area to the new one. Global.Session_End disposes the four watchers.
 */
namespace StudioWebView.Model
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Web;
    using System.Web.SessionState;
    using MobileAccessConfiguration;
    using StudioToolkitNet;
    using StudioToolkitWrapper;
    using StudioWebView.Model.Util;

    /// <summary>
    /// The session's Mobile Access configuration (reloaded when its file changes) and, once a user
    /// is logged on, the session's runtime objects and its stack of areas.
    /// </summary>
    public class MAConfiguration : ModelBase
    {
        public MAConfiguration(HttpApplicationState appState, HttpSessionState sessionState)
            : base(appState, sessionState)
        {
            LoadConfiguration();
            // The StudioTag entry marks the runtime objects as made, so they are created once per
            // session. If no configuration is loaded, CreateRuntimeObjects returns without them,
            // and a later call tries again.
            if (_sessionState["User"] != null && _sessionState["StudioTag"] == null)
                CreateRuntimeObjects();
        }

        private void LoadConfiguration()
        {
            string file = System.Configuration.ConfigurationManager.AppSettings["MAConfigurationFile"];
            // The stamp comes from the file's path under the runtime's web folder, while the
            // contents are read by the bare name through Helpers.ReadWebFile.
            DateTime stamp = File.GetLastWriteTimeUtc(Path.Combine(Marshal.PtrToStringUni(AP.GetAppWebPathEx()), file));
            object loaded = _sessionState["ConfigTimeStamp"];
            // The read is skipped when a configuration is held and its stamp is not older than the
            // file's. A missing configuration or stamp forces a reload.
            if (_sessionState["Config"] != null && loaded is DateTime && (DateTime)loaded >= stamp)
                return;
            using (StudioToolkitConnection connection = new StudioToolkitConnection(_appState, _sessionState))
            {
                byte[] data = connection.IsConnected ? Helpers.ReadWebFile(file) : null;
                // Without a connection or the file, any older configuration stays in session with
                // its old stamp, so the next call tries the read again.
                if (data == null)
                    return;
                _sessionState["Config"] = new DataContractSerializer(typeof(Configuration)).ReadObject(new MemoryStream(data));
                _sessionState["ConfigTimeStamp"] = stamp;
            }
        }

        private void CreateRuntimeObjects()
        {
            Configuration config = _sessionState["Config"] as Configuration;
            if (config == null)
                return;
            string host = _appState["wcDataServerIPAddress"] as string;
            // int.Parse throws when wcTCPPort is missing or not a number, and the exception leaves
            // the constructor.
            int port = int.Parse(_appState["wcTCPPort"] as string);
            StudioAlarm alarm = new StudioAlarm(host, port, ProtectedData.USER, ProtectedData.PASSWORD);
            // Every session's alarm gets the same static handler, and the alarm's Tag holds the
            // session it belongs to.
            alarm.Tag = _sessionState;
            alarm.AlarmChanged += Alarm.OnAlarmChanged;
            _sessionState["StudioAlarm"] = alarm;
            _sessionState["StudioTrend"] = new StudioTrend(host, port, ProtectedData.USER, ProtectedData.PASSWORD);
            _sessionState["StudioTag"] = new StudioTag(host, port, ProtectedData.USER, ProtectedData.PASSWORD);
            _sessionState["StudioExpression"] = new StudioExpression(host, port, ProtectedData.USER, ProtectedData.PASSWORD);
            Stack<AreaNode> stack = new Stack<AreaNode>();
            stack.Push(config.RootArea);
            _sessionState["AreaStack"] = stack;
            new TagExpression(_appState, _sessionState).SubscribeTag(config.RootArea, true);
        }

        public ServiceResult GlobalSettings()
        {
            // A pending CheckSessionResult is returned once in place of the settings and then
            // cleared, so the next call gets the settings.
            ServiceResult check = _sessionState["CheckSessionResult"] as ServiceResult;
            if (check != null)
            {
                _sessionState["CheckSessionResult"] = null;
                return check;
            }
            Configuration config = _sessionState["Config"] as Configuration;
            if (config == null)
                return new ServiceResult(1, "The Mobile Access configuration could not be read", null);
            return new ServiceResult(0, "", config.GlobalSettings);
        }

        public ServiceResult Screens()
        {
            Stack<AreaNode> stack = _sessionState["AreaStack"] as Stack<AreaNode>;
            if (stack == null)
                return new ServiceResult(1, "Not logged on", null);
            // The screens are those of the area on top of the stack.
            return new ServiceResult(0, "", stack.Peek().Screens);
        }

        /// <summary>
        /// Enters a child area of the current one, or goes back to an area on the stack; the
        /// subscribed process values follow the current area.
        /// </summary>
        public ServiceResult SetNavigationPoint(string areaName, Page page)
        {
            Stack<AreaNode> stack = _sessionState["AreaStack"] as Stack<AreaNode>;
            if (stack == null)
                return new ServiceResult(1, "Not logged on", false);
            AreaNode current = stack.Peek();
            // With the stack Root>A (A on top), a child B of A is pushed to give Root>A>B. Naming
            // Root pops back to Root. A name that is neither a child nor on the stack gives code 2
            // and leaves the stack as it was. A child is tried first, so a child that shares an
            // ancestor's name is entered.
            AreaNode child = current.Children == null ? null : current.Children.FirstOrDefault(a => a.Name == areaName);
            if (child != null)
                stack.Push(child);
            else if (stack.Any(a => a.Name == areaName))
                while (stack.Peek().Name != areaName)
                    stack.Pop();
            else
                return new ServiceResult(2, "Unknown area " + areaName, false);

            TagExpression tagExpression = new TagExpression(_appState, _sessionState);
            // current was taken before the move, so its tags are unsubscribed and the new top's
            // are subscribed. When areaName is the current area, both calls act on that one area,
            // first off and then on.
            tagExpression.SubscribeTag(current, false);
            tagExpression.SubscribeTag(stack.Peek(), true);
            // The alarms are marked as changed, as a new session starts marked.
            _sessionState["AlarmChanged"] = true;
            return new ServiceResult(0, "", true);
        }
    }
}
