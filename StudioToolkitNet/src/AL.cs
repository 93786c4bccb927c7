/*
 * Declares the native StudioToolkit.dll entry point for acknowledging alarms, and marshals all
 * five strings as Unicode.
 */
using System.Runtime.InteropServices;

namespace StudioToolkitNet
{
    public class AL
    {
        [DllImport("StudioToolkit.dll", EntryPoint = "ALAckAlarms", CharSet = CharSet.Unicode)]
        public static extern int AckAlarms(string szTags, string szTypes, string szComment, string szUser, string szStation);
    }
}
