/*
 * Makes StringHandle an alias for ATL.StringHandle in every file of the project, then declares the
 * types that the P/Invoke signatures and helpers point at. Most structs are empty and serve only
 * as typed pointer targets. The few with an explicit StructLayout Size fix the stride used when a
 * pointer steps through an array of them. The enums name the values passed around during start-up
 * and in UA connection status.
 */
global using StringHandle = ATL.StringHandle;
using System.Runtime.InteropServices;

// Declarations of the lost native half of the OPC driver bridge: opaque MFC, Win32, UA SDK and
// driver structs (sized where the code steps through arrays of them), the CRT start-up types, and
// the managed product interfaces this assembly meets. Offsets used by the code are x86 ones.

internal struct AFX_MSGMAP { }
/// <summary>
/// An empty struct has size 1 in C#, so pointer arithmetic on these steps by one byte; only the
/// sized structs below step by their declared size.
/// </summary>
internal struct CArchive { }
internal struct CCriticalSection { }
internal struct CSyncObject { }
internal struct CDataExchange { }
internal struct CDialog { }
internal struct CWnd { }
internal struct CTreeCtrl { }
internal struct CDllIsolationWrapperBase { }
internal struct CDumpContext { }
internal struct CFile { }
internal struct CStdioFile { }
internal struct CObject { }
internal struct CRuntimeClass { }
internal struct __POSITION { }
internal struct AssocMap { internal struct CAssoc { } }
internal struct ShortKeyMap { internal struct CAssoc { } }
internal struct ConnectionArray { }
internal struct ConnectionList { }
internal struct IntArray { }
internal struct UintArray { }
internal struct ItemArray { }
internal struct ItemPointerArray { }
internal struct ObjectArray { }
internal struct StorageBlock { }
internal struct StdioBuffer { }
internal struct DataArray { }
internal struct MapPosition { }
internal struct CINDStdioFile { }
/// <summary>
/// ElemType is 4 bytes, the width of an x86 pointer, so element i lies 4 * i bytes in.
/// </summary>
internal struct COpcUaBrowseDlg { [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ElemType { } }
internal struct COpcUaCertificateGenerator { }
internal struct COpcUaClientConnection { }
internal struct COpcUaClientGroup { }
internal struct COpcUaDiscoveryDlg { }
/// <summary>
/// 32 bytes per item, so items + 3 is 96 bytes past items.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 32)] internal struct COpcUaItem { }
internal struct COpcUaSecurityDlg { }
internal struct COpcUaServerDlg { }
/// <summary>
/// 48 bytes per entry, so the third entry starts 96 bytes in.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 48)] internal struct COpcUaServerInfo { }
internal struct COpcUaServerStatus { }
internal struct COpcXiClientConnection { }
internal struct CStudioManagedServer { }
internal struct CStudioManagedStatus { }
internal struct CallbackHandle { }
internal struct ConnectionHandle { }
internal struct GroupHandle { }
internal struct ItemHandle { }
internal struct ServerHandle { }
internal struct StatusHandle { }
internal struct NativeHandleSlot { }
internal struct PostDllMain { }
internal struct PostRawDllMain { }
internal struct StdStorage { }
internal struct StringBuffer { }
internal struct HINSTANCE__ { }
internal struct HWND__ { }
internal struct tagNMHDR { }
internal struct tagVARIANT { }
internal struct _RTL_CRITICAL_SECTION { }
internal struct _TREEITEM { }
internal struct UaNodeId { }
internal struct UaStatusCode { }

/// <summary>
/// No explicit values, so members count from 0 in order: OpcUaType_Boolean is 1, OpcUaType_Double
/// is 11 and OpcUaType_DiagnosticInfo is 25.
/// </summary>
internal enum _OpcUa_BuiltInType
{
    OpcUaType_Null, OpcUaType_Boolean, OpcUaType_SByte, OpcUaType_Byte, OpcUaType_Int16, OpcUaType_UInt16,
    OpcUaType_Int32, OpcUaType_UInt32, OpcUaType_Int64, OpcUaType_UInt64, OpcUaType_Float, OpcUaType_Double,
    OpcUaType_String, OpcUaType_DateTime, OpcUaType_Guid, OpcUaType_ByteString, OpcUaType_XmlElement,
    OpcUaType_NodeId, OpcUaType_ExpandedNodeId, OpcUaType_StatusCode, OpcUaType_QualifiedName,
    OpcUaType_LocalizedText, OpcUaType_ExtensionObject, OpcUaType_DataValue, OpcUaType_Variant,
    OpcUaType_DiagnosticInfo
}

/// <summary>
/// __uninitialized is 0, the default value of Module1.__native_startup_state.
/// </summary>
internal enum __enative_startup_state { __uninitialized, __initializing, __initialized }

namespace ATL
{
    internal struct COleDateTime { }
    internal struct COleDateTimeSpan { }
    /// <summary>
    /// Distinct from the global StringBuffer; GetStringBuffer names this one.
    /// </summary>
    internal struct StringBuffer { }
}

namespace std
{
    internal struct ItemVector { }
    /// <summary>
    /// 28 bytes per record, so record + 2 is 56 bytes past record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 28)] internal struct ItemRecord { }
    internal struct HandleHolder { }
}

namespace CrtImplementationDetails
{
    internal struct LanguageSupport { }
    /// <summary>
    /// NotStarted is 0, the value the four Progress.State fields of Module1 start with.
    /// </summary>
    internal class Progress { internal enum State { NotStarted, Started, Finished } }
    internal class ThisModule { }
}

namespace UaClientSdk
{
    internal struct BrowseContext { }
    internal struct UaSession { }
    /// <summary>
    /// Disconnected is 0 and is the value GetServerStatus returns.
    /// </summary>
    internal struct UaClient { internal enum ServerStatus { Disconnected, Connected, ConnectionWarningWatchdogTimeout, ConnectionErrorApiReconnect, ServerShutdown, NewSessionCreated } }
}

namespace StudioOpc
{
    /// <summary>
    /// The native driver's callbacks object: its first field points to a table of function
    /// pointers in the order of StudioOpcManaged.IStudioOpcClientCallBacks' members.
    /// </summary>
    public struct IStudioOpcClientCallBacks { }
    internal struct IStudioOpcClientConnection { }
    internal struct IStudioOpcStatus { }
    internal struct CStudioOpcValue { }
}

namespace XiAPI
{
    public interface ICallBack { }

    internal class StudioServer
    {
        /// <summary>
        /// Returns false whether or not reconnect is set.
        /// </summary>
        internal bool CheckConnection(bool reconnect)
        {
            return false;
        }
    }
}
