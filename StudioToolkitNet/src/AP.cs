using System;
using System.Runtime.InteropServices;

namespace StudioToolkitNet
{
    /// <summary>
    /// Application related functions
    /// </summary>
    public static class AP
    {
        #region AP API

        #region AP

        
        /// <summary>
        /// Get the application main web page path
        /// </summary>
        /// <returns>The web path</returns>
        [DllImport("StudioToolkit.dll", EntryPoint = "APGetAppWebPathEx", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetAppWebPathEx();
        #endregion

      
        #endregion
    }
}
