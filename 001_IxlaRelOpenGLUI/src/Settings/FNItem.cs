using System;
using System.Drawing;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Settings
{
	/// <summary>
	/// A settings row: a title on the left and the item's input control filling the rest. The input
	/// control is a direct child, so the soft keyboard reports the item for it, and the item lets Tab
	/// navigation reach it.
	/// </summary>
	public class FNItem : FNControl
	{
		public static Size DefaultSize = new Size(FNCanvas.Scale(300), FNCanvas.Scale(44));
		public static int DefaultPadding = FNCanvas.Scale(10);

		protected FNLabel titleLabel;
		protected FNControl itemControl;

		public FNItem(FNCanvas canvas, string name, string title = null) : base(canvas, name, new Rectangle(Point.Empty, DefaultSize))
		{
			titleLabel = new FNLabel(canvas, name + "Title", title);
			titleLabel.AutoSize = FNTextAutoSize.WidthHeight;
			Add(titleLabel);
			InputTypes = FNInputType.Tab;
		}

		/// <summary>
		/// Places the title at the left, centred vertically, and stretches the input control over
		/// the rest of the row, keeping its own height.
		/// </summary>
		public override void Refresh(bool force = false)
		{
			if (needsRefresh || force)
			{
				titleLabel.Refresh(false);
				titleLabel.Location = new Point(DefaultPadding, (Height - titleLabel.Height) / 2);
				if (itemControl != null)
				{
					int x = (titleLabel.Text.Length > 0) ? titleLabel.Right + DefaultPadding : DefaultPadding;
					itemControl.Frame = new Rectangle(x, (Height - itemControl.Height) / 2, Math.Max(Width - x - DefaultPadding, 0), itemControl.Height);
				}
			}
			base.Refresh(force);
		}

		protected void SetItemControl(FNControl control)
		{
			itemControl = control;
			Add(control);
			SetNeedsRefresh();
		}
	}
}
