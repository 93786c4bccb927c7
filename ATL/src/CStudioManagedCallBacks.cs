/*
 * Bridges the managed callback interface to a native callbacks object. Each handler reads a
 * function pointer from the object's table at a fixed slot, wraps it in a delegate, and calls it
 * with the object itself as the this-pointer. While the stored pointer is null, every handler
 * returns without doing anything. SetCallBack can send later calls to a different native object.
 */
using System;
using System.Runtime.InteropServices;
using StudioOpcManaged;

internal class CStudioManagedCallBacks : StudioOpcManaged.IStudioOpcClientCallBacks
{
	private unsafe StudioOpc.IStudioOpcClientCallBacks* m_pCallBacks;

	public unsafe CStudioManagedCallBacks(StudioOpc.IStudioOpcClientCallBacks* pCallBacks)
	{
		m_pCallBacks = pCallBacks;
	}

	public unsafe void SetCallBack(StudioOpc.IStudioOpcClientCallBacks* pCallBacks)
	{
		m_pCallBacks = pCallBacks;
	}

	// The native callbacks object's table, in the order of the interface's members. A status's
	// code and text, and a value through a GCHandle that lives for the call, are passed on.
	[UnmanagedFunctionPointer(CallingConvention.ThisCall, CharSet = CharSet.Unicode)]
	internal unsafe delegate void TraceCallBack(StudioOpc.IStudioOpcClientCallBacks* self, string message);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall, CharSet = CharSet.Unicode)]
	internal unsafe delegate void UpdateStatusCallBack(StudioOpc.IStudioOpcClientCallBacks* self, int group, StatusType statusType, int statusCode, string statusText);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate void DataChangeCallBack(StudioOpc.IStudioOpcClientCallBacks* self, int group, int item, IntPtr value);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate void CompleteCallBack(StudioOpc.IStudioOpcClientCallBacks* self, int group);

	/// <summary>
	/// Treats the object's first word as a pointer to its function table and takes entry slot from
	/// it, building a fresh delegate on every call.
	/// </summary>
	private unsafe T CallBack<T>(int slot)
	{
		return Marshal.GetDelegateForFunctionPointer<T>((*(IntPtr**)m_pCallBacks)[slot]);
	}

	public unsafe void Trace(string message)
	{
		if (m_pCallBacks != null)
			CallBack<TraceCallBack>(0)(m_pCallBacks, message);
	}

	public unsafe void OnUpdateStatus(int nGroup, StatusType statusType, IStudioOpcStatus status)
	{
		if (m_pCallBacks != null)
			CallBack<UpdateStatusCallBack>(1)(m_pCallBacks, nGroup, statusType, status.StatusCode, status.StatusText);
	}

	public unsafe void OnDataChange(int nGroup, int nItem, OpcValue value)
	{
		if (m_pCallBacks == null)
			return;
		// The handle keeps value reachable only during the native call; Free in finally makes the
		// passed pointer invalid afterwards, so the native side must not keep it.
		GCHandle handle = GCHandle.Alloc(value);
		try
		{
			CallBack<DataChangeCallBack>(2)(m_pCallBacks, nGroup, nItem, GCHandle.ToIntPtr(handle));
		}
		finally
		{
			handle.Free();
		}
	}

	public unsafe void OnCompleteRead(int nGroup)
	{
		if (m_pCallBacks != null)
			CallBack<CompleteCallBack>(3)(m_pCallBacks, nGroup);
	}

	public unsafe void OnCompleteWrite(int nGroup)
	{
		if (m_pCallBacks != null)
			CallBack<CompleteCallBack>(4)(m_pCallBacks, nGroup);
	}
}
