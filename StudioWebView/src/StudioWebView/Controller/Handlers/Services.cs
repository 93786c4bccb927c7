/*
 * Answers JSON-RPC calls by mapping each named method to a call on a new model object:
 * configuration, trend, security, tag expression, alarm or images. All of these except the
 * security one are built from the application and session state. Because the handler asks for
 * session state, these models can keep per-user data between calls, such as the "Config" entry the
 * alarm columns lookup reads.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Jayrock.JsonRpc;
using Jayrock.JsonRpc.Web;
using StudioWebView.Model;
using StudioWebView.Model.Util;

namespace StudioWebView.Controller.Handlers
{
	public class Services : JsonRpcHandler, IRequiresSessionState
	{
		/// <summary>
		/// Reports that an instance is not to be used for more than one request.
		/// </summary>
		public bool IsReusable
		{
			get { return false; }
		}

		[JsonRpcMethod("getGlobalSettings")]
		public ServiceResult GetGlobalSettings()
		{
			MAConfiguration maConfig = new MAConfiguration(Application, Session);
			return maConfig.GlobalSettings();
		}

		[JsonRpcMethod("getScreens")]
		public ServiceResult GetScreens()
		{
			MAConfiguration maConfig = new MAConfiguration(Application, Session);
			return maConfig.Screens();
		}

		[JsonRpcMethod("navigateTo")]
		public ServiceResult NavigateTo(string areaName, Page page)
		{
			MAConfiguration maConfig = new MAConfiguration(Application, Session);
			return maConfig.SetNavigationPoint(areaName, page);
		}

		/// <summary>
		/// Start and end arrive as tick counts and pass unchanged to Trend, together with the
		/// sample count and both timeouts.
		/// </summary>
		[JsonRpcMethod("setTrendQuery")]
		public ServiceResult SetTrendQuery(string[] tags, Int64 startTicks, Int64 endTicks, Int32 numSamples, Int32 shortTimeOut, Int32 longTimeOut)
		{
			Trend trend = new Trend(Application, Session);
			return trend.SetTrendQuery(tags, startTicks, endTicks, numSamples, shortTimeOut, longTimeOut);
		}

		[JsonRpcMethod("queryTrendData")]
		public ServiceResult QueryTrendData()
		{
			Trend trend = new Trend(Application, Session);
			return trend.TrendData();
		}

		[JsonRpcMethod("getSecurityLevels")]
		public ServiceResult SecurityLevels()
		{
			// Unlike the other models, this one is built without state, and the session is handed
			// to SecurityLevels instead.
			SecuritySystem securitySystem = new SecuritySystem();
			return securitySystem.SecurityLevels(Session);
		}

		[JsonRpcMethod("queryTagData")]
		public ServiceResult QueryTagData()
		{
			TagExpression tagExpression = new TagExpression(Application, Session);
			return tagExpression.TagData();
		}

		[JsonRpcMethod("writeTag")]
		public ServiceResult WriteTag(string tag, string value)
		{
            TagExpression tagExpression = new TagExpression(Application, Session);
			// The caller's REMOTE_HOST server variable is passed along with the write, as it is
			// for executeCommand and ackAlarms.
			return tagExpression.WriteTag(tag, value, Request.ServerVariables["REMOTE_HOST"]);
		}

        [JsonRpcMethod("requestEvents")]
        public ServiceResult RequestEvents()
        {
            // The CORS header lets browser pages from any origin read this response; requestEvents
            // is the only method that sets it.
            Response.AppendHeader("Access-Control-Allow-Origin", "*");

            TagExpression tagExpression = new TagExpression(Application, Session);
            return tagExpression.GetChangedExpressions();
        }

        [JsonRpcMethod("executeCommand")]
        public ServiceResult ExecuteCommand(string commandId, COMMAND_EVENT eventType)
        {
            TagExpression tagExpression = new TagExpression(Application, Session);
            return tagExpression.ExecuteCommand(commandId, eventType, Request.ServerVariables["REMOTE_HOST"]);
        }

        [JsonRpcMethod("setActionValue")]
        public ServiceResult SetActionValue(SetValueData data)
        {
            TagExpression tagExpression = new TagExpression(Application, Session);
            return tagExpression.SetActionValue(data);
        }

        /// <summary>
        /// Returns a plain bool rather than a ServiceResult, and passes the client host like
        /// writeTag and executeCommand do.
        /// </summary>
        [JsonRpcMethod("ackAlarms")]
        public bool AckAlarms(string[] keys, string comment)
        {
            Alarm alarm = new Alarm(Application, Session);
            return alarm.AckAlarms(keys, comment, Request.ServerVariables["REMOTE_HOST"]);
        }

        [JsonRpcMethod("getAlarmColumns")]
        public ServiceResult GetAlarmColumns()
        {
            Alarm alarm = new Alarm(Application, Session);
            // The "as" cast gives null when "Config" is missing from the session or holds another
            // type, and Columns then answers "Not logged on".
            return alarm.Columns(Session["Config"] as MobileAccessConfiguration.Configuration);
        }

        [JsonRpcMethod("queryAlarmData")]
        public ServiceResult QueryAlarmData(bool force)
        {
            Alarm alarm = new Alarm(Application, Session);
            return alarm.AlarmData(force);
        }

        [JsonRpcMethod("loadImages")]
        public ServiceResult LoadImages(string imageName)
        {
            Images images = new Images(Application, Session);
            return images.Load(imageName);
        }
        
        /// <summary>
        /// Returning null for "help" and "test" means the handler offers no such feature; every
        /// other name falls through to the base lookup.
        /// </summary>
        protected override object GetFeatureByName(string name)
		{
			if (name == "help" || name == "test")
			{
				return null;
			}
			else
			{
				return base.GetFeatureByName(name);
			}
		}   
	}
}
