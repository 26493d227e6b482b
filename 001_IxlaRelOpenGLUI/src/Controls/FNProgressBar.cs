/*
 * Draws progress as a child bar control over the grey background. Refresh gives the bar the full
 * height and a width of Progress times the control's width. Setting Progress clamps the value,
 * marks a refresh and notifies the automation view, but only when the value changes.
 */
using System;
using System.Drawing;
using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// A bar filled from the left to Progress (0 to 1) of its width.
	/// </summary>
	public class FNProgressBar : FNControl
	{
		public static Size DefaultSize = new Size(FNCanvas.Scale(200), FNCanvas.Scale(8));
		public static Color DefaultBackgroundColor = Color.FromArgb(190, 190, 190);
		public static Color DefaultBarColor = Color.FromArgb(49, 112, 209);

		protected float progress;
		protected FNControl bar;

		public FNProgressBar(FNCanvas canvas, string name) : base(canvas, name, new Rectangle(Point.Empty, DefaultSize), DefaultBackgroundColor)
		{
			bar = new FNControl(canvas, name + "Bar", Rectangle.Empty, DefaultBarColor);
			bar.TouchEnabled = false;
			Add(bar);

			CleanupAutomationObjects();
			if (Canvas.AutomationEnabled)
				VirtualView = new FNProgressBarVirtualView(this);
		}

		public override void Refresh(bool force = false)
		{
			if (needsRefresh || force)
				bar.Frame = new Rectangle(0, 0, (int)Math.Round(Width * progress), Height);
			base.Refresh(force);
		}

		public float Progress
		{
			get { return progress; }
			set
			{
				// Out-of-range values are clamped, so 1.5 becomes 1; an unchanged value causes no
				// refresh and no automation event.
				float newProgress = (value < 0) ? 0 : (value > 1) ? 1 : value;
				if (newProgress != progress)
				{
					progress = newProgress;
					SetNeedsRefresh();
					VirtualView?.ProgressChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}
	}
}
