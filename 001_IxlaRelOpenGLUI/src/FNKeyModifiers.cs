using System;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Key modifier flags.
	/// </summary>
	[Flags]
	public enum FNKeyModifiers
	{
		/// <summary>
		/// Flags; combine with |, for example Shift | Control is 3.
		/// </summary>
		None = 0,
		Shift = 1,
		Control = 2,
		Alt = 4
	}
}
