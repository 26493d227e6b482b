// Stand-in for the FreeType binding's FTGlyphSlot: the fields of FT_GlyphSlotRec (FreeType 2, LP64) that the fonts read.
using System.Runtime.InteropServices;

namespace FreeType
{
	[StructLayout(LayoutKind.Explicit)]
	public struct FTGlyphSlot
	{
		/// <summary>Pen advance in 26.6 pixels.</summary>
		[FieldOffset(128)] public FTVector advance;
		[FieldOffset(152)] public FTBitmap bitmap;
		[FieldOffset(192)] public int bitmap_left;
		/// <summary>Distance from the baseline up to the bitmap's top row.</summary>
		[FieldOffset(196)] public int bitmap_top;
	}
}
