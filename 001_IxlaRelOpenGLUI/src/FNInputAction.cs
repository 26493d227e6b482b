namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Input action.
	/// </summary>
	public enum FNInputAction
	{
		/// <summary>
		/// No action.
		/// </summary>
		None,

		/// <summary>
		/// Touch or button down.
		/// </summary>
		Down,

		/// <summary>
		/// Touch or pointer move.
		/// </summary>
		Move,

		/// <summary>
		/// Touch or button up.
		/// </summary>
		Up,

		/// <summary>
		/// Mouse wheel.
		/// </summary>
		Wheel,

		/// <summary>
		/// Input cancelled.
		/// </summary>
		Cancel,

		/// <summary>
		/// Double tap.
		/// </summary>
		DoubleTap
	}
}
