/*
 * A native type with no fields, so its CopyFrom has nothing to copy and does nothing.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
	[MiscellaneousBits(64)]
	[DebugInfoInPDB]
	[NativeCppClass]
	internal struct EmptyStruct
	{
		public unsafe static void CopyFrom(EmptyStruct* i, EmptyStruct* t)
		{
		}
	}
}
