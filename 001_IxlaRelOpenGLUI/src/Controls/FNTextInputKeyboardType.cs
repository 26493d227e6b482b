namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Text input keyboard types.
	/// </summary>
	public enum FNTextInputKeyboardType
	{
		/// <summary>
		/// Default keyboard type.
		/// </summary>
		Default,

		/// <summary>
		/// Keyboard type with '@' symbol on main layout.
		/// </summary>
		Email,

		/// <summary>
		/// Keyboard type with numbers and no spaces.
		/// </summary>
		Number
	}
}
