namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Popup arrow types.
	/// </summary>
	/// <remarks>
	/// This defines the different types of objects that be drawn by the <see cref="FNList"/> class and shown attached
	/// to the edges of the list that pops up the application options.  The values become <see cref="ResourceId"/>
	/// properties on one of the <see cref="FNResources"/>.<see cref="FNResources.PopupArrowImageInfo"/> objects, such
	/// as <see cref="FNResources.Arrows.PopupLeft"/>.
	/// </remarks>
	public enum FNPopupArrowType
	{
		/// <summary>
		/// No popup arrow.
		/// </summary>
		None,

		/// <summary>
		/// Popup arrow at the top pointing to the top.
		/// </summary>
		Top,

		/// <summary>
		/// Popup arrow at the bottom pointing to the bottom.
		/// </summary>
		Bottom,

		/// <summary>
		/// Popup arrow at the left pointing to the left.
		/// </summary>
		Left,
		
		/// <summary>
		/// Popup arrow at the right pointing to the right.
		/// </summary>
		Right
	}
}
