using System;
using System.Drawing;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Full-size layer put between a modal control and everything behind it. It dims what is behind
	/// with its color and swallows every touch, so nothing under the modal can be reached; a touch
	/// going down on it is reported through Touched (the canvas then hides the modal when asked to
	/// hide on a tap outside).
	/// </summary>
	public class FNModalOverlay : FNControl
	{
		/// <summary>
		/// A touch has gone down on the overlay, i.e. outside the modal control.
		/// </summary>
		public event EventHandler Touched;

		/// <summary>
		/// Initializes an instance of FNModalOverlay.
		/// </summary>
		/// <param name="canvas">OpenGL canvas on which to draw FNModalOverlay.</param>
		/// <param name="name">Name for this FNModalOverlay instance.</param>
		/// <param name="color">Dimming color.</param>
		/// <param name="touchedHandler">Event handler for when the overlay is touched.</param>
		public FNModalOverlay(FNCanvas canvas, string name, Color color, EventHandler touchedHandler = null)
			: base(canvas, name, Rectangle.Empty, color)
		{
			TouchEnabled = true;
			if (touchedHandler != null)
				Touched += touchedHandler;
		}

		/// <summary>
		/// Initializes an instance of FNModalOverlay with the canvas's default modal overlay color.
		/// </summary>
		/// <param name="canvas">OpenGL canvas on which to draw FNModalOverlay.</param>
		/// <param name="name">Name for this FNModalOverlay instance.</param>
		public FNModalOverlay(FNCanvas canvas, string name)
			: this(canvas, name, FNCanvas.DefaultModalOverlayColor)
		{
		}

		/// <summary>
		/// Every touch ends here; a touch going down fires Touched after the base handling, as the
		/// handler may hide and dispose the overlay.
		/// </summary>
		/// <param name="input">The input.</param>
		public override void HandleTouchInput(FNTouchInput input)
		{
			base.HandleTouchInput(input);
			input.Handled = true;
			if (input.Action == FNInputAction.Down)
				Touched?.Invoke(this, EventArgs.Empty);
		}
	}
}
