namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// A key press with the modifier keys held.
	/// </summary>
	public class FNKeyInput
	{
		public FNKeyInput(FNKeyCode key, FNKeyModifiers modifiers)
		{
			Key = key;
			Modifiers = modifiers;
		}

		public FNKeyCode Key { get; }

		public FNKeyModifiers Modifiers { get; }

		public bool Handled { get; set; }
	}
}
