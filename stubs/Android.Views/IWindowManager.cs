// Stand-in for Mono.Android's Android.Views.IWindowManager and the device's window service behind it.
using Android.Runtime;

namespace Android.Views
{
	public partial interface IWindowManager : IJavaObject
	{
		Display DefaultDisplay { get; }
	}

	internal partial class WindowManagerImpl : Java.Lang.Object, IWindowManager
	{
		private readonly Display display = new Display();

		public Display DefaultDisplay
		{
			get { return display; }
		}
	}
}
