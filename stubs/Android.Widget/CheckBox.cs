// Stand-in for Mono.Android's Android.Widget.CheckBox: a compound button shown as a box.
using Android.Content;

namespace Android.Widget
{
	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context)
		{
		}
	}
}
