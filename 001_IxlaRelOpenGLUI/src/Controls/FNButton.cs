/*
 * Lays out a title label and, once an icon is given, an image child inside a tappable control.
 * Property setters only store state and call SetNeedsRefresh. Refresh then picks the title colours
 * and the current icon, sizes both children and places them in the frame. The icon image is
 * created by SetIcons or SetSelectedIcons the first time Icon is non-null and is never removed;
 * Refresh hides it when the current icon is null.
 */
using System;
using System.Drawing;
using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// A button with a title and/or an icon, drawn over the control's background. The title takes
	/// the pressed colour while touched and the selected colours while Selected; the icon has a
	/// normal and a selected pair (each with a disabled variant). A tap fires Tapped.
	/// </summary>
	public class FNButton : FNControl
	{
		#region Static fields

		/// <summary>
		/// These defaults are public and static. Font size, size and the colour fields are read
		/// when a button is built, so later changes reach only new buttons; DefaultPadding is read
		/// on every Refresh.
		/// </summary>
		public static int DefaultFontSize = FNCanvas.Scale(15);
		public static Size DefaultSize = new Size(FNCanvas.Scale(100), FNCanvas.Scale(40));
		public static int DefaultPadding = FNCanvas.Scale(10);
		public static Color DefaultTextColor = Color.Black;
		public static Color DefaultDisabledTextColor = Color.Gray;
		public static Color DefaultPressedTextColor = Color.DimGray;

		#endregion


		#region Member variables

		/// <summary>
		/// iconImage stays null until an icon is set, so every use of it is guarded by a null
		/// check.
		/// </summary>
		protected FNLabel titleLabel;
		protected FNImage iconImage;
		protected FNBitmap icon;
		protected FNBitmap disabledIcon;
		protected FNBitmap selectedIcon;
		protected FNBitmap selectedDisabledIcon;
		protected FNIconAlignment iconAlignment = FNIconAlignment.Left;
		protected FNContentAlignment titleAlignment = FNContentAlignment.Center;
		protected int iconTitleSpacing = 0;
		protected Point titleOffsets = Point.Empty;
		protected Point iconOffsets = Point.Empty;
		protected bool selected = false;
		protected Color textColor = DefaultTextColor;
		protected Color disabledTextColor = DefaultDisabledTextColor;
		protected Color pressedTextColor = DefaultPressedTextColor;
		/// <summary>
		/// Selected colours start equal to the normal ones, so a selected button looks unchanged
		/// until they are set.
		/// </summary>
		protected Color selectedTextColor = DefaultTextColor;
		protected Color selectedDisabledTextColor = DefaultDisabledTextColor;

		#endregion


		#region Constructor

		public FNButton(FNCanvas canvas, string name, string title = null) : base(canvas, name)
		{
			// WidthHeight auto size lets the label's Size follow its text, and Refresh reads that
			// Size as the title's extent.
			titleLabel = new FNLabel(canvas, name + "Title", title);
			titleLabel.Font = canvas.GetFont(DefaultFontSize, false, false, false, true);
			titleLabel.AutoSize = FNTextAutoSize.WidthHeight;
			Add(titleLabel);
			Size = DefaultSize;
			// Enter and Escape reach EnterHandler and EscapeHandler buttons among the focus controls
			CanFocus = true;

			// VirtualView is built only when the canvas enables automation; this is why Title
			// raises TitleChanged through null-conditional calls.
			CleanupAutomationObjects();
			if (Canvas.AutomationEnabled)
				VirtualView = new FNButtonVirtualView(this);
		}

		#endregion


		#region Overrides

		/// <summary>
		/// Picks the title colours and the icon for the current state, then places icon and title:
		/// side by side or stacked by IconAlignment, the pair placed by TitleAlignment and centred
		/// vertically, then moved by the offsets.
		/// </summary>
		public override void Refresh(bool force = false)
		{
			if (needsRefresh || force)
			{
				// Touching is checked before selected, so a pressed button that is also selected
				// shows pressedTextColor.
				titleLabel.TextColor = Touching ? pressedTextColor : selected ? selectedTextColor : textColor;
				titleLabel.DisabledTextColor = selected ? selectedDisabledTextColor : disabledTextColor;
				// The label is refreshed first so that its auto size is current before titleSize
				// is read below.
				titleLabel.Refresh(false);

				FNBitmap currentIcon = Icon;
				Size iconSize = (currentIcon != null) ? currentIcon.Size : Size.Empty;
				if (iconImage != null)
				{
					iconImage.Visible = currentIcon != null;
					if (currentIcon != null)
					{
						iconImage.Image = currentIcon;
						iconImage.Size = iconSize;
					}
				}

				// An empty title adds no size, whatever size the label itself reports.
				Size titleSize = (Title.Length > 0) ? titleLabel.Size : Size.Empty;
				// Spacing counts only when both icon and title are present. For example, a 24x24
				// icon, a 60x18 title and a spacing of 4 with Left alignment give a content size
				// of 88x24.
				int spacing = (iconSize.IsEmpty || titleSize.IsEmpty) ? 0 : iconTitleSpacing;
				Size content;
				if (iconAlignment == FNIconAlignment.Above || iconAlignment == FNIconAlignment.Below)
					content = new Size(Math.Max(iconSize.Width, titleSize.Width), iconSize.Height + spacing + titleSize.Height);
				else if (iconAlignment == FNIconAlignment.Left || iconAlignment == FNIconAlignment.Right)
					content = new Size(iconSize.Width + spacing + titleSize.Width, Math.Max(iconSize.Height, titleSize.Height));
				else
					content = titleSize;

				// With Width 100 and content width 88, Center gives x = 6, Right gives 100 - 10 -
				// 88 = 2 and Left gives 10. Content wider than the frame makes x negative, and
				// nothing clamps it.
				int x = (titleAlignment == FNContentAlignment.Left) ? DefaultPadding :
					(titleAlignment == FNContentAlignment.Right) ? Width - DefaultPadding - content.Width : (Width - content.Width) / 2;
				int y = (Height - content.Height) / 2;
				Point iconLocation, titleLocation;
				switch (iconAlignment)
				{
					// Above and Below centre each element horizontally within the content width
					// and stack them with the spacing.
					case FNIconAlignment.Above:
						iconLocation = new Point(x + (content.Width - iconSize.Width) / 2, y);
						titleLocation = new Point(x + (content.Width - titleSize.Width) / 2, y + iconSize.Height + spacing);
						break;
					case FNIconAlignment.Below:
						titleLocation = new Point(x + (content.Width - titleSize.Width) / 2, y);
						iconLocation = new Point(x + (content.Width - iconSize.Width) / 2, y + titleSize.Height + spacing);
						break;
					case FNIconAlignment.Right:
						titleLocation = new Point(x, y + (content.Height - titleSize.Height) / 2);
						iconLocation = new Point(x + titleSize.Width + spacing, y + (content.Height - iconSize.Height) / 2);
						break;
					// For RightJustified and Center the content size is the title alone. The title
					// is placed at x, y, and the icon is placed against the whole frame regardless
					// of the title, so the two can overlap.
					case FNIconAlignment.RightJustified:
						titleLocation = new Point(x, y);
						iconLocation = new Point(Width - DefaultPadding - iconSize.Width, (Height - iconSize.Height) / 2);
						break;
					case FNIconAlignment.Center:
						titleLocation = new Point(x, y);
						iconLocation = new Point((Width - iconSize.Width) / 2, (Height - iconSize.Height) / 2);
						break;
					// This branch covers Left: the icon comes first and both elements are centred
					// on the content height.
					default:
						iconLocation = new Point(x, y + (content.Height - iconSize.Height) / 2);
						titleLocation = new Point(x + iconSize.Width + spacing, y + (content.Height - titleSize.Height) / 2);
						break;
				}
				// Offsets are added after layout, so moving one element never shifts the other.
				titleLabel.Location = new Point(titleLocation.X + titleOffsets.X, titleLocation.Y + titleOffsets.Y);
				if (iconImage != null)
					iconImage.Location = new Point(iconLocation.X + iconOffsets.X, iconLocation.Y + iconOffsets.Y);

				// base.Refresh runs only inside the needsRefresh-or-force check; an idle refresh
				// skips it entirely.
				base.Refresh(force);
			}
		}

		public override bool Touching
		{
			get { return base.Touching; }
			set
			{
				// Only a real change in touch state marks a refresh, and that refresh swaps the
				// title to or from the pressed colour.
				bool changed = value != base.Touching;
				base.Touching = value;
				if (changed)
					SetNeedsRefresh();
			}
		}

		#endregion


		#region Properties

		public virtual string Title
		{
			get { return titleLabel.Text; }
			set
			{
				// null is compared as an empty string. Setting null over an empty title therefore
				// changes nothing and raises no TitleChanged.
				if ((value ?? "") != titleLabel.Text)
				{
					titleLabel.Text = value;
					SetNeedsRefresh();
					VirtualView?.TitleChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public virtual bool Selected
		{
			get { return selected; }
			set
			{
				if (value != selected)
				{
					selected = value;
					SetNeedsRefresh();
				}
			}
		}

		/// <summary>
		/// An Enter key with no modifiers taps this button (see FNControl.TapEnterHandler).
		/// </summary>
		public bool EnterHandler { get; set; }

		/// <summary>
		/// An Escape key with no modifiers taps this button (see FNControl.TapEscapeHandler).
		/// </summary>
		public bool EscapeHandler { get; set; }

		public FNLabel TitleLabel
		{
			get { return titleLabel; }
		}

		public FNImage IconImage
		{
			get { return iconImage; }
		}

		/// <summary>
		/// The icon for the current state; a missing disabled icon falls back to the enabled one, and
		/// missing selected icons fall back to the normal pair.
		/// </summary>
		public FNBitmap Icon
		{
			get
			{
				// Example: a selected, disabled button with only selectedIcon set shows
				// selectedIcon. A selected button without a selectedIcon falls through to the
				// normal pair.
				if (selected && selectedIcon != null)
					return (Enabled || selectedDisabledIcon == null) ? selectedIcon : selectedDisabledIcon;
				return (Enabled || disabledIcon == null) ? icon : disabledIcon;
			}
		}

		public FNIconAlignment IconAlignment
		{
			get { return iconAlignment; }
			// Layout and colour setters mark a refresh even when the value does not change.
			set { iconAlignment = value; SetNeedsRefresh(); }
		}

		public FNContentAlignment TitleAlignment
		{
			get { return titleAlignment; }
			set { titleAlignment = value; SetNeedsRefresh(); }
		}

		public int IconTitleSpacing
		{
			get { return iconTitleSpacing; }
			set { iconTitleSpacing = value; SetNeedsRefresh(); }
		}

		public Point TitleOffsets
		{
			get { return titleOffsets; }
			set { titleOffsets = value; SetNeedsRefresh(); }
		}

		public Point IconOffsets
		{
			get { return iconOffsets; }
			set { iconOffsets = value; SetNeedsRefresh(); }
		}

		public virtual Color TextColor
		{
			get { return textColor; }
			set { textColor = value; SetNeedsRefresh(); }
		}

		public virtual Color DisabledTextColor
		{
			get { return disabledTextColor; }
			set { disabledTextColor = value; SetNeedsRefresh(); }
		}

		public Color PressedTextColor
		{
			get { return pressedTextColor; }
			set { pressedTextColor = value; SetNeedsRefresh(); }
		}

		public Color SelectedTextColor
		{
			get { return selectedTextColor; }
			set { selectedTextColor = value; SetNeedsRefresh(); }
		}

		public Color SelectedDisabledTextColor
		{
			get { return selectedDisabledTextColor; }
			set { selectedDisabledTextColor = value; SetNeedsRefresh(); }
		}

		#endregion


		#region Methods

		/// <summary>
		/// Replacing the pair keeps any existing iconImage. Passing nulls only leads Refresh to
		/// hide it.
		/// </summary>
		public void SetIcons(FNBitmap icon, FNBitmap disabledIcon)
		{
			this.icon = icon;
			this.disabledIcon = disabledIcon;
			CreateIconImage();
		}

		public void SetSelectedIcons(FNBitmap icon, FNBitmap disabledIcon)
		{
			selectedIcon = icon;
			selectedDisabledIcon = disabledIcon;
			CreateIconImage();
		}

		private void CreateIconImage()
		{
			// Creation uses Icon as evaluated for the current state, so it happens only when that
			// icon is non-null. Later icon changes reach the image through Refresh, which assigns
			// its Image and Size.
			if (iconImage == null && Icon != null)
			{
				iconImage = new FNImage(canvas, name + "Icon", Icon);
				iconImage.Size = Icon.Size;
				// The icon image takes no touches itself.
				iconImage.TouchEnabled = false;
				Add(iconImage);
			}
			SetNeedsRefresh();
		}

		#endregion
	}
}
