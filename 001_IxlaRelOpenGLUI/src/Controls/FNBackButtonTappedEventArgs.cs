using System;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Information of a back button tap (FNBackButtonTappedEventHandler).
	/// </summary>
	public class FNBackButtonTappedEventArgs : EventArgs
	{
	}
}
