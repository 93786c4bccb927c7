using System;
using System.Web;
using Jayrock.Json.Conversion;
using StudioWebView.Model.Util;
using System.Web.UI;
using System.Windows;

namespace StudioWebView.Model.Util
{
    #region -Enum ActionPropertyType-
    public enum ActionPropertyType
    {
        // Minimum Action
        MIN,

        // Maximum Action
        MAX
    }

    #endregion

    #region -Enum COMMAND_ENVENT-
    /// <summary>
    /// Enum of command event.
    /// </summary>
    public enum COMMAND_EVENT
    {
        /// <summary>
        /// Member order fixes the numeric values: ON_DOWN is 0 and ON_UP is 1.
        /// </summary>
        ON_DOWN, ON_UP

    }
    #endregion




}
