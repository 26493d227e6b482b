namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Zoom/stretch type.
	/// </summary>
	/// <remarks>
	/// Indicates how to handle the image when its size is scaled to match the size of the control, and when a
	/// corner is the anchor point.
	/// </remarks>
	public enum FNZoomType
	{
		/// <summary>
		/// Anchored images are not scaled, and are simply clipped if the <see cref="FNControl.Size"/> causes clipping.
		/// </summary>
		None,

		/// <summary>
		/// Anchored images are scaled as big as possible so they still fit within their control.  The image keeps its
		/// aspect ratio to prevent it being distorted.
		/// </summary>
		Fit,

		/// <summary>
		/// Anchored images are scaled as small as possible so they completely fill their control.  The image keeps its
		/// aspect ratio to prevent it being distorted, and can thus be clipped by the control's bounding rectangle.
		/// </summary>
		Fill
	}
}
