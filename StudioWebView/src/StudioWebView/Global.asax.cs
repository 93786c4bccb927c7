namespace StudioWebView
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Web;

    /// <summary>
    /// Sets the application and session values the models read, and gives a counted session's
    /// licence back when it ends.
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            Application["SessionCounter"] = 0;
            Application["wcDataServerIPAddress"] = ConfigurationManager.AppSettings["wcDataServerIPAddress"];
            Application["wcTCPPort"] = ConfigurationManager.AppSettings["wcTCPPort"];
        }

        protected void Session_Start(object sender, EventArgs e)
        {
            Session["Counted"] = false;
            Session["AlarmChanged"] = true;
            Session["ChangedExpressions"] = new List<Model.Util.ExprInfo>();
        }

        protected void Session_End(object sender, EventArgs e)
        {
            if (Session["Counted"] is bool && (bool)Session["Counted"])
            {
                lock (Application)
                {
                    Application["SessionCounter"] = (int)Application["SessionCounter"] - 1;
                }
            }
            // A disposed watcher drops its subscriptions, so an open HTMLScreen is left to them.
            foreach (string key in new[] { "StudioAlarm", "StudioTrend", "StudioTag", "StudioExpression" })
            {
                IDisposable o = Session[key] as IDisposable;
                if (o != null)
                    o.Dispose();
            }
        }
    }
}
