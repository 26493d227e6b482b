// Stand-in for Mono.Android's Android.Views.ContextThemeWrapper: a context with a theme (themes don't matter here).
namespace Android.Views
{
	public class ContextThemeWrapper : Android.Content.ContextWrapper
	{
	}
}
