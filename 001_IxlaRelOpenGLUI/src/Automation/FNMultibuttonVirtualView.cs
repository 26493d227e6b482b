using System;
using Android.Views.Accessibility;
using Android.Widget;
using IxlaRel.OpenGL.UI.Controls;
using Android.Content;
using Android.Util;
using Android.Views;

namespace IxlaRel.OpenGL.UI.Automation
{
	//A mututalbutton is named a radiobutton in Xamarin.
	class FNMultibuttonVirtualView : FNVirtualView
	{


		IxlaRel.OpenGL.UI.Controls.FNMultiButton multiControl;
		RadioButton multiView;

		/// <summary>
		/// Creates a new FN multibutton
		/// </summary>
		/// <param name="control">Control.</param>
		public FNMultibuttonVirtualView(IxlaRel.OpenGL.UI.Controls.FNMultiButton control)
			: base(control, new RadioButton(control.Canvas.Context), false)
        {
			multiControl = control;
			multiView = (RadioButton)virtualView;
			ClassName = "Multibutton";
			// Only the title is copied here. Later title and selection changes arrive through the
			// handlers below.
			multiView.Text = multiControl.Title;

			TitleChanged += HandleTitleChanged;
			ToggleStateChanged += HandleToggleStateChanged;
			               
		}


		/// <summary>
		/// Handles updating the virtualView selected state when the corresponding selected state changes on the Control.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void HandleToggleStateChanged(object sender, EventArgs e)
		{
			// Prevent toggle cycle
			if (multiControl.Selected != multiView.Checked)
			{
				RunOnCanvas(() =>
				{
					// Assigns Checked from Selected instead of toggling, so repeated or queued
					// notifications always end equal to the control's state.
					multiView.Checked = multiControl.Selected;
				});
			}

		}

		/// <summary>
		/// Updates the Text value of the HandleTitleChanged(onto the accessibility's componanet), but not control.Name.
		///  At this moment, a unique way to update the name of the control is through the title member. As such,
		/// the functions that update the title within FNControl call this function.. 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void HandleTitleChanged(object sender, EventArgs e)
		{
			// Text follows the control's Title, not its Name.
			RunOnCanvas(() => { multiView.Text = multiControl.Title; });
		}
	}
}
