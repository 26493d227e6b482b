using System;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Input type flags.
	/// </summary>
	[Flags]
	public enum FNInputType
	{
		/// <summary>
		/// None.
		/// </summary>
		None = 0,

		/// <summary>
		/// Touch input.
		/// </summary>
		Touch = 1,

		/// <summary>
		/// Mouse input.
		/// </summary>
		Mouse = 2,

		/// <summary>
		/// Character input.
		/// </summary>
		Char = 4,

		/// <summary>
		/// Key input.
		/// </summary>
		Key = 8,

		/// <summary>
		/// Tab input.
		/// </summary>
		Tab = 16
	}
}
