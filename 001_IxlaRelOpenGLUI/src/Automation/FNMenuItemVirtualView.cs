/*
 * Mirrors a menu item as an Android Button for accessibility: the button starts with the title
 * passed to the constructor, and each TextChanged event copies the control's Title onto it, on the
 * canvas.
 */
using IxlaRel.OpenGL.UI.Controls;
using System;
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Views;

namespace IxlaRel.OpenGL.UI.Automation
{
	class FNMenuItemVirtualView : FNVirtualView
	{
		FNMenuItem menuControl;
		Button menuView;

		public FNMenuItemVirtualView(FNMenuItem control, String title) : base(control, new Button(control.Canvas.Context), false)
		{
			menuControl = control;
			menuView = (Button)virtualView;
			ClassName = "MenuItem";
			menuView.Text = title;
			TextChanged += HandleTextChanged;
		}

		public void HandleTextChanged(object sender, EventArgs e)
		{
			RunOnCanvas(() => { menuView.Text = menuControl.Title; });
		}
	}
}
