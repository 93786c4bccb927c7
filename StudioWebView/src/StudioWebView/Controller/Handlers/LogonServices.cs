/*
 * Exposes logon and logout as JSON-RPC methods, passing the current Application and Session
 * objects to a new SecuritySystem on each call. Both methods add a wildcard cross-origin header
 * before doing any work.
 */
using System.Web;
using StudioToolkitNet;
using StudioToolkitWrapper;
using MobileAccessConfiguration;
using Jayrock.JsonRpc.Web;
using StudioWebView.Model;
using StudioWebView.Model.Util;
using Jayrock.JsonRpc;
using System.Web.SessionState;

namespace StudioWebView.Controller.Handlers
{
    public class LogonServices : JsonRpcHandler, IRequiresSessionState
    {
        /// <summary>
        /// Returning false tells ASP.NET to create a new handler instance for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        [JsonRpcMethod("logout")]
        public bool Logout()
        {
            Response.AppendHeader("Access-Control-Allow-Origin", "*");

            SecuritySystem securitySystem = new SecuritySystem();
            return securitySystem.Logout(Session);
        }

        [JsonRpcMethod("logon")]
        public ServiceResult Logon(string user, string password)
        {
            Response.AppendHeader("Access-Control-Allow-Origin", "*");
            SecuritySystem securitySystem = new SecuritySystem();

            return securitySystem.Logon(Application, Session, user, password);

        }

        /// <summary>
        /// The "help" and "test" names get no feature object; every other name goes to the base
        /// handler.
        /// </summary>
        protected override object GetFeatureByName(string name)
        {
            if (name == "help" || name == "test") return null;
            return base.GetFeatureByName(name);
        }

    }
}
