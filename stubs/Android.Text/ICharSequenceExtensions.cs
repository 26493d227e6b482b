// Stand-in for Mono.Android's string-returning form of SubSequence on a char sequence (in Android.Text, which its caller imports).
using Java.Lang;

namespace Android.Text
{
	public static class ICharSequenceExtensions
	{
		public static string SubSequence(this ICharSequence self, int start, int end)
		{
			return self.ToString().Substring(start, end - start);
		}
	}
}
