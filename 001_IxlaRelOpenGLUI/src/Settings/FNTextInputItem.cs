/*
 * A settings row whose input control is a text field, named after the row and laid out by the base
 * row beside the title.
 */
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Settings
{
	/// <summary>
	/// A settings row with a text field.
	/// </summary>
	public class FNTextInputItem : FNItem
	{
		protected FNTextInput textInput;

		public FNTextInputItem(FNCanvas canvas, string name, string title = null, string text = null) : base(canvas, name, title)
		{
			textInput = new FNTextInput(canvas, name + "TextInput", text);
			SetItemControl(textInput);
		}

		public FNTextInput TextInput
		{
			get { return textInput; }
		}

		public bool ReadOnly
		{
			// Only reads the field's state; to change it, go through TextInput.
			get { return textInput.ReadOnly; }
		}
	}
}
