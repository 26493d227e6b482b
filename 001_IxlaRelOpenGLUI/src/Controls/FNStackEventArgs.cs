using System;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Information of an FNStackContainer event: the control on top before and after the change.
	/// </summary>
	public class FNStackEventArgs : EventArgs
	{
		public FNStackEventArgs(FNControl fromControl, FNControl toControl)
		{
			FromControl = fromControl;
			ToControl = toControl;
		}

		public FNControl FromControl;
		public FNControl ToControl;
	}
}
