// Stand-in for the FreeType binding's FTKerningMode: FT_Kerning_Mode.
namespace FreeType
{
	public enum FTKerningMode : uint
	{
		UNFITTED = 1
	}
}
