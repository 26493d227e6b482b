// Stand-in for Mono.Android's Android.Widget.Switch: an on/off compound button with a label for each state.
using Android.Content;

namespace Android.Widget
{
	public class Switch : CompoundButton
	{
		public Switch(Context context) : base(context)
		{
		}

		public string TextOn { get; set; }
		public string TextOff { get; set; }
	}
}
