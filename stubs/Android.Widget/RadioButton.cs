// Stand-in for Mono.Android's Android.Widget.RadioButton: a compound button that toggling can check but not uncheck.
using Android.Content;

namespace Android.Widget
{
	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context)
		{
		}

		public override void Toggle()
		{
			if (!Checked)
				base.Toggle();
		}
	}
}
