namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Line cap style.
	/// </summary>
	public enum FNLineCap
	{
		/// <summary>
		/// Butt is 0, the default when no cap is chosen.
		/// </summary>
		Butt,
		Square,
		Round
	}
}
