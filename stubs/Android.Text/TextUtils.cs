// Stand-in for Mono.Android's Android.Text.TextUtils: helpers over character sequences.
namespace Android.Text
{
	public class TextUtils : Java.Lang.Object
	{
		public static string Substring(Java.Lang.ICharSequence source, int start, int end)
		{
			return source.ToString().Substring(start, end - start);
		}
	}
}
