// Stand-in for Mono.Android's Android.Content.Context: the app's view of the host (resources, assets, services).
using Android.Content.Res;

namespace Android.Content
{
	public abstract partial class Context : Java.Lang.Object
	{
		public const string WindowService = "window";
		public const string ClipboardService = "clipboard";
		public const string InputMethodService = "input_method";

		// One device: its services are shared by every context.
		private static readonly Android.Views.IWindowManager windowManager = new Android.Views.WindowManagerImpl();
		private static readonly ClipboardManager clipboardManager = new ClipboardManager();
		private static readonly Android.Views.InputMethods.InputMethodManager inputMethodManager = new Android.Views.InputMethods.InputMethodManager();

		public abstract Resources Resources { get; }
		public abstract AssetManager Assets { get; }
		public abstract string PackageName { get; }

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			// Only the window, clipboard and input method names give a service in this stub; any
			// other name gives null, unlike Android, which serves many more.
			switch (name)
			{
				case WindowService: return (Java.Lang.Object)windowManager;
				case ClipboardService: return clipboardManager;
				case InputMethodService: return inputMethodManager;
				default: return null;
			}
		}
	}
}
