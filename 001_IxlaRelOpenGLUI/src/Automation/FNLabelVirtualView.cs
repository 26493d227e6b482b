/*
 * Mirrors an FNLabel as an Android TextView named "Label". It copies the control's text at
 * construction and copies it again, on the canvas thread, whenever the base TextChanged field is
 * invoked.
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
	internal class FNLabelVirtualView : FNVirtualView
	{
		private FNLabel labelControl;
		private TextView labelView;

		public FNLabelVirtualView(FNLabel control) : base(control, new TextView(control.Canvas.Context))
		{
			labelControl = control;
			labelView = (TextView)virtualView;
			ClassName = "Label";

			labelView.Text = control.Text;

			TextChanged += HandleTextChanged;
		}

		public void HandleTextChanged(object sender, EventArgs e)
		{
			RunOnCanvas(() =>
			{
				labelView.Text = labelControl.Text;
			});
		}
	}
}
