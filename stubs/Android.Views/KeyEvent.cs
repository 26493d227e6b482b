// Stand-in for Mono.Android's Android.Views.KeyEvent: one key press or release.
namespace Android.Views
{
	public partial class KeyEvent : Java.Lang.Object
	{
	}
}
