using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Text field for a signed whole number: digits, and a minus sign at the start; the number is
	/// read back by parsing the text.
	/// </summary>
	public class FNIntInput : FNTextInput
	{
		public FNIntInput(FNCanvas canvas, string name, int value = 0) :
			base(canvas, name, FNTextInputType.SignedInt, value.ToString())
		{
			CleanupAutomationObjects();
			if (Canvas.AutomationEnabled)
				VirtualView = new FNIntInputVirtualView(this);
		}

		/// <summary>
		/// Every character is marked handled, so rejected characters never reach other handlers.
		/// </summary>
		public override void HandleCharInput(FNCharInput input)
		{
			if ((input.Chr >= '0' && input.Chr <= '9') || (input.Chr == '-' && CaretIndex == 0 && !Text.StartsWith("-")))
				base.HandleCharInput(input);
			input.Handled = true;
		}

		public int Value
		{
			// empty text, a lone minus or a number out of range reads as 0
			get { return int.TryParse(Text, out int value) ? value : 0; }
			set { Text = value.ToString(); }
		}
	}
}
