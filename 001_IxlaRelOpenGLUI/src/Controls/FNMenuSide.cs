namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Menu side.
	/// </summary>
	/// <remarks>
	/// Specifies the side of the rectangle that the menu list should be placed against.
	/// </remarks>
	public enum FNMenuSide
	{
		/// <summary>
		/// The order sets the underlying values, Top 0 to Right 3.
		/// </summary>
		Top,
		Bottom,
		Left,
		Right
	}
}
