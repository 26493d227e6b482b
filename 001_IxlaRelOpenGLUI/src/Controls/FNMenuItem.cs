using System;
using System.Drawing;
using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// IxlaRel UI FNMenu item control.
    /// </summary>
    public class FNMenuItem : FNControl
	{
		/// <summary>
		/// Layout constants are scaled once at type load from canvas scale.
		/// </summary>
		public static int DefaultSpacing = FNCanvas.Scale(5);
		public static int DefaultIconWidth = FNCanvas.Scale(32);
		public static int DefaultTitleSpacing = FNCanvas.Scale(8);
		public static int DefaultLineWidth = FNCanvas.Scale(1);
		public static int DefaultLinePadding = FNCanvas.Scale(3);

		public static FNBitmap DefaultChevron = FNRes.Icon.Chevron;
		public static FNBitmap DefaultChevronDisabled = FNRes.Icon.ChevronDisabled;
		public static FNBitmap DefaultCheckedImage = FNRes.Image.MenuCheck;
		public static FNBitmap DefaultCheckedDisabledImage = FNRes.Image.MenuCheckDisabled;

		// Icon and title
		protected FNImage iconImage;
		protected FNImage chevronImage;
		protected FNImage checkImage;
		protected FNMenuLabel titleLabel;
		protected FNLabel shortcutLabel;
		protected FNBitmap normalIcon;
		protected FNBitmap disabledIcon;

		// Line
		protected FNRectangle lineRect;

		// Icon background
		protected FNRectangle iconRect;

		// Item attributes
		protected bool selected;
		protected bool check;
		protected FNMenu menu;
		protected FNMenuShortcut shortcut = FNMenuShortcut.Empty;
		protected bool showIcon = true;
		protected bool showChevron = true;

		// Sub-menu items
		protected FNMenuItemList items = new FNMenuItemList();

		/// <summary>
		/// Initializes an instance of FNMenuItem.
		/// </summary>
		/// <param name="canvas">OpenGL canvas on which to draw FNMenuItem.</param>
		/// <param name="name">Name for this FNMenuItem instance.</param>
		/// <param name="icon">Item's main icon.</param>
		/// <param name="iconDisabled">Item's icon when it's disabled.</param>
		/// <param name="title">Item's title.</param>
		/// <param name="tappedHandler">Event handler for when the item has been tapped.</param>
		/// <param name="showLine">True if a line should appear under the item.</param>
		public FNMenuItem(FNCanvas canvas, string name, FNBitmap icon, FNBitmap iconDisabled, string title,
			EventHandler tappedHandler, FNMenuShortcut shortcut = null, bool showLine = false)
			: base(canvas, name)
		{
			// Automation support
			CleanupAutomationObjects();
			// The virtual view is created before the title is set, so Title can raise TextChanged
			// on it.
			if (Canvas.AutomationEnabled)
				VirtualView = new FNMenuItemVirtualView(this, title);

			// Configure the item
			CanFocus = true;
			Height = FNMenu.DefaultHeight;

			// Create the icon background rectangle
			iconRect = new FNRectangle(0, FNMenu.DefaultIconBackgroundColor);

			// Create the icon image
			iconImage = new FNImage(canvas, "iconImage");
			Add(iconImage);

			// Create the label
			titleLabel = new FNMenuLabel(canvas, "titleLabel", title);
			Add(titleLabel);

			// Create the shortcut
			shortcutLabel = FNUtils.CreateLabel(canvas, "shortcutLabel", FNTextAutoSize.WidthHeight, false);
			shortcutLabel.TextColor = FNMenu.DefaultPopupTextColor;
			Add(shortcutLabel);

			// Create the submenu chevron image
			chevronImage = new FNImage(canvas, "chevronImage", DefaultChevron);
			chevronImage.Visible = false;
			Add(chevronImage);

			// List changed handler
			items.ListChanged += HandleListChanged;

			// Finish setup
			SetIcons(icon, iconDisabled);
			// Shortcut is set after shortcutLabel exists, since its setter writes the label text.
			Shortcut = shortcut;
			ShowLine = showLine;

			// Add the event handlers
			if (tappedHandler != null)
				Tapped += tappedHandler;
		}

		/// <summary>
		/// Initializes an instance of FNMenuItem.
		/// </summary>
		/// <param name="canvas">OpenGL canvas on which to draw FNMenuItem.</param>
		/// <param name="name">Name for this FNMenuItem instance.</param>
		/// <param name="icon">Item's main icon.</param>
		/// <param name="iconDisabled">Item's icon when it's disabled.</param>
		/// <param name="title">Item's title.</param>
		/// <param name="showLine">True if a line should appear under the item.</param>
		public FNMenuItem(FNCanvas canvas, string name, FNBitmap icon, FNBitmap iconDisabled, string title,
			FNMenuShortcut shortcut = null, bool showLine = false)
			: this(canvas, name, icon, iconDisabled, title, null, shortcut, showLine)
		{
			// These repeat what the chained constructor already did; the setters see equal values
			// and do nothing.
			SetIcons(icon, iconDisabled);
			Title = title;
			Shortcut = shortcut;
			ShowLine = showLine;
		}

		/// <summary>
		/// Initializes an instance of FNMenuItem.
		/// </summary>
		/// <param name="canvas">OpenGL canvas on which to draw FNMenuItem.</param>
		/// <param name="name">Name for this FNMenuItem instance.</param>
		/// <param name="icon">Item's main icon.</param>
		/// <param name="iconDisabled">Item's icon when it's disabled.</param>
		/// <param name="title">Item's title.</param>
		/// <param name="tappedHandler">Event handler for when the item has been tapped.</param>
		public FNMenuItem(FNCanvas canvas, string name, FNBitmap icon, FNBitmap iconDisabled, string title, EventHandler tappedHandler)
			: this(canvas, name, icon, iconDisabled, title, tappedHandler, null, false)
		{
			// Do nothing else
		}

		/// <summary>
		/// Initializes an instance of FNMenuItem.
		/// </summary>
		/// <param name="canvas">OpenGL canvas on which to draw FNMenuItem.</param>
		/// <param name="name">Name for this FNMenuItem instance.</param>
		/// <param name="title">Item's title.</param>
		/// <param name="showLine">True if a line should appear under the item.</param>
		public FNMenuItem(FNCanvas canvas, string name, string title, FNMenuShortcut shortcut = null, bool showLine = false)
			: this(canvas, name, null, null, title, null, shortcut, showLine)
		{
			// Do nothing else
		}

		/// <summary>
		/// Initializes an instance of FNMenuItem.
		/// </summary>
		/// <param name="canvas">OpenGL canvas on which to draw FNMenuItem.</param>
		/// <param name="name">Name for this FNMenuItem instance.</param>
		/// <param name="title">Item's title.</param>
		public FNMenuItem(FNCanvas canvas, string name, string title)
			: this(canvas, name, null, null, title, null, null, false)
		{
			// Do nothing else
		}

		/// <summary>
		/// Refreshes the FNMenuItem.
		/// </summary>
		public override void Refresh(bool force = false)
		{
			if (needsRefresh || force)
			{
				if (titleLabel != null)
				{
					int x = 0;

					// A bar item uses the bar color and keeps the bar text color set by the menu
					// bar; popup items switch text color with selection.
					BackgroundColor = selected ? FNMenu.DefaultSelectedBackgroundColor : ((menu as FNMenuBar) != null ? FNMenu.DefaultBarBackgroundColor : FNMenu.DefaultPopupBackgroundColor);
					if ((menu as FNMenuBar) == null)
						TextColor = (selected ? FNMenu.DefaultPopupSelectedTextColor : FNMenu.DefaultPopupTextColor);

					if (showIcon)
					{
						// Find the icon rectangle
						iconRect.Frame = new Rectangle(0, 0, DefaultIconWidth, Height);
						iconRect.Color = selected ? FNMenu.DefaultSelectedBackgroundColor : FNMenu.DefaultIconBackgroundColor;

						// Set the icon image and location
						iconImage.Image = (enabled ? normalIcon : disabledIcon);
						if (iconImage.Image != null)
						{
							iconImage.Visible = true;
							iconImage.Size = iconImage.Image.Size;
							iconImage.Location = new Point((DefaultIconWidth-iconImage.Width)/2, (Height-iconImage.Height)/2);
						}
						else
							iconImage.Visible = false;

						// Set the check
						if (checkImage != null)
						{
							checkImage.Image = enabled ? DefaultCheckedImage : DefaultCheckedDisabledImage;
							// A check over an icon is 8 px larger than the icon on each axis; with
							// no icon it is a fixed 24 by 24.
							checkImage.Size = iconImage.Visible ? new Size(iconImage.Width+8, iconImage.Height+8) : new Size(24, 24);
							checkImage.Location = new Point((DefaultIconWidth-checkImage.Width)/2, (Height-checkImage.Height)/2);
						}

						x += DefaultIconWidth;
					}

					// width tracks space left for the title after the icon column, spacing,
					// shortcut and chevron are taken off.
					int width = Width;
					x += DefaultTitleSpacing;
					width -= x;

					// Layout the title, subtitle and chevron
					titleLabel.Location = new Point(x, (Height-titleLabel.Height)/2);
					// The shortcut is laid out only after ShortcutX has given it a non-zero X
					// position.
					if (shortcutLabel.X != 0)
					{
						shortcutLabel.Y = (Height-shortcutLabel.Height)/2;
						// When a chevron is shown, the shortcut stops short of it by one icon
						// width plus spacing.
						shortcutLabel.Width = Width-shortcutLabel.X - ((chevronImage.Visible) ? (DefaultIconWidth+DefaultSpacing) : 0);
						x += shortcutLabel.Width;
						width -= shortcutLabel.Width;
					}
					if (chevronImage.Visible)
					{
						chevronImage.Image = enabled ? DefaultChevron : DefaultChevronDisabled;
						chevronImage.Location = new Point(Width-chevronImage.Width - DefaultSpacing*2, (Height - chevronImage.Height)/2);
						width -= chevronImage.Width + DefaultSpacing*2;
					}
					titleLabel.Width = width;

					// Position the line at the bottom
					if (lineRect != null)
						lineRect.Frame = new Rectangle(DefaultLinePadding, 0, Width-DefaultLinePadding*2, DefaultLineWidth);

					base.Refresh(force);
				}
			}
		}

		/// <summary>
		/// Draws the item under the FNMenuItem.
		/// </summary>
		/// <param name="drawState">State of drawing.</param>
		public override void DrawUnder(FNDrawState drawState)
		{
			base.DrawUnder(drawState);
			if (showIcon)
				iconRect.Draw(canvas.ModelViewMatrix);
		}

		/// <summary>
		/// Draw the item over the FNMenuItem.
		/// </summary>
		/// <param name="drawState">State of drawing.</param>
		public override void DrawOver(FNDrawState drawState)
		{
			base.DrawOver(drawState);
			if (lineRect != null)
				lineRect.Draw(canvas.ModelViewMatrix);
		}

		/// <summary>
		/// Console mouse has entered FNMenuItem.
		/// </summary>
		public override void HandleMouseEnter()
		{
			// An item with no owning menu yet has no siblings to deselect.
			if (Enabled && menu != null)
			{
				// The owning menu is a bar or a popup.
				FNMenuItemList items = (menu as FNMenuBar != null) ? ((FNMenuBar) menu).Items : ((FNMenuPopup) menu).Items;
				foreach (FNMenuItem item in items)
					item.Selected = (item == this);

				if (menu != null)
					menu.ItemHovered(this);
			}
		}

		/// <summary>
		/// Console mouse has exited FNMenuItem.
		/// </summary>
		public override void HandleMouseExit()
		{
			if (menu != null)
			{
				FNMenuPopup submenu = (menu as FNMenuBar != null) ? ((FNMenuBar) menu).SubMenu : ((FNMenuPopup) menu).SubMenu;
				// An item whose submenu is still open stays highlighted after the pointer leaves.
				Selected = (submenu != null && submenu.ParentItem == this);
			}
			else
				Selected = false;
		}

		/// <summary>
		/// Routine called when the button is tapped.
		/// </summary>
		protected override void FireTapped()
		{
			// Records the item's center in canvas coordinates before the Tapped handlers run.
			canvas.LastMenuItemTappedLocation = new Point(canvas.CanvasLocation(this).X + Width/2, canvas.CanvasLocation(this).Y + Height/2);
			base.FireTapped();
		}

		/// <summary>
		/// Handles when the items have changed.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void HandleListChanged(object sender, EventArgs e)
		{
			// The chevron shows only when allowed and there are subitems.
			chevronImage.Visible = (showChevron && items.Count > 0);
		}

		/// <summary>
		/// Gets and sets the FNMenuItem's title.
		/// </summary>
		/// <value>FNMenuItem title string.</value>
		public virtual string Title
		{
			get { return titleLabel.Text; }
			set
			{
				titleLabel.Text = value;

				if (VirtualView != null)
				{
					if (VirtualView.TextChanged != null)
						VirtualView.TextChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets the FNMenuItem's title label.
		/// </summary>
		/// <value>FNMenuItem's title label.</value>
		public FNMenuLabel TitleLabel
		{
			get { return titleLabel; }
		}

		/// <summary>
		/// Gets the FNMenuItem's shortcut label.
		/// </summary>
		/// <value>FNMenuItem's shortcut label.</value>
		public FNLabel ShortcutLabel
		{
			get { return shortcutLabel; }
		}

		/// <summary>
		/// Gets the FNMenuItem's quick access character.
		/// </summary>
		/// <value>FNMenuItem's quick access character.</value>
		public char QuickAccessChar
		{
			get { return titleLabel.QuickAccessChar; }
		}

		/// <summary>
		/// Gets and sets the FNMenuItem's keyboard shortcut.
		/// </summary>
		/// <value>FNMenuItem FNMenuShortcut.</value>
		public FNMenuShortcut Shortcut
		{
			set
			{
				// Null is stored as an empty shortcut so shortcut is never null and Equals can
				// always be called on it.
				FNMenuShortcut newShortcut = (value != null) ? value : FNMenuShortcut.Empty;
				if (!shortcut.Equals(newShortcut))
				{
					shortcut = newShortcut;
					shortcutLabel.Text = shortcut.ToString();
					SetNeedsRefresh();
				}
			}

			get { return shortcut; }
		}

		/// <summary>
		/// Sets the FNMenuItem's shortcut "label" X position.
		/// </summary>
		/// <value>FNMenuItem shortcut "label" X position.</value>
		public int ShortcutX
		{
			set { shortcutLabel.X = value; }
		}

		/// <summary>
		/// Gets and sets whether to show the FNMenuItem's icon.
		/// </summary>
		/// <value>FNMenuItem show icon flag.</value>
		public bool ShowIcon
		{
			set
			{
				if (value != showIcon)
				{
					showIcon = value;
					SetNeedsRefresh();
				}
			}

			get { return showIcon; }
		}

		/// <summary>
		/// Gets and sets whether to show the FNMenuItem's chevron.
		/// </summary>
		/// <value>FNMenuItem show chevron flag.</value>
		public bool ShowChevron
		{
			set
			{
				if (value != showChevron)
				{
					showChevron = value;
					chevronImage.Visible = (showChevron && items.Count > 0);
				}
			}

			get { return showChevron; }
		}

		/// <summary>
		/// Gets and sets whether to show a line under the FNMenuItem.
		/// </summary>
		/// <value>FNMenuItem show line flag.</value>
		public bool ShowLine
		{
			set
			{
				// Height changes by the line width in step with the line, so toggling twice
				// restores the original height.
				if (value != ShowLine)
				{
					if (value)
					{
						lineRect = new FNRectangle(0, FNMenu.DefaultLineColor);
						Height += DefaultLineWidth;
					}
					else
					{
						lineRect.Dispose();
						lineRect = null;
						Height -= DefaultLineWidth;
					}
					SetNeedsRefresh();
				}
			}

			get { return (lineRect != null); }
		}

		/// <summary>
		/// Gets and sets whether to highlight the FNMenuItem as selected.
		/// </summary>
		/// <value>FNMenuItem selected flag.</value>
		public virtual bool Selected
		{
			set
			{
				if (value != selected)
				{
					selected = value;
					SetNeedsRefresh();
				}
			}

			get { return selected; }
		}

		/// <summary>
		/// Gets and sets whether to display a check next to the FNMenuItem.
		/// </summary>
		/// <value>FNMenuItem checked flag.</value>
		public virtual bool Checked
		{
			set
			{
				if (value != check)
				{
					check = value;
					if (check)
					{
						checkImage = new FNImage(canvas, "checkImage", FNRes.Image.MenuCheck, true);
						// Inserted just before the icon image in draw order, so the icon draws
						// over the check.
						Insert(Controls.IndexOf(iconImage), checkImage);
					}
					else
					{
						Remove(checkImage);
						checkImage.Dispose();
						checkImage = null;
					}
					SetNeedsRefresh();
				}
			}

			get { return check; }
		}

		/// <summary>
		/// Gets and sets the FNMenuItem's containing menu control.
		/// </summary>
		/// <value>FNMenu.</value>
		public FNMenu Menu
		{
			set { menu = value; }
			get { return menu; }
		}

		/// <summary>
		/// Gets the FNMenuItem's sub-menu item list.
		/// </summary>
		/// <value>FNMenuItem item list.</value>
		public FNMenuItemList Items
		{
			get { return items; }
		}

		/// <summary>
		/// Gets and sets the FNMenuItem's icon.
		/// </summary>
		/// <value>FNMenuItem icon.</value>
		public FNBitmap Icon
		{
			set
			{
				if (value != normalIcon)
				{
					normalIcon = value;
					SetNeedsRefresh();
				}
			}

			get { return normalIcon; }
		}

		/// <summary>
		/// Gets and sets the FNMenuItem's disabled icon.
		/// </summary>
		/// <value>FNMenuItem disabled icon.</value>
		public FNBitmap DisabledIcon
		{
			set
			{
				if (value != disabledIcon)
				{
					disabledIcon = value;
					SetNeedsRefresh();
				}
			}

			get { return disabledIcon; }
		}

		/// <summary>
		/// Sets the FNMenuItem's icons.
		/// </summary>
		/// <param name="iconNormal">FNMenuItem icon.</param>
		/// <param name="iconDisabled">FNMenuItem disabled icon.</param>
		public void SetIcons(FNBitmap iconNormal, FNBitmap iconDisabled = null)
		{
			if (iconNormal != normalIcon || iconDisabled != disabledIcon)
			{
				normalIcon = iconNormal;
				// A missing disabled icon falls back to the normal icon.
				disabledIcon = iconDisabled ?? iconNormal;
				SetNeedsRefresh();
			}
		}

		/// <summary>
		/// Gets and sets the FNMenuItem's text color.
		/// </summary>
		/// <value>FNMenuItem text color.</value>
		public Color TextColor
		{
			set
			{
				titleLabel.TextColor = value;
				shortcutLabel.TextColor = value;
			}

			get { return titleLabel.TextColor; }
		}
	}
}
