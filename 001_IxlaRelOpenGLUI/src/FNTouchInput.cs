using System.Drawing;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// A touch: its action and the points touched. The canvas rewrites the points in place as it
	/// hands the input from control to control, and a control that used it sets Handled.
	/// </summary>
	public class FNTouchInput
	{
		public FNTouchInput(FNInputAction action, Point location)
		{
			Action = action;
			Locations = new Point[] { location };
		}

		public FNInputAction Action { get; }

		public Point[] Locations { get; }

		/// <summary>
		/// The first touch point.
		/// </summary>
		public Point Location
		{
			get { return Locations[0]; }
			set { Locations[0] = value; }
		}

		public int NumTouches
		{
			get { return Locations.Length; }
		}

		public bool Handled { get; set; }
	}
}
