using System;
using System.Runtime.InteropServices;
using System.Text;

namespace StudioToolkitNet
{
    /// <summary>
    /// Utility functions
    /// </summary>
    public static class UN
    {
        #region UN API

        #region UN

        /// <summary>
        /// Get the number of simultaneous connection allowed
        /// </summary>
        /// <returns>The number of simultaneous connection allowed</returns>
        [DllImport("StudioToolkit.dll", EntryPoint = "UNGetMaxSMAConnections")]
        public static extern int GetMaxSMAConnections();

        /// <summary>
        /// Translate a message in the specified language
        /// </summary>
        /// <param name="languageId">The id of the language in which the message need to be translated</param>
        /// <param name="message">The message</param>
        /// <param name="translation">Pre-allocated string buffer containing the tranlation</param>
        /// <param name="maxLen">Size of the pre-allocated string buffer containing the tranlation</param>
        /// <returns>The translation</returns>
        [DllImport("StudioToolkit.dll", EntryPoint = "UNTranslateEx", CharSet = CharSet.Unicode)]
        public static extern String TranslateEx(uint languageId, String message, StringBuilder translation, int maxLen);


        #endregion

    
        #endregion
    }
}
