// Stand-in for Mono.Android's Android.Widget.FrameLayout: a view group that stacks its children.
using Android.Content;

namespace Android.Widget
{
	public class FrameLayout : Android.Views.ViewGroup
	{
		public FrameLayout(Context context) : base(context)
		{
		}
	}
}
