namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Input event handler.
	/// </summary>
	/// <remarks>
	/// This delegate defines the parameter list for input control event handler delegates.
	/// </remarks>
	/// <param name="sender">
	///   The control that sent this event.
	/// </param>
	/// <param name="e">
	///   Extra information about this event.
	/// </param>
	public delegate void InputEventHandler(object sender, InputEventArgs e);
}
