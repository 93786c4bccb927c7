/*
 * Declares MFC entry points in mfc90u.dll by their C++ mangled names, and implements native class
 * methods as static helpers that take the object as a raw pointer and read fields at fixed byte
 * offsets. Dialog helpers bind control IDs to string and int fields through DDX and DDV. Server
 * helpers reach a managed connection through a GCHandle stored as a 32-bit int at offset 4, turn
 * char pointers into strings and ints into bools, and return 1 or 0. Every offset must match the
 * native layout, which assumes 4-byte pointers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using ATL;

internal partial class Module1 {

	/// <summary>
	/// Calls CArchive::Read, which returns the number of bytes actually read; SerializeCharPtrArray
	/// compares this with the bytes it requested.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?Read@CArchive@@QAEIPAXI@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern uint ReadFromArchive([In] CArchive* p0, void* p1, uint p2);

	/// <summary>
	/// Raises an MFC archive exception instead of returning normally.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?AfxThrowArchiveException@@YGXHPB_W@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void AfxThrowArchiveException([In] int p0, [In] char* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?Write@CArchive@@QAEXPBXI@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern void WriteToArchive([In] CArchive* p0, void* p1, uint p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?AfxThrowInvalidArgException@@YGXXZ", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public static extern void AfxThrowInvalidArgException();

	/// <summary>
	/// CString assignment from another CString, returning the target; CopyServerInfo uses it so
	/// each string is copied by the string class, not as raw bytes.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "??4?$CStringT@_WV?$StrTraitMFC_DLL@_WV?$ChTraitsCRT@_W@ATL@@@@@ATL@@QAEAAV01@ABV01@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern StringHandle* AssignString([In][Out] StringHandle* p0, [In] StringHandle* p1);

	/// <summary>
	/// Returns a pointer to the string's own character buffer, which stays valid only while that
	/// string is not changed or freed.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?GetString@?$CSimpleStringT@_W$00@ATL@@QBEPB_WXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern char* GetStringData([In] StringBuffer* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "??4?$CStringT@_WV?$StrTraitMFC_DLL@_WV?$ChTraitsCRT@_W@ATL@@@@@ATL@@QAEAAV01@PB_W@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern StringHandle* AssignFromChars([In][Out] StringHandle* p0, [In] char* p1);

	/// <summary>
	/// Message box whose prompt is a string resource ID, followed by the style flags and the help
	/// context ID.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?AfxMessageBox@@YGHIII@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public static extern int AfxMessageBox([In] uint p0, [In] uint p1, [In] uint p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?EnableWindow@CWnd@@QAEHH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern int EnableWindow([In] CWnd* p0, [In] int p1);

	/// <summary>
	/// Looks up a child control of the window by its dialog control ID.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?GetDlgItem@CWnd@@QBEPAV1@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern CWnd* GetDialogItem([In] CWnd* p0, [In] int p1);

	/// <summary>
	/// Serializes nCount pointer slots through the archive. A null array is accepted only with a
	/// count of zero, and the raw 4-byte slot values are moved, not the text they point to.
	/// </summary>
	internal unsafe static void SerializeCharPtrArray(CArchive* ar, char** pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		// Bit 0 of the archive's int at offset 24 selects the direction: clear means the slots are
		// written, and set means they are read back into the array.
		if ((*(int*)((byte*)ar + 24) & 1) == 0)
		{
			uint remaining = (uint)nCount;
			char** ptr = pElements;
			if ((uint)nCount > 0u)
			{
				do
				{
					// Each chunk is capped at 536,870,911 slots so that chunk * 4 (2,147,483,644
					// bytes) stays below int.MaxValue. For example, 600,000,000 slots go out as
					// 536,870,911 and then 63,129,089.
					uint chunk = ((remaining >= 536870911) ? 536870911u : remaining);
					WriteToArchive(ar, ptr, chunk * 4);
					remaining = remaining - chunk;
					ptr = (char**)((byte*)ptr + chunk * 4);
				}
				while (remaining > 0);
			}
		}
		else
		{
			uint remaining = (uint)nCount;
			char** ptr2 = pElements;
			if ((uint)nCount > 0u)
			{
				do
				{
					// The same cap as the write path keeps chunkBytes within a 32-bit signed range.
					uint chunk = ((remaining >= 536870911) ? 536870911u : remaining);
					uint chunkBytes = chunk * 4;
					// A short read, such as an archive that ends early, raises the archive
					// exception instead of going on to the next chunk.
					if (ReadFromArchive(ar, ptr2, chunkBytes) != chunkBytes)
					{
						AfxThrowArchiveException(3, null);
						break;
					}
					remaining = remaining - chunk;
					ptr2 = (char**)((byte*)ptr2 + chunk * 4);
				}
				while (remaining > 0);
			}
		}
	}

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?GetThisClass@CObject@@SGPAUCRuntimeClass@@XZ", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern CRuntimeClass* GetObjectRuntimeClass();

	internal unsafe static CRuntimeClass* GetArchiveRuntimeClass()
	{
		return GetObjectRuntimeClass();
	}

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?OnInitDialog@CDialog@@UAEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern int BaseInitDialog([In] CDialog* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?DDX_Control@@YGXPAVCDataExchange@@HAAVCWnd@@@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void DDX_Control([In] CDataExchange* p0, [In] int p1, [In] CWnd* p2);

	/// <summary>
	/// Binds dialog control 1007 to the CWnd object embedded at byte offset 156 of the discovery
	/// dialog.
	/// </summary>
	internal unsafe static void DoDataExchangeDiscovery(COpcUaDiscoveryDlg* i, CDataExchange* pDX)
	{
		Module1.DDX_Control(pDX, 1007, (CWnd*)((byte*)i + 156));
	}

	/// <summary>
	/// Every instance gets the same static entries from GetDiscoveryDlgMessageMapEntries.
	/// </summary>
	internal unsafe static AFX_MSGMAP* GetDiscoveryMessageMap(COpcUaDiscoveryDlg* i)
	{
		return GetDiscoveryDlgMessageMapEntries();
	}

	internal unsafe static void OnInitDiscoveryDialog(COpcUaDiscoveryDlg* i)
	{
		InitDiscoveryDialog(i, true);
	}

	internal unsafe static void ShowDiscoveryControl(COpcUaDiscoveryDlg* i)
	{
		// Shows dialog control 1012 (5 is SW_SHOW).
		ShowWindow(GetDialogItem((CWnd*)i, 1012), 5);
	}

	/// <summary>
	/// The item's name is the string at offset 4, and the result points into that string's buffer,
	/// so it must not outlive the item or a change to its name.
	/// </summary>
	internal unsafe static char* GetItemName(COpcUaItem* i)
	{
		return GetStringData((StringBuffer*)((byte*)i + 4));
	}

	/// <summary>
	/// Reads the item's first int as a kind code: 0 and 1 give 1, and anything else gives 0, so a
	/// code of 2 returns 0.
	/// </summary>
	internal unsafe static int IsItemKindSimple(COpcUaItem* i)
	{
		int result;
		switch (*(int*)i)
		{
		default:
			result = 0;
			break;
		case 0:
		case 1:
			result = 1;
			break;
		}
		return result;
	}

	/// <summary>
	/// Returns the raw int at offset 20 with no decoding.
	/// </summary>
	internal unsafe static int GetItemFlags(COpcUaItem* i)
	{
		return *(int*)((byte*)i + 20);
	}

	internal unsafe static CRuntimeClass* GetItemRuntimeClass()
	{
		return GetObjectRuntimeClass();
	}

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?DDX_Text@@YGXPAVCDataExchange@@HAAVCOleDateTime@ATL@@@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void DDX_Text([In] CDataExchange* p0, [In] int p1, [In] COleDateTime* p2);

	/// <summary>
	/// On save, fails the exchange if the string is longer than the given maximum; on load, it
	/// limits how many characters the bound edit control accepts.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?DDV_MaxChars@@YGXPAVCDataExchange@@ABV?$CStringT@_WV?$StrTraitMFC_DLL@_WV?$ChTraitsCRT@_W@ATL@@@@@ATL@@H@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void DDV_MaxChars([In] CDataExchange* p0, [In] StringHandle* p1, [In] int p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?DDX_Text@@YGXPAVCDataExchange@@HAAV?$CStringT@_WV?$StrTraitMFC_DLL@_WV?$ChTraitsCRT@_W@ATL@@@@@ATL@@@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void DDX_Text([In] CDataExchange* p0, [In] int p1, [In] StringHandle* p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "??4?$CStringT@_WV?$StrTraitMFC_DLL@_WV?$ChTraitsCRT@_W@ATL@@@@@ATL@@QAEAAV01@PBD@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern StringHandle* AssignFromAnsi([In][Out] StringHandle* p0, [In] sbyte* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?ShowWindow@CWnd@@QAEHH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern int ShowWindow([In] CWnd* p0, [In] int p1);

	/// <summary>
	/// IsDlgButtonChecked returns 0 for unchecked, 1 for checked and 2 for indeterminate.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?IsDlgButtonChecked@CWnd@@QBEIH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern uint GetCheckedState([In] CWnd* p0, [In] int p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?CheckDlgButton@CWnd@@QAEXHI@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern void SetCheckedState([In] CWnd* p0, [In] int p1, [In] uint p2);

	/// <summary>
	/// Exchanges a combo box's selected index with an int field.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?DDX_CBIndex@@YGXPAVCDataExchange@@HAAH@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void DDX_CBIndex([In] CDataExchange* p0, [In] int p1, [In] int* p2);

	/// <summary>
	/// Int overload of DDX_Text; on save it parses the control text and fails the exchange if the
	/// text is not a number.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?DDX_Text@@YGXPAVCDataExchange@@HAAH@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern void DDX_Text([In] CDataExchange* p0, [In] int p1, [In] int* p2);

	/// <summary>
	/// Combo 1016 maps to the int at offset 144 and combo 1017 to the one at 140, so the IDs run
	/// opposite to the offsets. The strings at 132 and 136 each get DDV_MaxChars right after their
	/// own DDX_Text, capping them at 260 characters, so a failed check points at the control just
	/// exchanged.
	/// </summary>
	internal unsafe static void DoDataExchangeSecurity(COpcUaSecurityDlg* i, CDataExchange* pDX)
	{
		Module1.DDX_CBIndex(pDX, 1016, (int*)((byte*)i + 144));
		Module1.DDX_CBIndex(pDX, 1017, (int*)((byte*)i + 140));
		StringHandle* ptr = (StringHandle*)((byte*)i + 132);
		Module1.DDX_Text(pDX, 1002, ptr);
		Module1.DDV_MaxChars(pDX, ptr, 260);
		StringHandle* ptr2 = (StringHandle*)((byte*)i + 136);
		Module1.DDX_Text(pDX, 1003, ptr2);
		Module1.DDV_MaxChars(pDX, ptr2, 260);
	}

	/// <summary>
	/// Every instance gets the same static entries from GetSecurityDlgMessageMapEntries.
	/// </summary>
	internal unsafe static AFX_MSGMAP* GetSecurityMessageMap(COpcUaSecurityDlg* i)
	{
		return GetSecurityDlgMessageMapEntries();
	}

	/// <summary>
	/// When checkbox 1049 is checked, asks with string resource 1073 in a box styled 52 (MB_YESNO |
	/// MB_ICONEXCLAMATION). An answer of 7 (IDNO) unchecks the box, while Yes or an unchecked box
	/// leaves it as it is.
	/// </summary>
	internal unsafe static void ConfirmAndClearFlag(COpcUaSecurityDlg* i)
	{
		if (GetCheckedState((CWnd*)i, 1049) != 0 && AfxMessageBox(1073, 52, uint.MaxValue) == 7)
		{
			SetCheckedState((CWnd*)i, 1049, 0);
		}
	}

	internal unsafe static CRuntimeClass* GetSecurityRuntimeClass()
	{
		return GetObjectRuntimeClass();
	}

	/// <summary>
	/// The strings at 124 to 136 and the int at 144 lie inside the server info embedded at offset
	/// 120 (its fields at 4 to 16 and at 24), so the edits bind straight to that info.
	/// </summary>
	internal unsafe static void DoDataExchangeServer(COpcUaServerDlg* i, CDataExchange* pDX)
	{
		Module1.DDX_Text(pDX, 1014, (StringHandle*)((byte*)i + 124));
		Module1.DDX_Text(pDX, 1015, (StringHandle*)((byte*)i + 128));
		Module1.DDX_Text(pDX, 1017, (StringHandle*)((byte*)i + 132));
		Module1.DDX_Text(pDX, 1018, (StringHandle*)((byte*)i + 136));
		Module1.DDX_Text(pDX, 1019, (int*)((byte*)i + 144));
	}

	internal unsafe static AFX_MSGMAP* GetServerMessageMap(COpcUaServerDlg* i)
	{
		return GetServerDlgMessageMapEntries();
	}

	/// <summary>
	/// Runs the base initializer first, then enables control 1014 only when the int at 116 is
	/// nonzero. When that int is zero, the info at 120 is loaded using the string at 168.
	/// UpdateData(0) must come after the load, or the controls would show the old values. Returning
	/// 1 leaves default focus to Windows.
	/// </summary>
	internal unsafe static int OnServerInitDialog(COpcUaServerDlg* i)
	{
		BaseInitDialog((CDialog*)i);
		EnableWindow(GetDialogItem((CWnd*)i, 1014), *(int*)((byte*)i + 116));
		if (*(int*)((byte*)i + 116) == 0)
		{
			LoadServerInfo((COpcUaServerInfo*)((byte*)i + 120), GetStringData((StringBuffer*)((byte*)i + 168)));
		}
		UpdateData((CWnd*)i, 0);
		return 1;
	}

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?AfxMessageBox@@YGHPB_WII@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public unsafe static extern int AfxMessageBox([In] char* p0, [In] uint p1, [In] uint p2);

	/// <summary>
	/// Copies every field after the first four bytes: the strings at 4 to 20, 28, 36 and 40 through
	/// CString assignment, and the ints at 24, 32 and 44 directly. It returns the target like an
	/// assignment operator, and a field added to the layout needs a line here too.
	/// </summary>
	internal unsafe static COpcUaServerInfo* CopyServerInfo(COpcUaServerInfo* i, COpcUaServerInfo* info)
	{
		Module1.AssignString((StringHandle*)((byte*)i + 4), (StringHandle*)((byte*)info + 4));
		Module1.AssignString((StringHandle*)((byte*)i + 8), (StringHandle*)((byte*)info + 8));
		Module1.AssignString((StringHandle*)((byte*)i + 12), (StringHandle*)((byte*)info + 12));
		Module1.AssignString((StringHandle*)((byte*)i + 16), (StringHandle*)((byte*)info + 16));
		Module1.AssignString((StringHandle*)((byte*)i + 20), (StringHandle*)((byte*)info + 20));
		*(int*)((byte*)i + 24) = *(int*)((byte*)info + 24);
		Module1.AssignString((StringHandle*)((byte*)i + 28), (StringHandle*)((byte*)info + 28));
		*(int*)((byte*)i + 32) = *(int*)((byte*)info + 32);
		Module1.AssignString((StringHandle*)((byte*)i + 36), (StringHandle*)((byte*)info + 36));
		Module1.AssignString((StringHandle*)((byte*)i + 40), (StringHandle*)((byte*)info + 40));
		*(int*)((byte*)i + 44) = *(int*)((byte*)info + 44);
		return i;
	}

	/// <summary>
	/// Returns 0 only when the int at offset 4 is exactly 1; for example, 0 or 2 both give 1.
	/// </summary>
	internal unsafe static int IsStatusReady(COpcUaServerStatus* i)
	{
		int result;
		if (*(int*)((byte*)i + 4) == 1)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result;
	}

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[DllImport("mfc90u.dll", EntryPoint = "?UpdateData@CWnd@@QAEHH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public unsafe static extern int UpdateData([In] CWnd* p0, [In] int p1);

	/// <summary>
	/// The int at offset 28 holds a GCHandle whose target must be an XiAPI.StudioServer. Any other
	/// target throws InvalidCastException, and a null target throws NullReferenceException.
	/// </summary>
	internal unsafe static int CheckConnectionAlive(COpcXiClientConnection* i)
	{
		int result;
		if (((XiAPI.StudioServer)((GCHandle)new IntPtr(*(int*)((byte*)i + 28))).Target).
			CheckConnection(false))
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Frees the GCHandle stored in the first int, then zeroes that int. Calling this again on the
	/// zeroed slot throws InvalidOperationException when zero is turned back into a GCHandle; the
	/// other Free helpers follow the same rule.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeConnectionHandle(ConnectionHandle* i)
	{
		((GCHandle)new IntPtr(*(int*)i)).Free();
		*(int*)i = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeServerHandle(ServerHandle* i)
	{
		((GCHandle)new IntPtr(*(int*)i)).Free();
		*(int*)i = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeGroupHandle(GroupHandle* i)
	{
		((GCHandle)new IntPtr(*(int*)i)).Free();
		*(int*)i = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeStatusHandle(StatusHandle* i)
	{
		((GCHandle)new IntPtr(*(int*)i)).Free();
		*(int*)i = 0;
	}

	/// <summary>
	/// Returns 0 when the connection handle at offset 4 has no target. Only the text after the last
	/// backslash is sent as the server name, so "HOST\Srv1" sends "Srv1", and a name with no
	/// backslash is sent whole. A null char pointer becomes an empty string.
	/// </summary>
	internal unsafe static int DeleteServerConfig(CStudioManagedServer* i, char* pszConfigPath, char* pszServer)
	{
		if (((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
			.Target != null)
		{
			string server = new string(pszServer);
			string[] serverParts = server.Split('\\');
			if (serverParts.Length >= 1)
			{
				string configPath = new string(pszConfigPath);
				if (((StudioOpcManaged.IStudioOpcClientConnection)((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
					.Target).DeleteServer(configPath, serverParts[serverParts.Length - 1]))
				{
					return 1;
				}
				return 0;
			}
			return 0;
		}
		return 0;
	}

	/// <summary>
	/// Makes a new CStudioManagedCallBacks the target of the GCHandle at offset 32, which keeps it
	/// alive after this call and replaces any earlier wrapper. The local GCHandle is a copy, but
	/// setting its Target changes the shared handle.
	/// </summary>
	internal unsafe static int SetServerConfig(CStudioManagedServer* i, char* pszConfigPath, char* pszServer, StudioOpc.IStudioOpcClientCallBacks* pCallBacks)
	{
		if (((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
			.Target != null)
		{
			CStudioManagedCallBacks callBacks = new CStudioManagedCallBacks(pCallBacks);
			GCHandle callBacksHandle = (GCHandle)new IntPtr(*(int*)((byte*)i + 32));
			callBacksHandle.Target = callBacks;
			CStudioManagedCallBacks storedCallBacks = (CStudioManagedCallBacks)((GCHandle)new IntPtr(*(int*)((byte*)i + 32)))
				.Target;
			string configPath = new string(pszConfigPath);
			string server = new string(pszServer);
			if (((StudioOpcManaged.IStudioOpcClientConnection)((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
				.Target).SetConfig(configPath, server, storedCallBacks))
			{
				return 1;
			}
			return 0;
		}
		return 0;
	}

	/// <summary>
	/// The refresh flag is true only when it equals exactly 1, so another nonzero value such as -1
	/// counts as false; the other int flags here follow the same rule.
	/// </summary>
	internal unsafe static int AddGroupToServer(CStudioManagedServer* i, int nGroup, int numItems, int bRefreshNodesOnStartup, char* pszStartingNode, int bIsEventGroup)
	{
		if (((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
			.Target != null)
		{
			string startingNode = new string(pszStartingNode);
			if (((StudioOpcManaged.IStudioOpcClientConnection)((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
				.Target).AddGroup(nGroup, numItems, bRefreshNodesOnStartup == 1, startingNode))
			{
				return 1;
			}
			return 0;
		}
		return 0;
	}

	internal unsafe static int RemoveGroup(CStudioManagedServer* i, int nGroup)
	{
		if (((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
			.Target != null)
		{
			if (((StudioOpcManaged.IStudioOpcClientConnection)((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
				.Target).RemoveGroup(nGroup))
			{
				return 1;
			}
			return 0;
		}
		return 0;
	}

	internal unsafe static int SetGroupItem(CStudioManagedServer* i, int nGroup, int nItem, char* pszItemPath, char* pszNodeId, int bActive)
	{
		if (((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
			.Target != null)
		{
			string itemPath = new string(pszItemPath);
			string nodeId = new string(pszNodeId);
			if (((StudioOpcManaged.IStudioOpcClientConnection)((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
				.Target).SetItem(nGroup, nItem, itemPath, nodeId, bActive == 1))
			{
				return 1;
			}
			return 0;
		}
		return 0;
	}

	/// <summary>
	/// Copies the two parallel native arrays into managed arrays and forwards them. A negative
	/// nNumItems throws ArgumentOutOfRangeException from the List constructor, and zero sends two
	/// empty arrays.
	/// </summary>
	internal unsafe static int SetActiveItems(CStudioManagedServer* i, int nGroup, int* pnItems, int* pbActive, int nNumItems)
	{
		if (((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
			.Target != null)
		{
			List<int> items = new List<int>(nNumItems);
			List<bool> activeFlags = new List<bool>(nNumItems);
			if (0 < nNumItems)
			{
				int* ptr = pbActive;
				// One pointer walks pbActive, and each item is read at a fixed byte distance from
				// it. With pnItems at 0x1000 and pbActive at 0x2000, the offset is -0x1000, so the
				// flag at 0x2004 pairs with the item at 0x1004.
				long offset = (byte*)pnItems - (byte*)pbActive;
				int remaining = nNumItems;
				do
				{
					items.Add(*(int*)((byte*)ptr + offset));
					activeFlags.Add(*ptr == 1);
					ptr = ptr + 1;
					remaining--;
				}
				while (remaining > 0);
			}
			if (((StudioOpcManaged.IStudioOpcClientConnection)((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
				.Target).SetActive(nGroup, items.ToArray(), activeFlags.ToArray()))
			{
				return 1;
			}
			return 0;
		}
		return 0;
	}

	internal unsafe static int SetGroupSubscription(CStudioManagedServer* i, int nGroup, int bEnable, uint dwPublishingRate)
	{
		if (((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
			.Target != null)
		{
			if (((StudioOpcManaged.IStudioOpcClientConnection)((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
				.Target).SetSubscription(nGroup, bEnable == 1, dwPublishingRate))
			{
				return 1;
			}
			return 0;
		}
		return 0;
	}

	internal unsafe static int EnableGroup(CStudioManagedServer* i, int nGroup, int bEnable)
	{
		if (((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
			.Target != null)
		{
			if (((StudioOpcManaged.IStudioOpcClientConnection)((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
				.Target).EnableGroup(nGroup, bEnable == 1))
			{
				return 1;
			}
			return 0;
		}
		return 0;
	}

	internal unsafe static int CheckConnectionState(CStudioManagedServer* i)
	{
		if (((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
			.Target != null)
		{
			if (((StudioOpcManaged.IStudioOpcClientConnection)((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
				.Target).CheckConnectionState())
			{
				return 1;
			}
			return 0;
		}
		return 0;
	}

	/// <summary>
	/// Stores the Read result in the GCHandle at offset 12 and returns the status embedded at
	/// offset 8. Every call hands back the same address, so a later read replaces what an earlier
	/// caller sees. With no connection target, the status handle is set to null instead.
	/// </summary>
	internal unsafe static StudioOpc.IStudioOpcStatus* ReadGroupStatus(CStudioManagedServer* i, int nGroup, int nMaxItemsPerRead, int nMaxAging, int bAsync)
	{
		if (((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
			.Target == null)
		{
			GCHandle emptyStatusHandle = (GCHandle)new IntPtr(*(int*)((byte*)i + 12));
			emptyStatusHandle.Target = null;
			return (StudioOpc.IStudioOpcStatus*)((byte*)i + 8);
		}
		StudioOpcManaged.IStudioOpcStatus target = ((StudioOpcManaged.IStudioOpcClientConnection)((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
			.Target).Read(nGroup, nMaxItemsPerRead, nMaxAging, bAsync == 1);
		GCHandle statusHandle = (GCHandle)new IntPtr(*(int*)((byte*)i + 12));
		statusHandle.Target = target;
		return (StudioOpc.IStudioOpcStatus*)((byte*)i + 8);
	}

	/// <summary>
	/// Needs a live connection target; with none, the cast yields null and the call throws
	/// NullReferenceException.
	/// </summary>
	internal unsafe static void RetryFailedItems(CStudioManagedServer* i)
	{
		((StudioOpcManaged.IStudioOpcClientConnection)((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
			.Target).RetryFailedItems();
	}

	/// <summary>
	/// Returns the address of the status object embedded at offset 24 without calling the
	/// connection.
	/// </summary>
	internal unsafe static StudioOpc.IStudioOpcStatus* GetEventStatus(CStudioManagedServer* i, int nGroup, char* pszUniqueId, char* pszEventId, char* pszComment)
	{
		return (StudioOpc.IStudioOpcStatus*)((byte*)i + 24);
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeCallbackHandle(CallbackHandle* i)
	{
		((GCHandle)new IntPtr(*(int*)i)).Free();
		*(int*)i = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeItemHandle(ItemHandle* i)
	{
		((GCHandle)new IntPtr(*(int*)i)).Free();
		*(int*)i = 0;
	}

	/// <summary>
	/// Reads the status's GCHandle at offset 4. Only a non-null target whose IsBad is true yields
	/// 0, so an empty handle counts as good.
	/// </summary>
	internal unsafe static int IsStatusGood(CStudioManagedStatus* i)
	{
		int result = 1;
		if (((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
			.Target != null)
		{
			if (((StudioOpcManaged.IStudioOpcStatus)((GCHandle)new IntPtr(*(int*)((byte*)i + 4)))
				.Target).IsBad)
			{
				result = 0;
			}
		}
		return result;
	}
}
