/*
 * An eight-byte native status value whose copy and release go to Module1.CopyUaStatus and
 * Module1.ReleaseUaStatus, with both pointers passed unchanged.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
[Microsoft.VisualC.DebugInfoInPDB]
[Microsoft.VisualC.MiscellaneousBits(64)]
internal struct UaStatus
{
	public unsafe static void CopyFrom(UaStatus* i, UaStatus* t)
	{
		Module1.CopyUaStatus(i, t);
	}

	public unsafe static void Release(UaStatus* i)
	{
		Module1.ReleaseUaStatus(i);
	}
}
