namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Swipe direction.
	/// </summary>
	public enum FNSwipeDirection
	{
		/// <summary>
		/// The order sets the underlying values, Left 0 to Down 3, so adding members changes stored
		/// numbers.
		/// </summary>
		Left,
		Up,
		Right,
		Down
	}
}
