using System;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Container flags.
	/// </summary>
	[Flags]
	public enum FNContainerFlags
	{
		/// <summary>
		/// None.
		/// </summary>
		None = 0,

		/// <summary>
		/// No title bar.
		/// </summary>
		NoTitleBar = 1,

		/// <summary>
		/// No back button.
		/// </summary>
		NoBackButton = 2,

		/// <summary>
		/// Dispose the container when it is closed.
		/// </summary>
		DisposeOnClose = 4
	}
}
