/*
 * Two session-enabled web methods pass screen loading and unloading to a new Model Screen, built
 * from the current Application and Session, and return its XML document. Each call builds a fresh
 * Screen, so any state shared between calls must live in Application or Session.
 */
namespace StudioWebView.Controller.Services
{
    using System.ComponentModel;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.Services;
    using System.Web.Script.Services;
    using StudioWebView.Model;
    using System.Xml;

    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class XMLServices : System.Web.Services.WebService 
    {
        /// <summary>
        /// EnableSession makes Session available here, so it can be passed into Screen.
        /// </summary>
        [WebMethod(EnableSession=true)]
        public System.Xml.XmlDocument LoadScreen(string name)
        {
            StudioWebView.Model.Screen XMLScreen = new StudioWebView.Model.Screen(Application, Session);
            return XMLScreen.LoadScreen(name);
        }

        [WebMethod(EnableSession = true)]
        public System.Xml.XmlDocument UnLoadScreen()
        {
            // No name is passed, so Screen works only from the Application and Session it
            // receives.
            StudioWebView.Model.Screen XMLScreen = new StudioWebView.Model.Screen(Application, Session);
            return XMLScreen.UnLoadScreen();
        }
    }
}
