/*
 * Load opens a short-lived toolkit connection, reads the image from the runtime's web folder and
 * returns it as a base64 data URL. It returns code 1 when there is no connection or no such file.
 */
namespace StudioWebView.Model
{
    using System;
    using System.IO;
    using System.Web;
    using System.Web.SessionState;
    using StudioToolkitWrapper;
    using StudioWebView.Model.Util;

    /// <summary>
    /// Images of the screens, read from the runtime's web folder and sent as data URLs.
    /// </summary>
    public class Images : ModelBase
    {
        public Images(HttpApplicationState appState, HttpSessionState sessionState)
            : base(appState, sessionState)
        {
        }

        public ServiceResult Load(string imageName)
        {
            using (StudioToolkitConnection connection = new StudioToolkitConnection(_appState, _sessionState))
            {
                byte[] data = connection.IsConnected ? Helpers.ReadWebFile(imageName) : null;
                if (data == null)
                    return new ServiceResult(1, "Image not found: " + imageName, null);
                string type = Path.GetExtension(imageName).TrimStart('.').ToLower();
                // The MIME subtype is the lower-cased extension, with jpg mapped to jpeg. For
                // example, "Plant.PNG" gives "data:image/png;base64,...".
                return new ServiceResult(0, "", "data:image/" + (type == "jpg" ? "jpeg" : type) + ";base64," + Convert.ToBase64String(data));
            }
        }
    }
}
