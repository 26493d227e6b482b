// Stand-in for Mono.Android's Android.Content.ClipboardManager: the device clipboard.
namespace Android.Content
{
	public partial class ClipboardManager : Java.Lang.Object
	{
		internal ClipboardManager()
		{
		}
	}
}
