/// <summary>
/// Holds the native callback pointer it is given. SetCallBack replaces it without touching the old
/// one.
/// </summary>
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
}
