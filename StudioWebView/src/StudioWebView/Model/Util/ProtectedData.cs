/*
 * Holds static credential fields that StudioToolkitConnection passes as user and password when
 * opening the runtime connection, plus a CP file pattern string.
 */
namespace StudioWebView.Model.Util
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Web;
    using System.Xml.Schema;


    /// <summary>
    /// For project protection
    /// </summary>
    class ProtectedData
    { 

        public static String USER = "<toolkit-user>";
        public static String PASSWORD = "<toolkit-password>";
        public static String CP = "*.xml";
    }
}
