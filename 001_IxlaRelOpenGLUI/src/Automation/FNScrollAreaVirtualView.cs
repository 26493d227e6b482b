/*
 * Represents an FNScrollArea as a FrameLayout group that holds the virtual views of its vertical
 * scroll bar, horizontal scroll bar and content area, in that order.
 */
using Android.Views;
using Android.Widget;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Automation
{
	internal class FNScrollAreaVirtualView : FNVirtualViewGroup
	{
		public FNScrollAreaVirtualView(FNScrollArea control) : base(control, new FrameLayout(control.Canvas.Context))
		{
			AddChild(control.VerticalScrollBar);
			AddChild(control.HorizontalScrollBar);
			AddChild(control.ContentArea);
		}
	}
}
