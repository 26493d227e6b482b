namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Logging level.
	/// </summary>
	public enum FNLoggingLevel
	{
		/// <summary>
		/// Ordered from most to least severe; Fatal is 0, so a number threshold keeps all lower
		/// levels.
		/// </summary>
		Fatal,
		Error,
		Warning,
		Info,
		Debug,
		Verbose
	}
}
