namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Message you can use when you call <see cref="FNWindow.ShowMessage"/>, or with an <see cref="FNAlert"/> control.
	/// </summary>
	public enum FNMessageButtons
	{
		/// <summary>
		/// OK.
		/// </summary>
		OK,

		/// <summary>
		/// Cancel.
		/// </summary>
		Cancel,

		/// <summary>
		/// OK and Cancel.
		/// </summary>
		OKCancel,

		/// <summary>
		/// Yes and No.
		/// </summary>
		YesNo,

		/// <summary>
		/// Yes, No and Cancel.
		/// </summary>
		YesNoCancel
	}

}
