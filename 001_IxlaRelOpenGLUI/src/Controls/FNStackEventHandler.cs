namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Stack event handler.
	/// </summary>
	/// <remarks>
	/// This delegate defines the parameter list for a function you would create.
	/// </remarks>
	/// <param name="sender">The control that sent this event.</param>
	/// <param name="e">Extra information about this event.</param>
	public delegate void FNStackEventHandler(object sender, FNStackEventArgs e);
}
