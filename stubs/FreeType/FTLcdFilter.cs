// Stand-in for the FreeType binding's FTLcdFilter: FT_LcdFilter.
namespace FreeType
{
	public enum FTLcdFilter
	{
		LIGHT = 2
	}
}
