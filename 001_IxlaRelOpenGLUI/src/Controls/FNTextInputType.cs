namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Text input field types.
	/// </summary>
	public enum FNTextInputType
	{
		/// <summary>
		/// Any characters can be entered.
		/// </summary>
		Text,

		/// <summary>
		/// Only digits, leading minus sign and thousands separators can be entered.
		/// </summary>
		SignedInt,

		/// <summary>
		/// Only digits and thousands separators can be entered.
		/// </summary>
		UnsignedInt
	}
}
