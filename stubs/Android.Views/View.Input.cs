// Stand-in for Mono.Android's Android.Views.View, its text-input part: how a view offers itself to the input method, and the window area the soft keyboard leaves.
using Android.Graphics;
using Android.Views.InputMethods;

namespace Android.Views
{
	public partial class View
	{
		/// <summary>
		/// The connection an input method edits this view through; a plain view has none.
		/// </summary>
		public virtual IInputConnection OnCreateInputConnection(EditorInfo outAttrs)
		{
			return null;
		}

		/// <summary>
		/// Whether the input method should bind to this view when it asks for the keyboard.
		/// </summary>
		public virtual bool OnCheckIsTextEditor()
		{
			return false;
		}

		/// <summary>
		/// The display less the soft keyboard at its bottom while the keyboard is shown.
		/// </summary>
		public void GetWindowVisibleDisplayFrame(Rect outRect)
		{
			var metrics = Android.App.Application.Context.Resources.DisplayMetrics;
			var imm = InputMethodManager.FromContext(Context);
			outRect.Set(0, 0, metrics.WidthPixels, metrics.HeightPixels - (imm.KeyboardShown ? imm.KeyboardHeight : 0));
		}
	}
}
