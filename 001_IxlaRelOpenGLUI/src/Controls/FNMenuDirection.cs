namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Menu list direction.
	/// </summary>
	/// <remarks>
	/// This tells which direction you should move the list class to make it more visible.  This is used by the
	/// <see cref="FNList.KeepVisible"/> method.
	/// </remarks>
	public enum FNMenuDirection
	{
		/// <summary>
		/// Up.  Move the menu down from the top if too close to the top.
		/// </summary>
		Up,

		/// <summary>
		/// Down.  Move the menu up from the bottom if too close to the bottom.
		/// </summary>
		Down,

		/// <summary>
		/// Left.  Move the menu right if too close to the left.
		/// </summary>
		Left,

		/// <summary>
		/// Right.  Move the menu left if too close to the right.
		/// </summary>
		Right
	}
}
