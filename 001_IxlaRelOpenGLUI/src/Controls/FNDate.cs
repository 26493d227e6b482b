using System;
using System.Drawing;
using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Shows a date. Setting Date only shows it; DateSelected tells listeners that a date was picked,
	/// which AutomatedDateChange reports for a date entered through accessibility.
	/// </summary>
	public class FNDate : FNControl
	{
		public static Size DefaultSize = new Size(FNCanvas.Scale(120), FNCanvas.Scale(30));

		protected DateTime date = DateTime.Today;
		protected FNLabel label;

		public event EventHandler DateSelected;

		public FNDate(FNCanvas canvas, string name) : base(canvas, name, new Rectangle(Point.Empty, DefaultSize))
		{
			label = new FNLabel(canvas, name + "Label", date.ToShortDateString());
			Add(label);

			CleanupAutomationObjects();
			if (Canvas.AutomationEnabled)
				VirtualView = new FNDateVirtualView(this);
		}

		public override void Refresh(bool force = false)
		{
			if (needsRefresh || force)
				label.Frame = new Rectangle(Point.Empty, Size);
			base.Refresh(force);
		}

		public DateTime Date
		{
			get { return date; }
			set
			{
				date = value;
				label.Text = date.ToShortDateString();
			}
		}

		public void AutomatedDateChange()
		{
			DateSelected?.Invoke(this, EventArgs.Empty);
		}
	}
}
