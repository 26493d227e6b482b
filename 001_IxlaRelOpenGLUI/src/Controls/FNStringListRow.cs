/*
 * Shows one line of text as a list row: the label fills the row inside the list padding, Text
 * changes reach the automation view, and Selected swaps the row and text colours.
 */
using System;
using System.Drawing;
using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// An FNList row showing one line of text, in the list's selected colours while Selected.
	/// </summary>
	public class FNStringListRow : FNControl
	{
		protected FNLabel label;
		protected bool selected;

		public FNStringListRow(FNCanvas canvas, string name, string text = "") : base(canvas, name)
		{
			label = new FNLabel(canvas, name + "Label", text);
			label.TextColor = FNList.DefaultTextColor;
			Add(label);

			CleanupAutomationObjects();
			if (Canvas.AutomationEnabled)
				VirtualView = new FNStringListRowVirtualView(this);
		}

		public override void Refresh(bool force = false)
		{
			if (needsRefresh || force)
				label.Frame = new Rectangle(FNList.DefaultPadding, 0, Math.Max(Width - FNList.DefaultPadding * 2, 0), Height);
			base.Refresh(force);
		}

		public string Text
		{
			get { return label.Text; }
			set
			{
				// A null value is compared as an empty string, so the automation view hears only
				// of real changes.
				if ((value ?? "") != label.Text)
				{
					label.Text = value;
					VirtualView?.TextChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public bool Selected
		{
			get { return selected; }
			set
			{
				selected = value;
				BackgroundColor = selected ? FNList.DefaultSelectedBackgroundColor : Color.Transparent;
				label.TextColor = selected ? FNList.DefaultSelectedTextColor : FNList.DefaultTextColor;
			}
		}
	}
}
