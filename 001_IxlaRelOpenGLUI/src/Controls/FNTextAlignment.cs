using System;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Text alignment.
	/// <summary>
	[Flags]
	public enum FNTextAlignment
	{
		/// <summary>
		/// Align text along left border.
		/// </summary>
		Left = 0x0001,

		/// <summary>
		/// Center text horizontally.
		/// </summary>
		Center = 0x0002,

		/// <summary>
		/// Align text along right border.
		/// </summary>
		Right = 0x0004,

		/// <summary>
		/// Align to top border.
		/// </summary>
		Top = 0x0010,

		/// <summary>
		/// Align to vertical middle.
		/// </summary>
		Middle = 0x0020,

		/// <summary>
		/// Align to bottom border.
		/// </summary>
		Bottom = 0x0040,

		/// <summary>
		/// Mask for all horizontal options.
		/// </summary>
		Horizontal = 0x000F,

		/// <summary>
		/// Mask for all vertical options.
		/// </summary>
		Vertical = 0x00F0,

		/// <summary>
		/// Align Top and Left.
		/// </summary>
		TopLeft = Top + Left,

		/// <summary>
		/// Verically centered, but flush left.
		/// </summary>
		MiddleLeft = Middle + Left,

		/// <summary>
		/// On bottom, but flush left.
		/// </summary>
		BottomLeft = Bottom + Left,

		/// <summary>
		/// On top, but horizontally centered.
		/// </summary>
		TopCenter = Top + Center,

		/// <summary>
		/// Vertically centered and horizontally centered.
		/// </summary>
		MiddleCenter = Middle + Center,

		/// <summary>
		/// On bottom, but horizontally centered.
		/// </summary>
		BottomCenter = Bottom + Center,

		/// <summary>
		/// On top and right aligned.
		/// </summary>
		TopRight = Top + Right,

		/// <summary>
		/// Vertically centered, but flush right.
		/// </summary>
		MiddleRight = Middle + Right,

		/// <summary>
		/// On bottom and right aligned.
		/// </summary>
		BottomRight = Bottom + Right,
	}
}
