namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Line join style.
	/// </summary>
	public enum FNLineJoin
	{
		/// <summary>
		/// Miter is 0, the default when no join is chosen.
		/// </summary>
		Miter,
		Bevel,
		Round
	}
}
