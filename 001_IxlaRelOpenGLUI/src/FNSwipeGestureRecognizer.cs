using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Implementation of a swipe gesture recognizer.  The canvas fires it on a fling that starts
	/// on the owning control, with the start and end locations and the main direction of the move.
	/// </summary>
	public class FNSwipeGestureRecognizer : FNGestureRecognizer
	{
		private FNSwipeDirection				direction;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="control">The owning control.</param>
		/// <param name="recognizedHandler">The recognized event handler.</param>
		public FNSwipeGestureRecognizer(FNControl control, System.EventHandler recognizedHandler) :
												base(control, recognizedHandler)							{}

		/// <summary>
		/// The direction of the swipe.
		/// </summary>
		/// <value>The direction.</value>
		public FNSwipeDirection								Direction							{ get { return this.direction; } set { this.direction = value; } }
	}
}
