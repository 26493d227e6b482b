// Stand-in for Mono.Android's Android.Util.DisplayMetrics: the device's screen, set by the app's launcher like an emulator configuration.
namespace Android.Util
{
	public enum DisplayMetricsDensity
	{
		Low = 120,
		Medium = 160,
		Tv = 213,
		High = 240,
		Xhigh = 320,
		D400 = 400,
		Xxhigh = 480,
		D560 = 560,
		Xxxhigh = 640
	}

	public partial class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels { get; set; } = 800;
		public int HeightPixels { get; set; } = 600;
		public float Density { get; set; } = 1.0f;
		public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Medium;
	}
}
