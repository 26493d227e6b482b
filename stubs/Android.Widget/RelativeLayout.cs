// Stand-in for Mono.Android's Android.Widget.RelativeLayout: a view group that places children by their margins.
using Android.Content;

namespace Android.Widget
{
	public class RelativeLayout : Android.Views.ViewGroup
	{
		public new class LayoutParams : Android.Views.ViewGroup.MarginLayoutParams
		{
			public LayoutParams(int w, int h) : base(w, h)
			{
			}
		}

		public RelativeLayout(Context context) : base(context)
		{
		}
	}
}
