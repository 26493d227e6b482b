// Stand-in for Mono.Android's Android.Widget.RadioGroup: a linear layout, vertical by default, holding radio buttons.
using Android.Content;

namespace Android.Widget
{
	public class RadioGroup : LinearLayout
	{
		public RadioGroup(Context context) : base(context)
		{
			Orientation = Orientation.Vertical;
		}
	}
}
