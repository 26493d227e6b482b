using System;
using Android.Content;
using Android.Widget;

namespace IxlaRel.OpenGL.UI.Automation
{
	public class FNButtonVirtualView : FNVirtualView
	{
		IxlaRel.OpenGL.UI.Controls.FNButton buttonControl;
		CheckBox buttonView;

		/// <summary>
		/// The newbutton created is a button.
		/// </summary>
		/// <param name="control">Control.</param>
		public FNButtonVirtualView(IxlaRel.OpenGL.UI.Controls.FNButton control)
			: base(control, new CheckBox(control.Canvas.Context), false)
		{
			RunOnCanvas(() =>
			{
				buttonControl = control;
				buttonView = (CheckBox)virtualView;
				ClassName = "Button";

				TitleChanged += HandleTitleChanged;
				ToggleStateChanged += HandleToggleStateChanged;

				//ensure that the button title and checked state have been set on first creation.
				buttonView.Text = buttonControl.Title;
				// Copies the title and checked state once at creation, because the handlers below
				// react only to later changes.
				buttonView.Checked = buttonControl.Selected;
			});
		}

		/// <summary>
		/// Handles updating the accessibility view's selected state if this changes on the control
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void HandleToggleStateChanged(object sender, EventArgs e)
		{
			// Don't toggle back to the value the VirtualView is already at to avoid toggle cycles.
			if (buttonControl.Selected != buttonView.Checked)
			{
				RunOnCanvas(() =>
				{
					// Toggle inverts the CheckBox instead of setting it. It runs only when the
					// states differ, so a single flip leaves it equal to Selected.
					buttonView.Toggle();
				});
			}
		}

		/// <summary>
		/// Handles updating the accessibility view's text value when the name of the control is manually updated. (eg. modifying the control.Name member
		/// after it's initial sret)
		/// Text
		/// </summary>
		public override void RaiseNameChange()
		{
			RunOnCanvas(() =>
			{
				// Shows the control's Title, not its Name, the same as HandleTitleChanged.
				buttonView.Text = buttonControl.Title;
			});
		}

		/// <summary>
		/// Updates the Text value of the button (onto the accessibility's componanet), but not control.Name.
		///  At this moment, a unique way to update the name of the control is through the title member. As such,
		/// the functions that update the title within FNControl call this function. 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void HandleTitleChanged(object sender, EventArgs e)
		{
			RunOnCanvas(() =>
			{
				buttonView.Text = buttonControl.Title;
			});
		}
	}
}
