/*
 * Represents an FNList as a FrameLayout group and moves the virtual view of the list's ControlArea
 * under it.
 */
using Android.Views;
using Android.Widget;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Automation
{
	internal class FNListVirtualView : FNVirtualViewGroup
	{
		public FNListVirtualView(FNList control) : base(control, new FrameLayout(control.Canvas.Context))
		{
			AddChild(control.ControlArea);
		}
	}
}
