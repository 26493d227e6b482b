using Android.Text;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Automation
{
	class FNIntInputVirtualView : FNTextInputVirtualView
	{
		public FNIntInputVirtualView(FNIntInput control) : base(control)
		{
			ClassName = "IntInput";
			// Sets the signed-number input flag, since integer input may be negative.
			inputView.InputType = InputTypes.NumberFlagSigned;
		}
	}
}
