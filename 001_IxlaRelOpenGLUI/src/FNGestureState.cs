namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Gesture state.
	/// </summary>
	public enum FNGestureState
	{
		/// <summary>
		/// The gesture has started.
		/// </summary>
		Started,

		/// <summary>
		/// The gesture has moved.
		/// </summary>
		Moved,

		/// <summary>
		/// The gesture has been flung.
		/// </summary>
		Flung,

		/// <summary>
		/// The gesture has ended.
		/// </summary>
		Ended
	}
}
