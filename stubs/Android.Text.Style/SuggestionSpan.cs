// Stand-in for Mono.Android's Android.Text.Style.SuggestionSpan: a span an input method puts on words it has alternatives for.
namespace Android.Text.Style
{
	public class SuggestionSpan : Java.Lang.Object, IParcelableSpan
	{
	}
}
