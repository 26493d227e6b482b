namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Srollbar visibility.
	/// </summary>
	/// <remarks>
	/// This tells if or when scroll bars are shown.
	/// </remarks>
	public enum FNScrollBarVisibility
	{
		/// <summary>
		/// Scroll bars are not shown.
		/// </summary>
		Never,

		/// <summary>
		/// Scroll bars are shown if necessary, i.e., if the content size is bigger than the content frame.
		/// </summary>
		IfNecessary,

		/// <summary>
		/// Scroll bars are always shown, even if the content size is smaller than the content area.
		/// </summary>
		Always
	}
}
