namespace StudioWebView.Model
{
    using System;
    using System.Web;
    using System.Web.SessionState;

    /// <summary>
    /// Base of the models: each is built per call over the application and session state.
    /// </summary>
    public class ModelBase
    {
        protected HttpApplicationState _appState;
        protected HttpSessionState _sessionState;

        public ModelBase(HttpApplicationState appState, HttpSessionState sessionState)
        {
            _appState = appState;
            _sessionState = sessionState;
        }

        protected static DateTime JSTicks2DateTime(long ticks)
        {
            return Util.TrendData.JSTicks2DateTime(ticks);
        }
    }
}
