/*
 * A four-byte native string value whose copy and release go to Module1.CopyUaString and
 * Module1.ReleaseUaString, with the pointers passed unchanged.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 4)]
[Microsoft.VisualC.MiscellaneousBits(64)]
[DebugInfoInPDB]
[NativeCppClass]
internal struct UaString
{
	public unsafe static void CopyFrom(UaString* i, UaString* t)
	{
		Module1.CopyUaString(i, t);
	}

	public unsafe static void Release(UaString* i)
	{
		Module1.ReleaseUaString(i);
	}
}
