using System;
using System.Collections.Generic;
using System.Drawing;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// One rendered character of an FNFont: its bitmap's place in the font atlas, the bitmap's
	/// offset from the pen position (X right, Y up from the baseline), the pen advance and the
	/// kernings against the characters that may precede it.
	/// </summary>
	public class FNFontGlyph
	{
		public char unicode;
		public FNImageAtlasRegion region;
		public PointF offset;
		public SizeF advance;

		/// <summary>
		/// Whether the bitmap is uploaded into the region; false after a failed upload or when
		/// the region's atlas was resized.
		/// </summary>
		public bool regionSet;

		/// <summary>
		/// Kernings keyed by the preceding character.
		/// </summary>
		public Dictionary<char, FNFontKerning> kernings = new Dictionary<char, FNFontKerning>();

		public FNFontGlyph(char unicode, FNImageAtlasRegion region, PointF offset)
		{
			this.unicode = unicode;
			this.region = region;
			this.offset = offset;
		}

		/// <summary>
		/// The kerning in pixels to add before this glyph when it follows previous; 0 if none.
		/// </summary>
		public float GetKerning(char previous)
		{
			FNFontKerning kerning;
			return kernings.TryGetValue(previous, out kerning) ? kerning.kerning : 0;
		}
	}
}
