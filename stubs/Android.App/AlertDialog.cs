// Stand-in for Mono.Android's Android.App.AlertDialog: named by the library's imports only.
namespace Android.App
{
	public class AlertDialog : Dialog
	{
	}
}
