// Stand-in for the FreeType binding's FTLcdFilter: FT_LcdFilter.
namespace FreeType
{
	public enum FTLcdFilter
	{
		NONE = 0,
		DEFAULT = 1,
		LIGHT = 2
	}
}
