// Stand-in for Mono.Android's Android.Widget.Button: a text view to press.
using Android.Content;

namespace Android.Widget
{
	public class Button : TextView
	{
		public Button(Context context) : base(context)
		{
		}
	}
}
