using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Settings
{
	/// <summary>
	/// A settings row with a signed whole-number field.
	/// </summary>
	public class FNIntInputItem : FNItem
	{
		protected FNIntInput intInput;

		public FNIntInputItem(FNCanvas canvas, string name, string title = null, int value = 0) : base(canvas, name, title)
		{
			intInput = new FNIntInput(canvas, name + "IntInput", value);
			SetItemControl(intInput);
		}

		public FNIntInput IntInput
		{
			get { return intInput; }
		}
	}
}
