using System;
using Android.Widget;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Automation
{
	class ButtonScrollAreaVirtualView : FNVirtualViewGroup
	{
		//The scrollControl that contains the VerticalScrollBar, HorizontalScrollBar, and ContentArea
		FNScrollArea scrollControl;
		// The container for the VerticalScrollBar, HorizontalScrollBar, and ContentArea
		RadioGroup scrollView;
		/// <summary>
		/// Creates accessibility information for the <paramref name="control"/> buttonScroll
		/// </summary>
		/// <param name="control"></param>
		public ButtonScrollAreaVirtualView(FNControl control)
			: base(control, new RadioGroup(control.Canvas.Context))
		{
			scrollControl = (FNScrollArea)control;
			scrollView = (RadioGroup)virtualView;
			scrollView.Orientation = Orientation.Vertical;

			// The scroll bars and the content area each become a child of the RadioGroup, so each
			// has its own node in the accessibility tree.
			AddChild(scrollControl.VerticalScrollBar);
			AddChild(scrollControl.HorizontalScrollBar);
			AddChild(scrollControl.ContentArea);

			ToggleStateChanged += HandleToggleStateChanged;
		}

		/// <summary>
		/// Passes a toggle state change on to the virtual views of all
		/// controls in the content area.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
    
		public void HandleToggleStateChanged(object sender, EventArgs e)
		{
			if (scrollControl.ContentArea != null)
			{
				foreach (var control in scrollControl.ContentArea.Controls)
				{
					// Forwards the notification to every content control. Controls without a
					// virtual view are skipped by the null-conditional call.
					control.VirtualView?.ToggleStateChanged(this, EventArgs.Empty);
				}
			}
		}
	}
}
