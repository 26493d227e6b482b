// Stand-in for the FreeType binding's FTEncoding: FT_Encoding tags.
namespace FreeType
{
	public enum FTEncoding
	{
		UNICODE = 0x756E6963 // 'unic'
	}
}
