// Stand-in for Mono.Android's Android.Text.INoCopySpan: marks spans that stay with their text when it is copied.
namespace Android.Text
{
	public interface INoCopySpan
	{
	}
}
