using System;
using System.Windows.Forms;

namespace StudioOpcManaged
{
    /// <summary>
    /// A managed OPC client as the native OPC driver drives it: one configured server, its groups
    /// and their items. Results come back through the IStudioOpcClientCallBacks given to SetConfig.
    /// </summary>
    public interface IStudioOpcClientConnection
    {
        string GetServerList(string pszConfigPath);
        bool ConfigServer(NativeWindow parent, string pszConfigPath, string pszServer);
        bool DeleteServer(string pszConfigPath, string pszServer);
        bool SetConfig(string pszConfigPath, string pszServer, IStudioOpcClientCallBacks pCallBacks);
        bool Browse(NativeWindow parent, string pszStartingPath, ref string pszPath, ref string pszNodeId, bool bFolderOnly);
        bool AddGroup(int nGroup, int numItems, bool bRefreshNodesOnStartup, string pszStartingNode);
        bool RemoveGroup(int nGroup);
        bool SetItem(int nGroup, int nItem, string pszItemPath, string pszNodeId, bool bActive);
        bool SetActive(int nGroup, int[] items, bool[] active);
        bool SetSubscription(int nGroup, bool bEnable, uint dwPublishingRate, float fPercentDeadband = 0f);
        bool EnableGroup(int nGroup, bool bEnable);
        bool CheckConnectionState();
        IStudioOpcStatus Read(int nGroup, int nMaxItemsPerRead, int nMaxAging, bool bAsync);
        IStudioOpcStatus Write(int nGroup, int nMaxItemsPerWrite, int[] items, OpcValue[] values, bool bAsync);
        void RetryFailedItems();
        IStudioOpcStatus TranslateBrowsePathsToNodeIds(string pszRootNode, int nMaxItemsPerBrowse, string[] nodePaths, string[] nodeIds);
        void Clear();
    }

    /// <summary>
    /// The driver's sink, called from the client's worker and asynchronous threads.
    /// </summary>
    public interface IStudioOpcClientCallBacks
    {
        void Trace(string message);
        void OnUpdateStatus(int nGroup, StatusType statusType, IStudioOpcStatus status);
        void OnDataChange(int nGroup, int nItem, OpcValue value);
        void OnCompleteRead(int nGroup);
        void OnCompleteWrite(int nGroup);
    }

    /// <summary>
    /// A result: codes below zero are failures (1 ok, 0 pending or information, 2 partial).
    /// </summary>
    public interface IStudioOpcStatus
    {
        bool IsBad { get; }
        int StatusCode { get; }
        string StatusText { get; }
    }

    public enum StatusType
    {
        eConnectionStatus,
        eReadStatus,
        eWriteStatus
    }

    /// <summary>
    /// One item's value with its OPC quality (0 when the item failed) and time stamp.
    /// </summary>
    public class OpcValue
    {
        public object Value;
        public uint StatusCode;
        public DateTime TimeStamp;
    }
}
