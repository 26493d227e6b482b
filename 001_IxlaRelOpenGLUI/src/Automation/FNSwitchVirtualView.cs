/*
 * Mirrors an FNSwitch as an Android Switch and syncs the on state both ways: a change on the view
 * toggles the control, and the base ToggleStateChanged field toggles the view. Each handler acts
 * only when the states differ, so the echo from the other side stops there. No ClassName is set,
 * so the accessibility delegate reports the view's type name.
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
	internal class FNSwitchVirtualView : FNVirtualView
	{
		private FNSwitch switchControl;
		private Switch switchView;

		public FNSwitchVirtualView(FNSwitch control) : base(control, new Switch(control.Canvas.Context))
		{
			switchControl = control;
			switchView = (Switch)virtualView;
			switchView.TextOff = switchControl.OffText;
			switchView.TextOn = switchControl.OnText;
			switchView.Checked = switchControl.On;

			switchView.CheckedChange += HandleCheckedChange;
			ToggleStateChanged += HandleToggleStateChanged;
		}

		private void HandleCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			if (switchControl.On != e.IsChecked)
			{
				RunOnCanvas(() => {
					switchControl.Toggle();
				});
			}
		}

		public void HandleToggleStateChanged(object sender, EventArgs e)
		{
			if (switchControl.On != switchView.Checked)
			{
				RunOnCanvas(() => {
					switchView.Toggle();
				});
			}
		}
	}
}
