/*
 * Handles session logon and logout through RemoteAuthentication. Logon enforces a connection limit
 * shared by the whole application through Application["SessionCounter"] and counts each session
 * once. It then stores the user name and the security-level array in the session for the other
 * models to check. Logout disposes and clears each per-session toolkit object before abandoning
 * the session.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Jayrock.JsonRpc.Web;
using StudioToolkitNet;
using StudioToolkitWrapper;
using StudioWebView.Model.Util;

namespace StudioWebView.Model
{
    public class SecuritySystem
    {

        public enum LogonStatus
        {
            Success, 
            InvalidLogon,
            AccessDenied,
            ServerFail,
            LicenseCountError
        };

        /// <summary>
        /// Each stored object is disposed before its key is cleared, and Abandon then ends the
        /// session. The method always returns true.
        /// </summary>
        public bool Logout(HttpSessionState sessionState)
        {
            sessionState["User"] = null;
            sessionState["SecurityLevels"] = null;
            IDisposable o = sessionState["StudioAlarm"] as IDisposable;
            if (o != null)
                o.Dispose();
            o = sessionState["StudioTrend"] as IDisposable;
            if (o != null)
                o.Dispose();
            o = sessionState["StudioTag"] as IDisposable;
            if (o != null)
                o.Dispose();
            o = sessionState["StudioExpression"] as IDisposable;
            if (o != null)
                o.Dispose();

            sessionState["StudioAlarm"] = null;
            sessionState["StudioTrend"] = null;
            sessionState["StudioTag"] = null;
            sessionState["StudioExpression"] = null;
            
            sessionState["ConfigTimeStamp"] = DateTime.MinValue;
            sessionState["Config"] = null;

            
            sessionState.Abandon();
            return true;
        }


        public ServiceResult SecurityLevels(HttpSessionState sessionState)
        {
            return new ServiceResult(0, "", sessionState["SecurityLevels"] as bool[]);
        }

        /// <summary>
        /// Every outcome returns code 0 with a LogonStatus in Data, so callers must read Data to
        /// tell success from failure. Exceptions are not caught here, but finally disposes the
        /// connection and authenticator on every path, including early returns.
        /// </summary>
        public ServiceResult Logon(HttpApplicationState Application, HttpSessionState Session, string user, string password)
        {

            int sessionCounter = (int)Application["SessionCounter"];

            StudioToolkitConnection connection = null;
            RemoteAuthentication RA = null;
            try
            {
                connection = new StudioToolkitConnection(Application, Session);
                // The limit is checked before this session is counted. With a limit of 5 and 5
                // sessions counted, even a session counted earlier is refused.
                if (sessionCounter>= UN.GetMaxSMAConnections())
                {
                    return new ServiceResult(0, "License not available", SecuritySystem.LogonStatus.LicenseCountError);
                }

                // The lock serializes the increment. Session["Counted"] must already hold a bool,
                // and it keeps repeated logons from one session from counting twice. Counting
                // happens before the password is checked.
                lock (Application)
                {
                    if (!(bool)(Session["Counted"]))
                    {
                        Session["Counted"] = true;
                        sessionCounter++;
                        Application["SessionCounter"] = sessionCounter;
                    }
                }

                RA = new RemoteAuthentication(connection.Connection.Handle);
                if (!RA.Logon(user, password))
                {
                    return new ServiceResult(0, "Invalid user name or password", SecuritySystem.LogonStatus.InvalidLogon);
                }
                bool[] securityLevels = RA.GetSecurityLevelArray(false);
                Session["User"] = user;
                Session["SecurityLevels"] = securityLevels;
                return new ServiceResult(0, "", SecuritySystem.LogonStatus.Success);
            }
            finally
            {
                if(connection!=null)
                    connection.Dispose();
                if(RA!=null)
                    RA.Dispose();
            }


        }
    }
}
