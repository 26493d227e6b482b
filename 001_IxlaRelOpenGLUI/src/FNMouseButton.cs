using System;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Mouse button flags.
	/// </summary>
	[Flags]
	public enum FNMouseButton
	{
		/// <summary>
		/// Flags, so several buttons held at once combine, for example Left | Right is 5.
		/// </summary>
		None = 0,
		Left = 1,
		Middle = 2,
		Right = 4
	}
}
