/*
 * LoadScreen builds a ScreenData from the session's expression and tag watchers and returns its
 * markup. It keeps the screen in session as HTMLScreen only when the user's SecurityLevels allow
 * its level. UnLoadScreen drops the screen and clears the list of changed expressions. The earlier
 * screen is disposed first, so a session holds at most one.
 */
namespace StudioWebView.Model
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.SessionState;
    using System.Xml;
    using StudioToolkitNet;
    using StudioWebView.Model.Util;

    /// <summary>
    /// The session's open screen (HTMLScreen): loading one releases the one before.
    /// </summary>
    public class Screen : ModelBase
    {
        public Screen(HttpApplicationState appState, HttpSessionState sessionState)
            : base(appState, sessionState)
        {
        }

        private static XmlDocument ErrorDocument(string message)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("error")).InnerText = message;
            return doc;
        }

        private void Release()
        {
            ScreenData screen = _sessionState["HTMLScreen"] as ScreenData;
            if (screen != null)
                screen.Dispose();
            _sessionState["HTMLScreen"] = null;
        }

        /// <summary>
        /// The screen as widget markup, or an error document: the user needs the screen's
        /// security level.
        /// </summary>
        public XmlDocument LoadScreen(string name)
        {
            try
            {
                // Releasing first means a failed or refused load also leaves the session with no
                // screen.
                Release();
                ScreenData screen = new ScreenData(name, _sessionState["StudioExpression"] as StudioExpression, _sessionState["StudioTag"] as StudioTag, _appState, _sessionState);
                bool[] securityLevels = _sessionState["SecurityLevels"] as bool[];
                // With no SecurityLevels, every screen is refused. A level past the array's end
                // throws and comes back through the catch as an error document.
                if (securityLevels == null || !securityLevels[screen.Security])
                {
                    screen.Dispose();
                    return ErrorDocument("Access denied, user does not have access to this screen");
                }
                _sessionState["HTMLScreen"] = screen;
                // The list is recreated when it is absent, so it exists whenever a screen is held.
                if (_sessionState["ChangedExpressions"] == null)
                    _sessionState["ChangedExpressions"] = new List<ExprInfo>();
                return screen.HtmlDoc;
            }
            catch (Exception e)
            {
                // Any failure, including one in ScreenData's constructor, becomes an error element
                // carrying the exception's message instead of being thrown.
                return ErrorDocument(e.Message);
            }
        }

        public XmlDocument UnLoadScreen()
        {
            Release();
            List<ExprInfo> changed = _sessionState["ChangedExpressions"] as List<ExprInfo>;
            if (changed != null)
                changed.Clear();
            XmlDocument doc = new XmlDocument();
            // An empty div is what stands for no screen.
            doc.AppendChild(doc.CreateElement("div"));
            return doc;
        }
    }
}
