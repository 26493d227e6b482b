/*
 * Mirrors an FNTextInput as an Android EditText, syncing text both ways on the canvas thread. The
 * base TextChanged field copies the control's text into the view, and edits in the view are
 * written back to the control. No ClassName is set, so accessibility reports the view's type name.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Automation
{
	internal class FNTextInputVirtualView : FNVirtualView
	{
		protected FNTextInput inputControl;
		protected EditText inputView;

		public FNTextInputVirtualView(FNTextInput control) : base(control, new EditText(control.Canvas.Context))
		{
			inputControl = control;
			inputView = (EditText)virtualView;
			inputView.Text = control.Text;

			TextChanged += HandleControlTextChanged;
			inputView.TextChanged += HandleViewTextChanged;
		}

		public void HandleControlTextChanged(object sender, EventArgs e)
		{
			RunOnCanvas(() =>
			{
				inputView.Text = inputControl.Text;
			});
		}

		private void HandleViewTextChanged(object sender, TextChangedEventArgs e)
		{
			RunOnCanvas(() =>
			{
				inputControl.Text = e.Text.ToString();
			});
		}
	}
}
