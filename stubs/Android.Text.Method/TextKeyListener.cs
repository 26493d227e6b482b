// Stand-in for Mono.Android's Android.Text.Method.TextKeyListener: types characters over the selection and deletes with Del and ForwardDel.
using Android.Views;

namespace Android.Text.Method
{
	public class TextKeyListener : Java.Lang.Object, IKeyListener
	{
		public static TextKeyListener Instance { get; } = new TextKeyListener();

		public virtual bool OnKeyDown(View view, IEditable content, Keycode keyCode, KeyEvent e)
		{
			int start, end;
			GetSelection(content, out start, out end);
			// Without a selection, Del takes the character before the cursor and ForwardDel the one after it.
			switch (keyCode)
			{
				case Keycode.Del:
					if (start == end)
					{
						if (start == 0)
							return false;
						start--;
					}
					content.Delete(start, end);
					return true;
				case Keycode.ForwardDel:
					if (start == end)
					{
						if (end == content.Length())
							return false;
						end++;
					}
					content.Delete(start, end);
					return true;
			}

			int c = e.GetUnicodeChar(e.MetaState);
			if (c == 0)
				return false;
			content.Replace(start, end, new Java.Lang.String(char.ConvertFromUtf32(c)));
			return true;
		}

		public virtual bool OnKeyUp(View view, IEditable content, Keycode keyCode, KeyEvent e)
		{
			return false;
		}

		/// <summary>
		/// Android sends a string typed at once as a multiple event without a key code; this host's
		/// key events carry no string, so there is never one to insert.
		/// </summary>
		public virtual bool OnKeyOther(View view, IEditable content, KeyEvent e)
		{
			return false;
		}

		// The selection in text order; the start of the text when there is none.
		private static void GetSelection(IEditable content, out int start, out int end)
		{
			int a = System.Math.Max(0, Selection.GetSelectionStart(content)), b = System.Math.Max(0, Selection.GetSelectionEnd(content));
			start = System.Math.Min(a, b);
			end = System.Math.Max(a, b);
		}
	}
}
