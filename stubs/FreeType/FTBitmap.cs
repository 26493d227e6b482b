// Stand-in for the FreeType binding's FTBitmap: FT_Bitmap's leading fields (rows, width in bytes, pitch, buffer).
using System;
using System.Runtime.InteropServices;

namespace FreeType
{
	[StructLayout(LayoutKind.Sequential)]
	public struct FTBitmap
	{
		public int rows;
		public int width;
		public int pitch;
		public IntPtr buffer;
	}
}
