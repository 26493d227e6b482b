using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Settings
{
	/// <summary>
	/// A settings row with an unsigned whole-number field.
	/// </summary>
	public class FNUIntInputItem : FNItem
	{
		protected FNUIntInput uintInput;

		public FNUIntInputItem(FNCanvas canvas, string name, string title = null, uint value = 0) : base(canvas, name, title)
		{
			uintInput = new FNUIntInput(canvas, name + "UIntInput", value);
			SetItemControl(uintInput);
		}

		public FNUIntInput UIntInput
		{
			get { return uintInput; }
		}
	}
}
