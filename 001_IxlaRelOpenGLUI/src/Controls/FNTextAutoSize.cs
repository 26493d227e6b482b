using System;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Text auto sizing flags.
	/// </summary>
	/// <remarks>
	/// Flags that tell which of the width and/or height members of an <see cref="FNControl"/> should be updated to
	/// contain the desired width and height.
	/// </remarks>
	[Flags]
	public enum FNTextAutoSize
	{
		/// <summary>
		/// None.
		/// </summary>
		None,

		/// <summary>
		/// Width.
		/// </summary>
		Width = 1,

		/// <summary>
		/// Height.
		/// </summary>
		Height = 2,

		/// <summary>
		/// Width and height.
		/// </summary>
		WidthHeight = Width + Height
	}
}
