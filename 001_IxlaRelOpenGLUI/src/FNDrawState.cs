using System.Drawing;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Where a control draws: its top-left in canvas pixels, the scissor rectangle in canvas
	/// pixels (top-left origin; FNControl.SetScissor flips it for GL), and its rotation and zoom.
	/// </summary>
	public class FNDrawState
	{
		public Rectangle Scissor;
		public Point Location;
		public float Rotation;
		public float Zoom = 1;
		/// <summary>
		/// False when the scissor is empty, i.e. nothing of the control can show.
		/// </summary>
		public bool IsValid;

		/// <summary>
		/// The state of the whole canvas, the parent state of the root control.
		/// </summary>
		public FNDrawState(FNControl rootControl, Size size)
		{
			Scissor = new Rectangle(Point.Empty, size);
			IsValid = size.Width > 0 && size.Height > 0;
		}

		/// <summary>
		/// A control's state inside its parent's: clipped to the control's frame, or only to the
		/// parent's clipping when useParentClipping is set (so text may overhang its frame).
		/// </summary>
		public FNDrawState(FNControl control, FNDrawState parentState, bool useParentClipping)
		{
			Location = new Point(parentState.Location.X + control.X, parentState.Location.Y + control.Y);
			Rotation = control.Rotation;
			Zoom = control.Zoom;
			Scissor = parentState.Scissor;
			if (!useParentClipping)
				Scissor.Intersect(new Rectangle(Location, control.Size));
			IsValid = parentState.IsValid && Scissor.Width > 0 && Scissor.Height > 0;
		}

		public override string ToString()
		{
			return string.Format("Location = {0}  Scissor = {1}  Rotation = {2}  Zoom = {3}  IsValid = {4}", Location, Scissor, Rotation, Zoom, IsValid);
		}
	}
}
