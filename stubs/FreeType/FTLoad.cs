// Stand-in for the FreeType binding's FTLoad: FT_LOAD_* flags of FT_Load_Glyph.
using System;

namespace FreeType
{
	[Flags]
	public enum FTLoad
	{
		DEFAULT = 0,
		NO_HINTING = 0x2,
		RENDER = 0x4,
		FORCE_AUTOHINT = 0x20,
		NO_AUTOHINT = 0x8000,
		TARGET_LCD = 0x30000 // FT_LOAD_TARGET_(FT_RENDER_MODE_LCD)
	}
}
