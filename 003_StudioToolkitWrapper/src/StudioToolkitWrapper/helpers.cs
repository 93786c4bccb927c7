using System;

namespace StudioToolkitWrapper
{
    public class Helpers
    {
        public Helpers()
        {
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

        /// <summary>
        /// Releases the security handle. This runs only from Dispose(true), as the class has no
        /// finalizer.
        /// </summary>
        private unsafe void HandleCleanup()
        {
            Module1.bpo(m_secHandle);
        }

#pragma warning disable 109
        /// <summary>
        /// Returns true only when the native check returns exactly 1. isConf is passed as 1 or 0.
        /// </summary>
        public bool CheckSecurityLevel(UInt16 level, bool isConf)
        {
            return ((Module1.bpi(level, ((isConf == true) ? 1 : 0))) == 1) ? true : false;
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
