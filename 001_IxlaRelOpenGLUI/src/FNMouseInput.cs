using System.Drawing;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// A mouse button, move or wheel event; Delta is the wheel movement (120 a notch).
	/// </summary>
	public class FNMouseInput
	{
		public FNMouseInput(FNInputAction action, FNMouseButton button, Point location, int delta = 0)
		{
			Action = action;
			Button = button;
			Location = location;
			Delta = delta;
		}

		public FNInputAction Action { get; }

		public FNMouseButton Button { get; }

		public Point Location { get; set; }

		public int Delta { get; }

		public bool Handled { get; set; }
	}
}
