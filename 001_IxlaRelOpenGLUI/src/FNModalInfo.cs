using System;
using System.Drawing;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// One entry of the canvas's modal stack: the modal control, the overlay put behind it, how it
	/// is shown and dismissed, and the control to give focus back to when it is hidden (the focus
	/// control when it was shown, unless changed through FNCanvas.SetModalFocusControl).
	/// </summary>
	public class FNModalInfo
	{
		public FNModalInfo(FNCanvas canvas, FNControl control, bool hideOnTapOutside, bool center, bool overlayMenus, Color overlayColor, EventHandler overlayTouchedHandler, EventHandler dismissHandler, bool noOverlay)
		{
			Control = control;
			HideOnTapOutside = hideOnTapOutside;
			Center = center;
			OverlayMenus = overlayMenus;
			DismissHandler = dismissHandler;
			FocusControl = canvas.FocusControl;
			// made even when noOverlay keeps it off the screen, since the canvas sizes, releases and
			// disposes it in any case
			Overlay = new FNModalOverlay(canvas, control.Name + "Overlay", overlayColor, overlayTouchedHandler);
			Overlay.Frame = new Rectangle(0, 0, canvas.Width, canvas.Height);
		}

		public FNControl Control { get; }
		public FNModalOverlay Overlay { get; }
		public bool HideOnTapOutside { get; }
		public bool Center { get; }
		public bool OverlayMenus { get; }
		public EventHandler DismissHandler { get; }
		public FNControl FocusControl { get; set; }
	}
}
