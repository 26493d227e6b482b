// Stand-in for Mono.Android's Android.OS.BuildVersionCodes: Android API levels.
namespace Android.OS
{
	public enum BuildVersionCodes
	{
		Kitkat = 19,
		Lollipop = 21,
		M = 23,
		N = 24,
		O = 26,
		P = 28
	}
}
