/*
 * Holds a raw native callbacks pointer, which is null after construction until SetCallBacks stores
 * whatever pointer it is given.
 */
using XiAPI;

public class CCallBack : ICallBack
{
	private unsafe StudioOpc.IStudioOpcClientCallBacks* m_pCallBack;

	public unsafe CCallBack()
	{
		m_pCallBack = null;
	}

	public unsafe void SetCallBacks(StudioOpc.IStudioOpcClientCallBacks* pCallBack)
	{
		m_pCallBack = pCallBack;
	}
}
