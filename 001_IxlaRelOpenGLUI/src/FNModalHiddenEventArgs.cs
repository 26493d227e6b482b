using System;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Information of FNCanvas.ModalHidden: the modal control that was hidden.
	/// </summary>
	public class FNModalHiddenEventArgs : EventArgs
	{
		public FNModalHiddenEventArgs(FNControl control)
		{
			Control = control;
		}

		public FNControl Control { get; }
	}
}
