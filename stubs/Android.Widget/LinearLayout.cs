// Stand-in for Mono.Android's Android.Widget.LinearLayout: a view group that lines its children up in one direction.
using Android.Content;

namespace Android.Widget
{
	public class LinearLayout : Android.Views.ViewGroup
	{
		public LinearLayout(Context context) : base(context)
		{
		}

		public virtual Orientation Orientation { get; set; }
	}
}
