/*
 * List type for the FNFont instances the font cache keeps.
 */
using System.Collections.Generic;

namespace IxlaRel.OpenGL.UI
{
	public class FNFontList : List<FNFont>
	{
		public FNFontList()
		{
		}
	}
}
