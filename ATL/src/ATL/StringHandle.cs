/*
 * A four-byte native string slot whose copy and release go to Module1.CopyString and
 * Module1.DestroyString, with the raw pointers passed unchanged.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace ATL
{
	[MiscellaneousBits(64)]
	[DebugInfoInPDB]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct StringHandle
	{
		public unsafe static void CopyFrom(StringHandle* i, StringHandle* t)
		{
			Module1.CopyString(i, t);
		}

		public unsafe static void Release(StringHandle* i)
		{
			Module1.DestroyString(i);
		}
	}
}
