// Stand-in for Mono.Android's Android.Text.ClipboardManager: the older clipboard API, here only the base of Android.Content.ClipboardManager.
namespace Android.Text
{
	public abstract class ClipboardManager : Java.Lang.Object
	{
	}
}
