using System;
using System.Drawing;
using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// A row of segment buttons of which one is selected; tapping another segment selects it and
	/// fires IndexChanged. The segments share the width equally; with no width set, the switch
	/// takes the width its titles need.
	/// </summary>
	public class FNMultiSwitch : FNControl
	{
		#region Static fields

		public static Point DefaultMultiButtonTextOffsets = Point.Empty;
		public static FNBitmap DefaultOn = FNRes.Image.SegmentOn;
		public static FNBitmap DefaultOnDisabled = FNRes.Image.SegmentOnDisabled;
		public static FNBitmap DefaultOff = FNRes.Image.SegmentOff;
		public static FNBitmap DefaultOffDisabled = FNRes.Image.SegmentOffDisabled;
		public static Color DefaultOnTextColor = Color.White;
		public static Color DefaultOnTextDisabledColor = Color.WhiteSmoke;
		public static Color DefaultOffTextColor = Color.FromArgb(96, 96, 96);
		public static Color DefaultOffTextDisabledColor = Color.DarkGray;

		#endregion


		#region Member variables

		protected FNMultiButton[] buttons;
		protected int index = -1;

		public event EventHandler IndexChanged;

		#endregion


		#region Constructor

		public FNMultiSwitch(FNCanvas canvas, string name, string[] titles) : base(canvas, name)
		{
			// the group view comes first so that each segment's view is added to it
			CleanupAutomationObjects();
			if (Canvas.AutomationEnabled)
				VirtualView = new FNMultiSwitchVirtualView(this);

			buttons = new FNMultiButton[titles.Length];
			for (int i = 0; i < titles.Length; i++)
			{
				buttons[i] = new FNMultiButton(canvas, name + "Button" + i, i, DefaultOff, DefaultOn, DefaultOffDisabled, DefaultOn, DefaultOnDisabled, titles[i],
					DefaultOnTextColor, DefaultOnTextDisabledColor, DefaultOffTextColor, DefaultOffTextDisabledColor, DefaultMultiButtonTextOffsets);
				buttons[i].UseImageSizeInsets = true;
				buttons[i].Tapped += HandleButtonTapped;
				Add(buttons[i]);
			}
			Index = 0;
		}

		#endregion


		#region Overrides

		public override void Refresh(bool force = false)
		{
			if ((needsRefresh || force) && buttons.Length > 0)
			{
				if (Width == 0 || Height == 0)
				{
					int width = 0;
					foreach (FNMultiButton button in buttons)
					{
						button.TitleLabel.Refresh(false);
						width += button.TitleLabel.Width + FNButton.DefaultPadding * 2;
					}
					Size = new Size(Width == 0 ? width : Width, Height == 0 ? buttons[0].Height : Height);
				}

				// equal shares, the leftover pixels going one each to the first segments
				int x = 0;
				for (int i = 0; i < buttons.Length; i++)
				{
					int buttonWidth = Width / buttons.Length + ((i < Width % buttons.Length) ? 1 : 0);
					buttons[i].Frame = new Rectangle(x, 0, buttonWidth, Height);
					x += buttonWidth;
				}
			}
			base.Refresh(force);
		}

		#endregion


		#region Properties

		public int Index
		{
			get { return index; }
			set
			{
				if (value >= 0 && value < buttons.Length)
				{
					index = value;
					for (int i = 0; i < buttons.Length; i++)
					{
						buttons[i].Selected = (i == index);
						buttons[i].VirtualView?.ToggleStateChanged?.Invoke(this, EventArgs.Empty);
					}
				}
			}
		}

		#endregion


		#region Event handlers

		private void HandleButtonTapped(object sender, EventArgs e)
		{
			int tag = ((FNMultiButton)sender).Tag;
			if (tag != index)
			{
				Index = tag;
				IndexChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		#endregion
	}
}
