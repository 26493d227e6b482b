namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Modal hidden event handler.
	/// </summary>
	/// <param name="sender">The object that sent this event.</param>
	/// <param name="e">Event information.</param>
	public delegate void ModalHiddenEventHandler(object sender, FNModalHiddenEventArgs e);
}
