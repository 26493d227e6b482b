using System.Collections.Generic;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// The glyphs an FNFont has loaded, by character.
	/// </summary>
	public class FNFontGlyphDict : Dictionary<char, FNFontGlyph>
	{
	}
}
