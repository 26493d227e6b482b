namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// A typed character with the modifier keys held.
	/// </summary>
	public class FNCharInput
	{
		public FNCharInput(char chr, FNKeyModifiers modifiers)
		{
			Chr = chr;
			Modifiers = modifiers;
		}

		public char Chr { get; }

		public FNKeyModifiers Modifiers { get; }

		public bool Handled { get; set; }
	}
}
