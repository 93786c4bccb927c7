namespace StudioWebView.Model
{
    using System;
    using System.Dynamic;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.Security;
    using Model.Util;
    using StudioToolkitNet;

    /// <summary>
    /// Holds the connection to the runtime data server
    /// </summary>
    class StudioToolkitConnection : ModelBase, IDisposable
    {
        private StudioToolkitNet.StudioToolkit _connection;
        private string _dataServerIpAddress = "127.0.0.1";
        private int _tcpPort = 1234;

        public StudioToolkitConnection(HttpApplicationState appState, HttpSessionState sessionState) : base(appState, sessionState)
        {         
            Connect();
        }

        public void Connect()
        {           
            if (_appState["wcDataServerIPAddress"] != null)
            {
                _dataServerIpAddress = _appState["wcDataServerIPAddress"] as string;
            }
            if (_appState["wcTCPPort"] != null)
            {
                // A value that is missing, not a string or not an integer resets the port to 1234,
                // because TryParse writes 0 into the field when it fails.
                if (!int.TryParse(_appState["wcTCPPort"] as string, out _tcpPort))
                    _tcpPort = 1234;
            }
            if (!IsConnected)
            {
                if (_connection == null)
                    _connection = new StudioToolkitNet.StudioToolkit();
                if (!_connection.IsConnected)
                {
                    // A toolkit object that reports not connected is disconnected before it
                    // reconnects, and any nonzero return from Connect counts as failure.
                    _connection.Disconnect();
                    if (_connection.Connect(_dataServerIpAddress,  _tcpPort, ProtectedData.USER, ProtectedData.PASSWORD) != 0)
                    {
                        IsConnected = false;
                        _sessionState["CheckSessionResult"] = new ServiceResult(-2, "Fail to connect to runtime, please check if the runtime is running.", null);
                        return;
                    }
                }
                // An already connected toolkit object skips Connect and is only activated here.
                _connection.Activate();
                IsConnected = true;
            }
        }

        public bool IsConnected { get; set; }
        public StudioToolkitNet.StudioToolkit Connection { get { return _connection; } set { _connection = value; } }

        public void Dispose()
        {
                if (_connection!= null)
                    _connection.Dispose();
        }
    }
}
