using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Implementation of a press-and-tap gesture recognizer: one finger is held down on the owning
	/// control while another taps.  The owning control's list finds it with FindPressAndTap.
	/// </summary>
	public class FNPressAndTapGestureRecognizer : FNGestureRecognizer
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="control">The owning control.</param>
		/// <param name="recognizedHandler">The recognized event handler.</param>
		public FNPressAndTapGestureRecognizer(FNControl control, System.EventHandler recognizedHandler) :
												base(control, recognizedHandler)							{}
	}
}
