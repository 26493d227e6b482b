// Stand-in for Mono.Android's Android.Views.IWindowManager and the device's window service behind it.
namespace Android.Views
{
	public partial interface IWindowManager
	{
	}

	internal partial class WindowManagerImpl : Java.Lang.Object, IWindowManager
	{
	}
}
