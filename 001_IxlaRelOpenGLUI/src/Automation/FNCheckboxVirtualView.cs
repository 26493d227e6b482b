/*
 * Mirrors an FNCheckbox as an Android CheckBox. On the canvas thread it copies the checked state,
 * sets the class name and subscribes to the base TitleChanged and ToggleStateChanged fields, so
 * later control changes reach the view.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Automation
{
	internal class FNCheckboxVirtualView : FNVirtualView
	{
		private FNCheckbox checkboxControl;
		private CheckBox checkboxView;

		public FNCheckboxVirtualView(FNCheckbox control) : base(control, new CheckBox(control.Canvas.Context))
		{
			RunOnCanvas(() => {
				checkboxControl = control;
				checkboxView = (CheckBox)virtualView;
				ClassName = "CheckBox";

				checkboxView.Checked = checkboxControl.Checked;

				TitleChanged += HandleTitleChanged;
				ToggleStateChanged += HandleToggleStateChanged;
			});
		}

		public void HandleToggleStateChanged(object sender, EventArgs e)
		{
			// Toggles only when the two states differ, so a repeated event cannot flip the view
			// out of step with the control.
			if (checkboxView.Checked != checkboxControl.Checked)
			{
				RunOnCanvas(() => {
					checkboxView.Toggle();
				});
			}
		}

		public void HandleTitleChanged(object sender, EventArgs e)
		{
			RunOnCanvas(() =>
			{
				checkboxView.Text = checkboxControl.Title;
			});
		}
	}
}
