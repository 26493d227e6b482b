// Stand-in for Mono.Android's Android.Text.Method.IKeyListener: turns key events into edits of a text.
using Android.Views;

namespace Android.Text.Method
{
	public interface IKeyListener
	{
		bool OnKeyDown(View view, IEditable text, Keycode keyCode, KeyEvent e);
		bool OnKeyUp(View view, IEditable text, Keycode keyCode, KeyEvent e);
		bool OnKeyOther(View view, IEditable text, KeyEvent e);
	}
}
