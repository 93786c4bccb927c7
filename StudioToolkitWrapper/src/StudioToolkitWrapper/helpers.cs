using System;
using System.Runtime.InteropServices;

namespace StudioToolkitWrapper
{
    public class Helpers
    {
        public Helpers()
        {
        }

        /// <summary>
        /// A file of the application's web folder, or null when the runtime can't give it.
        /// </summary>
        public static unsafe byte[] ReadWebFile(string name)
        {
            byte* data = null;
            int size;
            fixed (char* p = name)
                size = Module1.APReadWebFile(p, &data);
            if (size < 0)
                return null;
            byte[] bytes = new byte[size];
            Marshal.Copy((IntPtr)data, bytes, 0, size);
            Module1.StudioMemFree(data);
            return bytes;
        }
    }
    /// <summary>
    /// Represents RemoteAuthentication wrapper around CSecurityCallBack native class.
    /// </summary>
    public class RemoteAuthentication : IDisposable
    {
        private unsafe CSecurityCallBack* m_callback;
        private unsafe CTagAccess* m_tagAccess;
        private unsafe void* m_secHandle;
        private unsafe void* m_connection;

        public unsafe RemoteAuthentication(IntPtr connection)
        {
            m_connection = (void*)connection;
        }

        /// <summary>
        /// Logs the user on through the connection; the security checks then answer for this user.
        /// </summary>
        public unsafe bool Logon(string user, string password)
        {
            void* handle = null;
            fixed (char* u = user, p = password)
            {
                if (Module1.SELogon(m_connection, u, p, &handle) != 0)
                    return false;
            }
            m_secHandle = handle;
            return true;
        }

        /// <summary>
        /// One entry per security level 0 to 255: whether the logged-on user has it.
        /// </summary>
        public bool[] GetSecurityLevelArray(bool isConf)
        {
            bool[] levels = new bool[256];
            for (int level = 0; level < levels.Length; ++level)
                levels[level] = CheckSecurityLevel((UInt16)level, isConf);
            return levels;
        }

        /// <summary>
        /// Releases the security handle. This runs only from Dispose(true), as the class has no
        /// finalizer.
        /// </summary>
        private unsafe void HandleCleanup()
        {
            Module1.SELogoff(m_secHandle);
            m_secHandle = null;
        }

#pragma warning disable 109
        /// <summary>
        /// Returns true only when the native check returns exactly 1. isConf is passed as 1 or 0.
        /// </summary>
        public bool CheckSecurityLevel(UInt16 level, bool isConf)
        {
            return ((Module1.SECheckSecurityLevel(level, ((isConf == true) ? 1 : 0))) == 1) ? true : false;
        }
#pragma warning restore 109
        #region Dispose

        /// <summary>
        /// This function releases any resources that were allocated.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.HandleCleanup();

            }
        }

        /// <summary>
        /// This function implements the IDisposable interface
        /// and just calls the protected Dispose method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
