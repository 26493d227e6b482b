// Stand-in for Mono.Android's Android.Text.IParcelableSpan: marks spans that travel with text to another process (styles).
namespace Android.Text
{
	public interface IParcelableSpan
	{
	}
}
