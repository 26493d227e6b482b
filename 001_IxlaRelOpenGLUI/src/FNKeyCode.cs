namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Special key codes.
	/// </summary>
	public enum FNKeyCode
	{
		/// <summary>
		/// None is 0, the default of an unset key code.
		/// </summary>
		None,
		Delete,
		Back,
		Left,
		Right,
		Up,
		Down,
		PageUp,
		PageDown,
		Home,
		End,
		Enter,
		Tab,
		Escape
	}
}
