namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// The kerning in pixels of a glyph against the character that precedes it.
	/// </summary>
	public class FNFontKerning
	{
		public char unicode;
		public float kerning;

		public FNFontKerning(char unicode, float kerning)
		{
			this.unicode = unicode;
			this.kerning = kerning;
		}
	}
}
