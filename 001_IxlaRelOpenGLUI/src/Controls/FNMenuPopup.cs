using System;
using System.Drawing;
using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// IxlaRel UI popup menu: the list of a menu item's subitems, shown as a modal beside the item.
	/// Popups chain: an item with subitems opens another popup beside itself, and choosing an item
	/// without subitems closes the whole chain.
	/// </summary>
	public class FNMenuPopup : FNMenu
	{
		public static int DefaultBorderWidth = FNCanvas.Scale(1);

		// Popup attributes
		protected FNMenuItem parentItem;
		protected bool showIcons = true;
		protected bool overlayMenus;
		protected FNBorder border;
		// Set when the menu code closes the popup, so that its dismissal is not taken for a tap
		// outside the popups, which closes the whole chain
		protected bool closing;

		/// <summary>
		/// Initializes an instance of FNMenuPopup.
		/// </summary>
		/// <param name="canvas">OpenGL canvas on which to draw FNMenuPopup.</param>
		/// <param name="name">Name for this FNMenuPopup instance.</param>
		/// <param name="parentItem">Item whose subitems the popup lists.</param>
		public FNMenuPopup(FNCanvas canvas, string name, FNMenuItem parentItem)
			: base(canvas, name, DefaultPopupBackgroundColor, parentItem.Items)
		{
			this.parentItem = parentItem;

			// Event handlers
			itemTappedHandler = HandleItemTapped;
			items.ListChanged += HandleItemsChanged;

			// Add items
			itemsControlsList = Controls;
			AddItems();

			border = new FNBorder(this, DefaultBorderWidth, DefaultBorderColor);

			// Automation support
			if (Canvas.AutomationEnabled)
				VirtualView = new FNMenuPopupVirtualView(this, items);
		}

		/// <summary>
		/// Cleans up the FNMenuPopup (HideModal disposes of it), closing its open submenu and giving
		/// back its items first so that they survive.
		/// </summary>
		/// <param name="disposing">True if managed resources are being disposed.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				CloseSubMenu();
				RemoveItems();
				if (items != null)
				{
					items.ListChanged -= HandleListChanged;
					items.ListChanged -= HandleItemsChanged;
				}
				border?.Dispose();
			}

			border = null;
			parentItem = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Refreshes the FNMenuPopup: stacks the visible items inside the border, all as wide as the
		/// widest title, shortcut and chevron need.
		/// </summary>
		public override void Refresh(bool force = false)
		{
			if ((needsRefresh || force) && items != null)
			{
				int titleWidth = 0, shortcutWidth = 0;
				bool chevron = false;
				foreach (FNMenuItem item in items)
				{
					if (item.Visible)
					{
						item.ShowIcon = showIcons;
						titleWidth = Math.Max(titleWidth, item.TitleLabel.Font.StringSize(item.Title).Width);
						if (item.ShortcutLabel.Text.Length > 0)
							shortcutWidth = Math.Max(shortcutWidth, item.ShortcutLabel.Font.StringSize(item.ShortcutLabel.Text).Width);
						chevron |= (item.ShowChevron && item.Items.Count > 0);
					}
				}

				// Icon column, title, shortcut column and chevron
				int shortcutX = (showIcons ? FNMenuItem.DefaultIconWidth : 0) + FNMenuItem.DefaultTitleSpacing + titleWidth + DefaultPadding;
				int width = shortcutX + (shortcutWidth > 0 ? shortcutWidth + DefaultPadding : 0) +
					(chevron ? FNMenuItem.DefaultIconWidth + FNMenuItem.DefaultSpacing : 0);

				int y = DefaultBorderWidth;
				foreach (FNMenuItem item in items)
				{
					if (item.Visible)
					{
						item.ShortcutX = (shortcutWidth > 0) ? shortcutX : 0;
						item.Frame = new Rectangle(DefaultBorderWidth, y, width, item.Height);
						y += item.Height;
					}
				}
				Size = new Size(width + DefaultBorderWidth * 2, y + DefaultBorderWidth);

				base.Refresh(force);
			}
		}

		/// <summary>
		/// Draws the border over the items.
		/// </summary>
		/// <param name="drawState">State of drawing.</param>
		public override void DrawOver(FNDrawState drawState)
		{
			base.DrawOver(drawState);
			if (border != null)
				border.Draw(canvas.ModelViewMatrix);
		}

		/// <summary>
		/// Moves through the items, opens and closes submenus and chooses the selected item.
		/// </summary>
		/// <param name="input">The input.</param>
		public override void HandleKeyInput(FNKeyInput input)
		{
			if (input.Modifiers == FNKeyModifiers.None && items != null)
			{
				int index = SelectedIndex;
				FNMenuItem item = (index != -1) ? items[index] : null;
				FNMenuBar bar = parentItem.Menu as FNMenuBar;
				switch (input.Key)
				{
					default:
						break;

					// Previous/next item
					case FNKeyCode.Up:
					case FNKeyCode.Down:
						CloseSubMenu();
						SelectMenuItem(items, index, (input.Key == FNKeyCode.Up) ? -1 : 1);
						input.Handled = true;
						break;

					// Enter the submenu, or go on to the next menu of the bar
					case FNKeyCode.Right:
						if (item != null && item.Items.Count > 0)
							ShowSubMenu(item, true);
						else if (bar != null)
							MoveOnBar(bar, 1);
						input.Handled = true;
						break;

					// Leave the submenu, or go back to the previous menu of the bar
					case FNKeyCode.Left:
						if (bar != null)
							MoveOnBar(bar, -1);
						else
							Close();
						input.Handled = true;
						break;

					// Choose the item
					case FNKeyCode.Enter:
						if (item != null)
							item.Tap();
						input.Handled = true;
						break;

					// Close this popup
					case FNKeyCode.Escape:
						Close();
						input.Handled = true;
						break;
				}
			}

			if (!input.Handled)
				base.HandleKeyInput(input);
		}

		/// <summary>
		/// Opens the submenu of the hovered item, or closes the open one.
		/// </summary>
		/// <param name="item">Item that the mouse is hovering over.</param>
		public override void ItemHovered(FNMenuItem item)
		{
			if (item.Items.Count > 0)
				ShowSubMenu(item, false);
			else
				CloseSubMenu();
		}

		/// <summary>
		/// Gets the item whose subitems the popup lists.
		/// </summary>
		public FNMenuItem ParentItem
		{
			get { return parentItem; }
		}

		/// <summary>
		/// Sets whether the items keep a column for icons and checks.
		/// </summary>
		public bool ShowIcons
		{
			set
			{
				if (value != showIcons)
				{
					showIcons = value;
					SetNeedsRefresh();
				}
			}
		}

		/// <summary>
		/// Shows the popup as a modal beside a control.
		/// </summary>
		/// <param name="control">Control beside which the popup appears.</param>
		/// <param name="side">Side of the control that the popup is placed against.</param>
		/// <param name="direction">Direction in which the popup extends, moved back if it would leave the canvas.</param>
		/// <param name="overlayMenus">True if the modal overlay also covers the menu bar.</param>
		public void Show(FNControl control, FNMenuSide side, FNMenuDirection direction, bool overlayMenus)
		{
			this.overlayMenus = overlayMenus;
			Refresh(true);

			Rectangle r = new Rectangle(canvas.CanvasLocation(control), control.Size);
			Point p;
			switch (side)
			{
				case FNMenuSide.Top:
					p = new Point(r.X, r.Y - Height);
					break;
				case FNMenuSide.Bottom:
					p = new Point(r.X, r.Bottom);
					break;
				case FNMenuSide.Left:
					p = new Point(r.X - Width, r.Y - DefaultBorderWidth);
					break;
				default:
					p = new Point(r.Right, r.Y - DefaultBorderWidth);
					break;
			}
			switch (direction)
			{
				case FNMenuDirection.Up:
					p.Y = Math.Max(p.Y, 0);
					break;
				case FNMenuDirection.Down:
					p.Y = Math.Min(p.Y, canvas.Height - Height);
					break;
				case FNMenuDirection.Left:
					p.X = Math.Max(p.X, 0);
					break;
				case FNMenuDirection.Right:
					p.X = Math.Min(p.X, canvas.Width - Width);
					break;
			}
			Location = p;

			canvas.ShowModal(this, DefaultOverlayColor, overlayMenus, true, false, HandleDismissed);
			// the canvas lays out the overlay, leaving the menu bar uncovered unless overlayMenus
			canvas.Refresh();
		}

		/// <summary>
		/// Selects the first visible and enabled item after an index, wrapping around.
		/// </summary>
		/// <param name="items">The items.</param>
		/// <param name="index">Index to start after, -1 for the first item.</param>
		/// <returns>The selected item, or null if no item can be selected.</returns>
		public FNMenuItem GetNextMenuItem(FNMenuItemList items, int index)
		{
			return SelectMenuItem(items, index, 1);
		}

		/// <summary>
		/// Selects the first visible and enabled item from an index in steps of step, wrapping around.
		/// </summary>
		private FNMenuItem SelectMenuItem(FNMenuItemList items, int index, int step)
		{
			int count = items.Count;
			if (index < 0 && step < 0)
				index = count;
			for (int i = 1; i <= count; i++)
			{
				FNMenuItem item = items[((index + step * i) % count + count) % count];
				if (item.Visible && item.Enabled)
				{
					foreach (FNMenuItem other in items)
						other.Selected = (other == item);
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Opens the next or previous menu of the menu bar that this popup hangs from.
		/// </summary>
		private void MoveOnBar(FNMenuBar bar, int step)
		{
			int index = bar.Items.IndexOf(parentItem);
			if (bar.Items.Count > 1 && index != -1)
			{
				bar.SelectedIndex = (index + step + bar.Items.Count) % bar.Items.Count;
				bar.ItemHovered(bar.Items[bar.SelectedIndex]);
			}
		}

		/// <summary>
		/// Shows the submenu of an item beside it.
		/// </summary>
		private void ShowSubMenu(FNMenuItem item, bool selectFirstItem)
		{
			if (subMenu != null && subMenu.ParentItem == item)
				return;
			CloseSubMenu();
			item.Selected = true;

			bool showIcons = false;
			foreach (FNMenuItem subitem in item.Items)
			{
				if (subitem.Visible)
				{
					subitem.Selected = false;
					showIcons |= subitem.ShowIcon;
				}
			}

			subMenu = new FNMenuPopup(canvas, SUBMENU_NAME, item);
			subMenu.ShowIcons = showIcons;
			subMenu.Show(item, FNMenuSide.Right, FNMenuDirection.Down, overlayMenus);
			if (selectFirstItem)
				subMenu.GetNextMenuItem(item.Items, -1);
		}

		/// <summary>
		/// Closes the open submenu, if any.
		/// </summary>
		private void CloseSubMenu()
		{
			if (subMenu != null)
			{
				FNMenuPopup popup = subMenu;
				subMenu = null;
				popup.Close();
			}
		}

		/// <summary>
		/// Closes this popup and with it its submenus.
		/// </summary>
		private void Close()
		{
			closing = true;
			canvas?.HideModal(this);
		}

		/// <summary>
		/// Closes every popup of the chain that this popup belongs to.
		/// </summary>
		private void CloseAll()
		{
			FNMenuPopup top = this;
			while (top.parentItem.Menu is FNMenuPopup)
				top = (FNMenuPopup)top.parentItem.Menu;
			top.Close();
		}

		/// <summary>
		/// Handles when an item has been tapped.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void HandleItemTapped(object sender, EventArgs e)
		{
			// Taps during an animation are ignored.
			if (canvas == null || canvas.Animating)
				return;

			// An item with subitems opens or closes its submenu; any other item has been chosen
			FNMenuItem item = sender as FNMenuItem;
			if (item.Items.Count > 0)
			{
				if (subMenu != null && subMenu.ParentItem == item)
					CloseSubMenu();
				else
					ShowSubMenu(item, false);
			}
			else
				CloseAll();
		}

		/// <summary>
		/// Handles when the items have changed.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void HandleItemsChanged(object sender, EventArgs e)
		{
			(VirtualView as FNMenuPopupVirtualView)?.UpdateItems();
		}

		/// <summary>
		/// Handles when the canvas has hidden the popup: the parent forgets it and, when it was
		/// hidden by a tap outside, the popups it hangs from close too.  The canvas still has this
		/// popup as its current modal while it calls this.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void HandleDismissed(object sender, EventArgs e)
		{
			if (parentItem != null)
			{
				// a bar item is no longer highlighted, a popup item stays selected for the keyboard
				FNMenu parentMenu = parentItem.Menu;
				if (!(parentMenu is FNMenuPopup))
					parentItem.Selected = false;
				if (parentMenu != null && parentMenu.SubMenu == this)
					parentMenu.SubMenu = null;
				if (!closing && parentMenu is FNMenuPopup)
				{
					// The items that had the focus go away with the chain, so no focus is restored
					canvas.SetModalFocusControl(null);
					((FNMenuPopup)parentMenu).CloseAll();
				}
			}
		}
	}
}
