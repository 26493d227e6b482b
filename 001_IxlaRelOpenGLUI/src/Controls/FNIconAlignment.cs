namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Icon alignment.
	/// </summary>
	/// <remarks>
	/// This tells how the icon (image) are drawn with respect to the text.
	/// </remarks>
	/// <remarks><para>Note that if any <see cref="IconResourceId"/> is set to FNResources.Icons.None, the icon is set
	/// to nil, meaning each cell will have an <see cref="Icon"/> property that is nil.</para></remarks>
	public enum FNIconAlignment
	{
		/// <summary>
		/// Icon is drawn above the text.
		/// </summary>
		Above,

		/// <summary>
		/// Icon is drawn below the text.
		/// </summary>
		Below,

		/// <summary>
		/// Icon is drawn to the left of the text.
		/// </summary>
		Left,

		/// <summary>
		/// The icon is drawn to the right of the text.
		/// </summary>
		Right,

		/// <summary>
		/// Right-justified.  The icon is drawn at the far-right of the row, right after any scroller.
		/// </summary>
		/// <remarks>
		///   <para>Note that if this value is used, then if the <see cref="FNList.Editing"/> property is true then
		/// either the <see cref="Checked"/> property value is ignored, or the <see cref="IconResourceId2"/> property
		/// is set to FNResources.Icons.None, since they will both be drawn in the same place if not
		/// (<see cref="Checked"/> is only intended to be used with icon alignments <see cref="Left"/> and
		/// <see cref="Right"/>.</para>
		///   
		///   <para>Note that this is a special alignment used only for the <see cref="FNList"/> control.  Passing this
		/// value to the row constructors just ignores it.</para>
		/// </remarks>
		RightJustified,

		/// <summary>
		/// The icon is drawn centered.
		/// </summary>
		/// <remarks>
		///   <para>Note that this is a special alignment that is currently only used for the <see cref="FNDatePicker"/> control.
		/// Passing this value to the rows constructors, or to the <see cref="FNList.Editing"/> property, just ignores it.</para>
		/// </remarks>
		Center
	}
}
