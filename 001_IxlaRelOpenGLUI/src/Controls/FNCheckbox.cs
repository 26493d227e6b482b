/*
 * Turns a button into a check box: the constructor styles it, and the Type property picks the
 * icons shown for the empty and selected states. Checked wraps the button's Selected flag and
 * tells the accessibility virtual view of each set, and a tap flips it and then raises
 * ValueChanged. Refresh sizes the control around the icon and title before the base refresh runs.
 */
using System;
using System.Drawing;
using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
	// FNCheckbox control
	public class FNCheckbox : FNButton
	{
		#region Member variables

		protected FNCheckboxType type;

		#endregion


		#region Constructor

		public FNCheckbox(FNCanvas canvas, string name, string title = null, FNCheckboxType type = FNCheckboxType.Check) : base(canvas, name, title)
		{
			// Automation objects are cleaned up first, and a check box virtual view is made only
			// when the canvas has automation enabled.
			CleanupAutomationObjects();
			if (Canvas.AutomationEnabled)
			{
				VirtualView = new FNCheckboxVirtualView(this);
			}
			CornerRadius = 0;
			BackgroundColor = Color.Transparent;
			TextColor = DefaultTextColor;
			DisabledTextColor = DefaultDisabledTextColor;
			SetIcons(DefaultCheckboxEmpty, DefaultCheckboxEmptyDisabled);
			SetSelectedIcons(DefaultCheckboxCheck, DefaultCheckboxCheckDisabled);
			IconTitleSpacing = DefaultIconTitleSpacing;
			TitleOffsets = DefaultTitleOffsets;
			// The Check-style colors and icons are set above before Type is assigned, because the
			// setter returns early when the value matches the field's current value.
			Type = type;
		}

		public FNCheckbox(FNCanvas canvas, string name, string title) : this(canvas, name, title, FNCheckboxType.Check)
		{
		}

		#endregion


		#region FNCheckbox methods

		public override void Refresh(bool force = false)
		{
			if (needsRefresh | force)
			{
				// Without a title the control just takes the empty icon's size and lays out no
				// label.
				if (Title.Length == 0)
				{
					// no title, so just icon-based check box
					Size = FNCheckbox.DefaultCheckboxEmpty.Size;
				}
				else
				{
					// have a title, so arrange everything
					if (IconImage != null) IconImage.Refresh(false);
					TitleLabel.Refresh(false);

					// Worked example for an icon above or below: DefaultSize 40x40, icon 24x24 and
					// title 60x16 with spacing 6 give offsets of 8, width max(40, 60+16)=76 and
					// height 24+16+6+16=62.
					bool isIconV = IconAlignment == FNIconAlignment.Above || IconAlignment == FNIconAlignment.Below;
					if (isIconV)
					{
						// vertical icon and title, center horizontally within checkbox
						int verticalOffset = (DefaultSize.Height - Icon.Height) / 2;
						int horizontalOffset = (DefaultSize.Width - Icon.Width) / 2;
						Size = new Size(Math.Max(DefaultSize.Width, TitleLabel.Width + horizontalOffset * 2), Icon.Height + TitleLabel.Height + IconTitleSpacing + verticalOffset * 2);
					}
					else
					{
						// horizontal icon and title, center vertically within checkbox
						int horizontalOffset = (DefaultSize.Width - Icon.Width) / 2;
						// Side by side, the same values give width 24+60+6+16=106, and the current
						// height is kept.
						Size = new Size(Icon.Width + TitleLabel.Width + IconTitleSpacing + horizontalOffset * 2, Height);
					}
				}

				base.Refresh(force);
			}
		}

		#endregion


		#region Properties

		public FNFont Font
		{
			get { return TitleLabel.Font; }
			// A null font or the font already in use is ignored; otherwise the new font marks the
			// control for refresh.
			set { if (value != null && value != TitleLabel.Font) { TitleLabel.Font = value; SetNeedsRefresh(); } }
		}

		public override Color TextColor
		{
			get
			{
				return base.TextColor;
			}
			set
			{
				// Pressed and selected text colors follow the normal color, so the title keeps one
				// color when pressed or checked.
				if (value != base.TextColor)
				{
					base.TextColor = value;
					PressedTextColor = value;
					SelectedTextColor = value;
				}
			}
		}

		public override Color DisabledTextColor
		{
			get
			{
				return base.DisabledTextColor;
			}
			set
			{
				if (value != base.DisabledTextColor)
				{
					base.DisabledTextColor = value;
					SelectedDisabledTextColor = value;
				}
			}
		}

		public FNCheckboxType Type
		{
			get { return type; }
			set
			{
				if (value != type)
				{
					type = value;
					// Check, Plus and X use dark text with the plain empty icon, the white types
					// use white text with the white empty icon, and Custom keeps whatever colors
					// and icons were set.
					if (type == FNCheckboxType.Check || type == FNCheckboxType.Plus || type == FNCheckboxType.X)
					{
						TextColor = DefaultTextColor;
						DisabledTextColor = DefaultDisabledTextColor;
						SetIcons(DefaultCheckboxEmpty, DefaultCheckboxEmptyDisabled);
					}
					else if (type != FNCheckboxType.Custom)
					{
						TextColor = DefaultWhiteTextColor;
						DisabledTextColor = DefaultDisabledTextColor;
						SetIcons(DefaultCheckboxWhiteEmpty, DefaultCheckboxEmptyDisabled);
					}
					// Custom matches no case, so its selected icons stay as they were; the white
					// types reuse the plain disabled icons.
					switch (type)
					{
						case FNCheckboxType.Check:
							SetSelectedIcons(DefaultCheckboxCheck, DefaultCheckboxCheckDisabled);
							break;
						case FNCheckboxType.Plus:
							SetSelectedIcons(DefaultCheckboxPlus, DefaultCheckboxPlusDisabled);
							break;
						case FNCheckboxType.X:
							SetSelectedIcons(DefaultCheckboxX, DefaultCheckboxXDisabled);
							break;
						case FNCheckboxType.WhiteCheck:
							SetSelectedIcons(DefaultCheckboxWhiteCheck, DefaultCheckboxCheckDisabled);
							break;
						case FNCheckboxType.WhitePlus:
							SetSelectedIcons(DefaultCheckboxWhitePlus, DefaultCheckboxPlusDisabled);
							break;
						case FNCheckboxType.WhiteX:
							SetSelectedIcons(DefaultCheckboxWhiteX, DefaultCheckboxXDisabled);
							break;
					}
				}
			}
		}

		public bool Checked
		{
			get { return Selected; }
			set
			{
				Selected = value;

				// Raised on every set, even when the value does not change; the null checks let
				// this run with no virtual view or no handler.
				VirtualView?.ToggleStateChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		protected override void FireTapped()
		{
			// The state is flipped before the base tap handling and ValueChanged, so both run
			// after the new state is in place.
			Checked = !Checked;
			base.FireTapped();

			// notify of value change
			FireValueChanged();
		}

		#endregion


		#region Events

		public event EventHandler ValueChanged;
		protected void FireValueChanged()
		{
			if (ValueChanged != null) ValueChanged(this, new EventArgs());
		}

		#endregion


		#region Public static properties

		// default sizes and colors
		public static Size DefaultSize = new Size(FNCanvas.Scale(40), FNCanvas.Scale(40));
		/// <summary>
		/// These defaults are read by the constructor and the Type setter, so changing them affects
		/// check boxes created or retyped afterwards.
		/// </summary>
		public static Color DefaultTextColor = Color.Black;
		public static Color DefaultWhiteTextColor = Color.White;
		public static Color DefaultDisabledTextColor = Color.Gray;
		public static int DefaultIconTitleSpacing = FNCanvas.Scale(6);
		public static Point DefaultTitleOffsets = new Point(0, FNCanvas.Scale(2));

		// default icons
		public static FNBitmap DefaultCheckboxCheck = FNRes.Icon.CheckboxCheck;
		public static FNBitmap DefaultCheckboxCheckDisabled = FNRes.Icon.CheckboxCheckDisabled;
		public static FNBitmap DefaultCheckboxEmpty = FNRes.Icon.CheckboxEmpty;
		public static FNBitmap DefaultCheckboxEmptyDisabled = FNRes.Icon.CheckboxEmptyDisabled;
		public static FNBitmap DefaultCheckboxPlus = FNRes.Icon.CheckboxPlus;
		public static FNBitmap DefaultCheckboxPlusDisabled = FNRes.Icon.CheckboxPlusDisabled;
		public static FNBitmap DefaultCheckboxWhiteCheck = FNRes.Icon.CheckboxWhiteCheck;
		public static FNBitmap DefaultCheckboxWhiteEmpty = FNRes.Icon.CheckboxWhiteEmpty;
		public static FNBitmap DefaultCheckboxWhitePlus = FNRes.Icon.CheckboxWhitePlus;
		public static FNBitmap DefaultCheckboxWhiteX = FNRes.Icon.CheckboxWhiteX;
		public static FNBitmap DefaultCheckboxX = FNRes.Icon.CheckboxX;
		public static FNBitmap DefaultCheckboxXDisabled = FNRes.Icon.CheckboxXDisabled;

		#endregion
	}
}
