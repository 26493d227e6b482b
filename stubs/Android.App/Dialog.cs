// Stand-in for Mono.Android's Android.App.Dialog: named by the library's imports only.
namespace Android.App
{
	public class Dialog : Java.Lang.Object
	{
	}
}
