namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Text wrapping type.
	/// </summary>
	/// <remarks>
	/// This tells how to wrap text that doesn't fit in the label&#8217;s bounds.  It values become the
	/// <see cref="FNText.WrapType"/> and initial value for the <see cref="FNLabel.WrapType"/> and
	/// <see cref="FNButton.WrapType"/> properties.
	/// </remarks>
	public enum FNWrapType
	{
		/// <summary>
		/// None.  Text that doesn&#8217;t fit is simply clipped.
		/// </summary>
		None,

		/// <summary>
		/// Ellipsis.  Text that doesn&#8217;t fit is clipped at the nearest word boundary, and ellipsis (&#8230;) are appended.
		/// </summary>
		Ellipsis,

		/// <summary>
		/// Character.  Text that doesn&#8217;t fit is wrapped to next line starting with the character that doesn&#8217;t
		/// fit.  Breaks can occur in the middle of words.
		/// </summary>
		Character,

		/// <summary>
		/// Word.  Text that doesn&#8217;t fit is wrapped to the next line starting with the word that doesn&#8217;t fit
		/// completely.  Breaks do not occur in the middle of words.
		/// </summary>
		Word
	}
}
