// Stand-in for Mono.Android's Android.Views.SurfaceView: a view with its own drawing surface (see OpenTK's AndroidGameView).
using Android.Content;

namespace Android.Views
{
	public class SurfaceView : View
	{
		public SurfaceView(Context context)
			: base(context)
		{
		}
	}
}
