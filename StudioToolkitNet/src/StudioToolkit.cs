using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using StudioToolkitWrapper;


namespace StudioToolkitNet
{
    /// <summary>
    /// The StudioToolkit type exposes the static methods for connecting and diconnecting\n
    /// with the server and the some utility methods.
    /// </summary>
    [ComVisible(true)]
    public class StudioToolkit : IDisposable
    {
        /// <summary>
        /// Shared by all instances; guards _refCount and the native Init and Cleanup calls.
        /// </summary>
        private static object _monitorObj = new object();
 
        // reference counter
        static int _refCount = 0;

        [DllImport("StudioToolkit.dll", EntryPoint = "StudioEnableContainer")]
        protected static extern int Init();

        [DllImport("StudioToolkit.dll", EntryPoint = "StudioDisableContainer")]
        protected static extern void Cleanup();

        [DllImport("StudioToolkit.dll", EntryPoint = "StudioConnect2", CharSet = CharSet.Unicode)]
        protected static extern int Connect(string remoteAddress, int remotePort, string proxyAddress, int proxyPort, string gatewayAddress, int httpPolling, out IntPtr handleConnection);

        [DllImport("StudioToolkit.dll", EntryPoint = "StudioSetCurrentConnection", CharSet = CharSet.Unicode)]
        protected static extern int SetCurrentConnection(IntPtr handleConnection);
        
        [DllImport("StudioToolkit.dll", EntryPoint = "StudioDisconnectEx")]
        protected static extern void Disconnect(IntPtr handleConnection);

        [DllImport("StudioToolkit.dll", EntryPoint = "StudioGetLastError")]
        protected static extern UInt32 GetLastError(IntPtr handleConnection);

        [DllImport("StudioToolkit.dll", EntryPoint = "StudioSetCredential", CharSet = CharSet.Unicode)]
        protected static extern UInt32 SetCredential(string user, string password, bool usingPasswordHash);

        [DllImport("StudioToolkit.dll", EntryPoint = "ALRegisterWatcherQueue", CharSet = CharSet.Unicode)]
        public static extern int RegisterAlarmQueue(string szProcName, UInt32 dwTimeout, UInt32 dwQueueSize);
        
        private IntPtr _connHandle = IntPtr.Zero;

        /// <summary>
        /// Constructor
        /// </summary>
        public StudioToolkit()
        {
            try
            {
                Monitor.Enter(_monitorObj);
                // Only the first live instance in the process initializes the native container;
                // later ones only add to the count.
                if (_refCount == 0)
                {
                    int result = Init();
                    // Init returns 1 on success; on failure the count is not incremented, so the
                    // next constructor tries Init again.
                    if (result != 1)
                        throw new SystemException("Error initializing toolkit, please check if the toolkit DLL is in the same folder as the assembly");
                }
                _refCount++;
            }
            finally
            {
                Monitor.Exit(_monitorObj);
            }
        }

        /// <summary>
        /// Connects to  1234 port of local host
        /// </summary>
        [ComVisible(false)]
        public int Connect()
        {
            // Empty user and password are sent to SetCredential.
            return Connect("127.0.0.1", 1234, "", "");
        }

        /// <summary>
        /// Connects to the specified host and port
        /// </summary>
        /// <param name="host">Host name or IP</param>
        /// <param name="port">Port</param>
        /// <param name="user">User name</param>
        /// <param name="password">Password</param>
        [ComVisible(true)]
        public int Connect(string host, int port, string user, string password)
        {
            // Reconnecting needs Disconnect first; checking IsConnected may itself disconnect a
            // handle that reports an error.
            if (IsConnected)
            {
                throw new InvalidOperationException("Invalid operation, toolkit is already connected");
            }
          
            SetCredential(user, password, false);
            // No proxy or gateway is used.
            int result = Connect(host, port, null, 0, null, 0, out _connHandle);
            
            // 0 means success, and the new handle becomes the current connection, as Activate
            // does. On failure the handle is cleared so IsConnected reports false.
            if (result == 0)
            {
                SetCurrentConnection(_connHandle);
            }
            else
            {
                _connHandle = IntPtr.Zero;
            }
            return result;
        }

