using Android.Text;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Automation
{
	class FNIntInputVirtualView : FNTextInputVirtualView
	{
		public FNIntInputVirtualView(FNIntInput control) : base(control)
		{
			ClassName = "IntInput";
			// A number class with the signed flag, since integer input may be negative.
			inputView.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagSigned;
		}
	}
}
