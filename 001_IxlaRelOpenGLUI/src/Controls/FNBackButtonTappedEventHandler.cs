namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// <see cref="FNWindow.BackButtonTapped"/> event handler.
	/// </summary>
	/// <remarks>
	/// Delegate that is called when the window back button is tapped.
	/// </remarks>
	/// <param name="sender">
	/// Object that sent this message (i.e., the <see cref="FNWindow"/> object).
	/// </param>
	/// <param name="e">
	/// Event information.
	/// </param>
	public delegate void FNBackButtonTappedEventHandler(object sender, FNBackButtonTappedEventArgs e);
}
