// Stand-in for Mono.Android's Android.Text.ISpanWatcher: told when spans of the text it is attached to are added, moved or removed.
namespace Android.Text
{
	public interface ISpanWatcher : INoCopySpan
	{
		void OnSpanAdded(ISpannable text, Java.Lang.Object what, int start, int end);
		void OnSpanRemoved(ISpannable text, Java.Lang.Object what, int start, int end);
		void OnSpanChanged(ISpannable text, Java.Lang.Object what, int ostart, int oend, int nstart, int nend);
	}
}
