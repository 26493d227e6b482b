// Stand-in for Mono.Android's Android.Widget.EditText: a text view a user can type into.
using Android.Content;

namespace Android.Widget
{
	public class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
		}
	}
}
