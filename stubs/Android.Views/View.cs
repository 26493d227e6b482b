// Stand-in for Mono.Android's Android.Views.View: a rectangle of the window that draws and takes input.
using Android.Content;

namespace Android.Views
{
	public partial class View : Java.Lang.Object
	{
		public View(Context context)
		{
			Context = context;
		}

		public Context Context { get; private set; }
	}
}
