using System;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// The input a control received, for its TouchInput, MouseInput, CharInput and KeyInput
	/// events; the property of the other kinds is null.
	/// </summary>
	public class InputEventArgs : EventArgs
	{
		public InputEventArgs(FNTouchInput input)
		{
			TouchInput = input;
		}

		public InputEventArgs(FNMouseInput input)
		{
			MouseInput = input;
		}

		public InputEventArgs(FNCharInput input)
		{
			CharInput = input;
		}

		public InputEventArgs(FNKeyInput input)
		{
			KeyInput = input;
		}

		public FNTouchInput TouchInput { get; }

		public FNMouseInput MouseInput { get; }

		public FNCharInput CharInput { get; }

		public FNKeyInput KeyInput { get; }
	}
}
