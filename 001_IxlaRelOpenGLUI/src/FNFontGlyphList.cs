using System.Collections.Generic;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// The glyphs of a string, one per character.
	/// </summary>
	public class FNFontGlyphList : List<FNFontGlyph>
	{
	}
}
