// Stand-in for Mono.Android's Android.OS.SystemClock: milliseconds since the process started (the looper's and events' clock).
using System.Diagnostics;

namespace Android.OS
{
	public static class SystemClock
	{
		private static readonly Stopwatch clock = Stopwatch.StartNew();

		public static long UptimeMillis()
		{
			return clock.ElapsedMilliseconds;
		}
	}
}