        /// <summary>
        /// Disconnects the previousely connected server
        /// </summary>
        [ComVisible(false)]
        public void Disconnect()
        {
            // Clearing the handle makes IsConnected report false until the next successful
            // Connect.
            Disconnect(_connHandle);
            _connHandle = IntPtr.Zero;
        }

     
        /// <summary>
        /// Gets a value that indicates whether the toolkit is connected to the server
        /// </summary>
        [ComVisible(true)]
        public bool IsConnected
        {
            get
            {
                if (_connHandle != IntPtr.Zero)
                {
                    // A non-zero last error is taken as a lost connection: reading this property
                    // then disconnects and clears the handle, so it has a side effect.
                    if (GetLastError(_connHandle) != 0)
                    {
                        Disconnect();
                        return false;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

    
        /// <summary>
        /// Create an variable object to read or write a tag value \n
        /// Variable objects are tied to to the toolkit that create them.\n
        /// </summary>
        /// <param name="tagName">The tag name</param>
        [ComVisible(false)]
        public StudioVariable CreateVariable(string tagName)
        {
            if (!IsConnected)
            {
                throw new InvalidOperationException();
            }
            return new StudioVariable(this, tagName);
        }

        /// <summary>
        /// Acknowledge alarms of a tag\n
        /// </summary>
        /// <param name="tag">The tag whose alarms must be acknowledged</param>
        /// <param name="types">String of characters specifying the alarm types Must be a combination of A, W, L, U</param>
        /// <param name="comment">The comment associated with this acknowledge</param>
        /// <param name="user">User that is performing this action</param>
        /// <param name="station">Station from which is performing this action</param>
        /// <returns>
        /// A integer representing the result code of the operation: \n
        /// 0 : OK \n
        /// 1 : Acknowledge operation not allowed \n
        /// 2 : Alarm manager is not active \n
        /// 3 : Unknown error
        /// </returns>
        public int AckAlarms(string tag, string types, string comment, string user, string station)
        {
            if (!IsConnected)
            {
                return 2;
            }
            return AL.AckAlarms(tag, types, comment, user, station);
        }

        /// <summary>
        /// Alarm queue checking is not available: no alarm is returned\n
        /// </summary>
        /// <param name="procName">The process in which alarms are checked for</param>
        /// <param name="alm">Always set to null</param>
        /// <returns>Always 0</returns>
        public int CheckAlarm(string procName, out AlarmItem alm)
        {
            alm = null;
            return 0;
        }

        /// <summary>
        /// Connection handle object\n
        /// Used to perform operations on multiple servers at the same time
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                return _connHandle;
            }
        }

        /// <summary>
        /// Set this toolkit instance as the current one\n
        /// Needed when performing operations on multiple servers at the same time
        /// </summary>
        public void Activate()
        {
            // Connect also makes its handle current, so with several instances the last one
            // connected stays current until another calls Activate.
            SetCurrentConnection(_connHandle);
        }

        /// <summary>
        /// Gets the xml string containing the description of all the trend savers in the project\n
        /// </summary>
        public static string GetScreenSchema()
        {
             return Resource1.screen;  
        }


   
        /// <summary>
        /// Closes this toolkit instance and disconnects from the server if connected
        /// </summary>
        [ComVisible(true)]
        public void Dispose()
        {
            try
            {
                // Dispose must run exactly once per constructed instance, or the count and the
                // final Cleanup get out of step.
                Monitor.Enter(_monitorObj);
                Disconnect();
                _refCount--;
                // The last instance disposed shuts down the native container; a new instance
                // afterwards calls Init again.
                if (_refCount == 0)
                {
                    Cleanup();
                }
            }
            finally
            {
                Monitor.Exit(_monitorObj);
            }
        }


        

    }
}
