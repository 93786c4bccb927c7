/*
 * Holds a raw pointer to a studio callback interface behind the managed
 * ICollaborationProviderCallBacks type, and clears that pointer on disposal without releasing what
 * it points to.
 */
using System;
using System.Runtime.InteropServices;
using SourceControl;

namespace StudioCollaboration
{
	class CCollaborationProviderCallBacksManaged : ICollaborationProviderCallBacks, IDisposable
	{
		unsafe ICollaborationProviderCallBacksStudio* m_pCallBacks;
		#region Initialization, destruction and cloning
		public unsafe CCollaborationProviderCallBacksManaged( ICollaborationProviderCallBacksStudio* pCallBacks)
		{
			m_pCallBacks = pCallBacks;
		}
		
		private unsafe void InternalDestroy()
		{
			m_pCallBacks = null;
		}
		
		/// <summary>
		/// A false argument leaves m_pCallBacks untouched; only Dispose() passes true.
		/// </summary>
		protected virtual unsafe void Dispose( [MarshalAs( UnmanagedType.U1)] bool InIsDestruction)
		{
			if (InIsDestruction == true)
			{	// called from destructor, it is safe to call members
				m_pCallBacks = null;
			}
		}
		public void Dispose()
		{
			this.Dispose( true);
			// Skips finalization once the pointer has been cleared here.
			GC.SuppressFinalize( this);
		}
		#endregion
	}
}
