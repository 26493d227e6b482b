// Stand-in for the FreeType binding's FTVector: FT_Vector, two FT_Pos (64-bit on LP64) in 26.6 units.
using System.Runtime.InteropServices;

namespace FreeType
{
	[StructLayout(LayoutKind.Sequential)]
	public struct FTVector
	{
		public long x;
		public long y;
	}
}
