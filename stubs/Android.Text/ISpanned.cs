// Stand-in for Mono.Android's Android.Text.ISpanned: text with objects attached to ranges of it.
namespace Android.Text
{
	public interface ISpanned : Java.Lang.ICharSequence
	{
		Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type);
		int GetSpanStart(Java.Lang.Object tag);
		int GetSpanEnd(Java.Lang.Object tag);
		SpanTypes GetSpanFlags(Java.Lang.Object tag);
	}
}
