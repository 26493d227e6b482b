// Stand-in for Mono.Android's Android.OS.Build: the device's Android version (the stand-in host acts as API 28).
namespace Android.OS
{
	public static class Build
	{
		public static class VERSION
		{
			public static BuildVersionCodes SdkInt
			{
				get { return BuildVersionCodes.P; }
			}
		}
	}
}
