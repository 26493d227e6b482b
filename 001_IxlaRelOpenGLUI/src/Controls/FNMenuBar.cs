using System;
using System.Drawing;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// IxlaRel UI menu bar control.
    /// </summary>
	public class FNMenuBar : FNMenu
	{
		private FNControlList rightControls = new FNControlList(null);

		/// <summary>
		/// Initializes an instance of FNMenuBar.
		/// </summary>
		/// <param name="canvas">OpenGL canvas on which to draw FNMenuBar.</param>
		/// <param name="name">Name for this FNMenuBar instance.</param>
		/// <param name="items">Initial menu items.</param>
		public FNMenuBar(FNCanvas canvas, string name, FNMenuItemList items = null)
			: base(canvas, name, DefaultBarBackgroundColor, items)
		{
			// Event handlers
			itemTappedHandler = HandleItemTapped;

			// Add items
			itemsControlsList = Controls;
			// itemsControlsList and itemTappedHandler must both be set above before this call,
			// otherwise no items are added or wired.
			AddItems();
			// Registered after the base constructor's handler, so on a list change items are
			// re-added first and then recolored.
			this.items.ListChanged += UpdateItemColors;
			UpdateItemColors(this, EventArgs.Empty);

			rightControls.ListChanged += UpdateRightControls;

			Height = DefaultHeight;
		}

		/// <summary>
		/// Refreshes the FNMenuBar.
		/// </summary>
		public override void Refresh(bool force = false)
		{
			if (needsRefresh || force)
			{
				// Null after Dispose, which stops layout of a disposed bar.
				if (itemTappedHandler != null)
				{
					// Layout the menu items
					int x = DefaultPadding / 2;
					foreach (FNMenuItem item in items)
					{
						if (item.Visible)
						{
							item.ShowIcon = false;
							item.ShowChevron = false;
							// Each item is as wide as its title plus one padding, e.g. a 40 px
							// title with 14 px padding gives 54 px.
							item.Width = item.TitleLabel.Font.StringSize(item.Title).Width + DefaultPadding;
							item.Location = new Point(x, (Height-item.Height)/2);
							x += item.Width;
						}
					}

					// Layout the controls on the right side
					x = Width - DefaultPadding / 2;
					foreach (FNControl control in rightControls)
					{
						if (control.Visible)
						{
							x -= control.Width;
							control.Location = new Point(x, (Height - control.Height) / 2);
							x -= DefaultPadding;
						}
					}

					base.Refresh(force);
				}
			}
		}

		/// <summary>
		/// Cleans up the FNMenuBar.
		/// </summary>
		/// <param name="disposing">True if managed resources are being disposed.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Clean up canvas
				if (canvasResizedHandler != null)
					canvas.Resized -= canvasResizedHandler;
				// A caller-owned item list must no longer call into, or keep alive, this bar
				if (items != null)
				{
					items.ListChanged -= HandleListChanged;
					items.ListChanged -= UpdateItemColors;
				}
			}

			items = null;
			canvasResizedHandler = null;
			itemTappedHandler = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Override that handles a touch input.
		/// </summary>
		/// <param name="input">The input.</param>
		public override void HandleTouchInput(FNTouchInput input)
		{
			base.HandleTouchInput(input);

			// If a touch occurs on the menu bar, hide any existing submenu
			if (input.Action == FNInputAction.Down)
			{
				if (subMenu != null)
				{
					subMenu.RemoveItems();
					canvas.HideModal(subMenu);
					subMenu = null;
				}
			}
		}

		/// <summary>
		/// Move to the previous/next menu item.
		/// </summary>
		/// <param name="input">The input.</param>
		public override void HandleKeyInput(FNKeyInput input)
		{
			if (input.Modifiers == FNKeyModifiers.None)
			{
				switch (input.Key)
				{
					default:
						break;

					case FNKeyCode.Up:
						break;

					// Previous index
					case FNKeyCode.Left:
						// With one item or none there is nowhere to move, but the key is still
						// consumed.
						if (items.Count > 1)
							SelectedIndex = ((SelectedIndex + items.Count - 1) % items.Count);
						input.Handled = true;
						break;

					// Next index
					case FNKeyCode.Right:
						if (items.Count > 1)
							SelectedIndex = ((SelectedIndex + 1) % items.Count);
						input.Handled = true;
						break;

					// Enter submenus
					case FNKeyCode.Down:
					case FNKeyCode.Enter:
						int i = SelectedIndex;
						if (i != -1)
							ShowSubMenu(items[i], true);
						input.Handled = true;
						break;

					// Leave the menu bar
					case FNKeyCode.Escape:
						canvas.FocusControl = null;
						foreach (FNMenuItem item in items)
							item.Selected = false;
						input.Handled = true;
						break;
				}
			}

			if (!input.Handled)
				base.HandleKeyInput(input);
		}

		/// <summary>
		/// Show the submenu for the hovered item.
		/// </summary>
		/// <param name="item">Item that the mouse is hovering over.</param>
		public override void ItemHovered(FNMenuItem item)
		{
			// Hovering switches submenus only while one is already open; otherwise hovering just
			// highlights.
			if (subMenu != null)
				ShowSubMenu(item);
		}

		/// <summary>
		/// Updates the colors of the FNMenuBar's items.
		/// </summary>
		protected void UpdateItemColors(object sender, EventArgs e)
		{
			foreach (FNMenuItem item in items)
				item.TextColor = DefaultBarTextColor;
		}

		/// <summary>
		/// Updates the FNMenuBar's controls on the right side.
		/// </summary>
		protected void UpdateRightControls(object sender, EventArgs e)
		{
			// Keeps menu items, drops every other control, then re-adds the current right controls
			// so none is duplicated.
			for (int i = controls.Count - 1; i >= 0; i--)
			{
				if (controls[i] as FNMenuItem == null)
					controls.RemoveAt(i);
			}

			foreach (FNControl control in rightControls)
				controls.Add(control);

			SetNeedsRefresh();
		}

		/// <summary>
		/// Handles when an item has been tapped.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void HandleItemTapped(object sender, EventArgs e)
		{
			// Taps during an animation are ignored.
			if (canvas.Animating)
				return;

			FNMenuItem item = sender as FNMenuItem;

			// If the tapped item already has a submenu showing, hide it
			if (subMenu != null && subMenu.ParentItem == item)
			{
				subMenu.RemoveItems();
				canvas.HideModal(subMenu);
				subMenu = null;
				return;
			}

			// Show this item's submenu
			ShowSubMenu(item);
		}

		/// <summary>
		/// Show the item's submenu.
		/// </summary>
		/// <param name="item">Item that has been selected or is being hovered.</param>
		private void ShowSubMenu(FNMenuItem item)
		{
			// An item without subitems closes any open submenu instead of opening an empty one.
			if (item.Items.Count > 0)
				ShowSubMenu(item, false);
			else
			{
				if (canvas != null && subMenu != null)
				{
					subMenu.RemoveItems();
					canvas.HideModal(subMenu);
				}
				subMenu = null;
			}
		}

		/// <summary>
		/// Show the item's submenu.
		/// </summary>
		/// <param name="item">Item that has been selected or is being hovered.</param>
		/// <param name="selectFirstItem">True if the first available submenu item should be selected.</param>
		private void ShowSubMenu(FNMenuItem item, bool selectFirstItem)
		{
			item.Selected = true;

			bool showIcons = false;
			foreach (FNMenuItem subitem in item.Items)
			{
				if (subitem.Visible)
				{
					// Clears any leftover selection among the subitems, since an item is never its
					// own subitem.
					subitem.Selected = (subitem == item);
					showIcons |= subitem.ShowIcon;
				}
			}

			// Reopening the same parent's popup is skipped, so repeated hovering does not recreate
			// it.
			if (subMenu == null || subMenu.ParentItem != item)
			{
				if (subMenu != null)
					canvas.HideModal(subMenu);
				subMenu = new FNMenuPopup(canvas, SUBMENU_NAME, item);
				subMenu.ShowIcons = showIcons;
				subMenu.Show(item, FNMenuSide.Bottom, FNMenuDirection.Right, false);

				if (selectFirstItem)
				{
					foreach (FNMenuItem subitem in item.Items)
					{
						if (subitem.Visible && subitem.Enabled)
						{
							subitem.Selected = true;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the FNMenuBar's controls on the right side.
		/// </summary>
		public FNControlList RightControls
		{
			get { return rightControls; }
		}

		/// <summary>
		/// Closes any submenu.
		/// </summary>
		public void Close()
		{
			if (subMenu != null)
			{
				canvas.HideModal(subMenu);
				canvas.FocusControl = null;
			}
		}
	}
}
