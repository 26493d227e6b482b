// Stand-in for Mono.Android's Android.Util.Log: logcat lines, written to stderr.
namespace Android.Util
{
	public static class Log
	{
		public static int Debug(string tag, string msg)
		{
			var line = "D/" + tag + ": " + msg;
			System.Console.Error.WriteLine(line);
			return line.Length;
		}
	}
}
