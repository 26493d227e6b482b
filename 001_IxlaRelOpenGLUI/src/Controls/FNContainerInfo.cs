using System;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// What a container needs to know about a control it holds: the title shown for it (a tab's
	/// title), the container holding it (FNTabContainer, FNStackContainer), the controls shown left
	/// and right of its title, and whether it is disposed when closed as a modal.
	/// </summary>
	public class FNContainerInfo : IDisposable
	{
		public FNContainerInfo()
		{
		}

		/// <summary>
		/// Disposes the left and right controls.
		/// </summary>
		public void Dispose()
		{
			foreach (FNControl control in LeftControls)
				control.Dispose();
			foreach (FNControl control in RightControls)
				control.Dispose();
			LeftControls.Clear();
			RightControls.Clear();
			Container = null;
		}

		public string Title { get; set; } = "";

		public FNControl Container { get; set; }

		/// <summary>
		/// Whether hiding the control as a modal disposes it; true by default.
		/// </summary>
		public bool DisposeOnClose { get; set; } = true;

		public FNControlList LeftControls { get; } = new FNControlList(null);

		public FNControlList RightControls { get; } = new FNControlList(null);
	}
}
