// Stand-in for Mono.Android's Android.Views.InputMethods.InputMethodManager: the soft keyboard service.
namespace Android.Views.InputMethods
{
	public partial class InputMethodManager : Java.Lang.Object
	{
		internal InputMethodManager()
		{
		}
	}
}
