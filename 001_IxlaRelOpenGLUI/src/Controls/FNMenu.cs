using System;
using System.Drawing;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// IxlaRel UI menu control.
    /// </summary>
	public class FNMenu : FNControl
	{
		public static Color DefaultBarBackgroundColor = Color.FromArgb(167, 167, 167);
		public static Color DefaultPopupBackgroundColor = Color.FromArgb(223, 223, 223);
		public static Color DefaultSelectedBackgroundColor = Color.FromArgb(81, 140, 234);
		public static Color DefaultIconBackgroundColor = Color.FromArgb(236, 236, 236);
		public static Color DefaultOverlayColor = Color.Transparent;

		public static Color DefaultBarTextColor = Color.Black;
		public static Color DefaultPopupTextColor = Color.Black;
		public static Color DefaultPopupSelectedTextColor = Color.White;

		public static Color DefaultLineColor = Color.FromArgb(195, 195, 195);
		public static Color DefaultBorderColor = Color.FromArgb(167, 167, 167);

		public static int DefaultHeight = FNCanvas.Scale(32);
		public static int DefaultPadding = FNCanvas.Scale(14);

		// Submenu name
		protected const string SUBMENU_NAME = "submenu";

		// Menu
		protected FNMenuItemList items;
		protected FNMenuPopup subMenu;
		protected FNControlList itemsControlsList;
		protected EventHandler canvasResizedHandler;
		protected EventHandler itemTappedHandler;

		/// <summary>
		/// Initializes an instance of FNMenu.
		/// </summary>
		/// <param name="canvas">OpenGL canvas on which to draw FNMenu.</param>
		/// <param name="name">Name for this FNMenu instance.</param>
		/// <param name="backgroundColor">Background color of the menu.</param>
		/// <param name="items">Initial menu items.</param>
		public FNMenu(FNCanvas canvas, string name, Color backgroundColor, FNMenuItemList items = null)
			: base(canvas, name)
		{
			BackgroundColor = backgroundColor;

			// A null list is replaced with an empty one so every later loop over items can assume
			// it is non-null.
			this.items = items ?? new FNMenuItemList();
			// Any change to the item list rebuilds the child controls through HandleListChanged.
			this.items.ListChanged += HandleListChanged;

			canvasResizedHandler = new EventHandler(HandleCanvasSizeChanged);
			canvas.Resized += canvasResizedHandler;

			// Automation support
			CleanupAutomationObjects();
		}

		/// <summary>
		/// Cleans up the FNMenu.
		/// </summary>
		/// <param name="disposing">True if managed resources are being disposed.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Clean up canvas
				if (canvasResizedHandler != null)
					canvas.Resized -= canvasResizedHandler;
				// A caller-owned item list must no longer call into, or keep alive, this menu
				if (items != null)
					items.ListChanged -= HandleListChanged;
			}

			// Fields are cleared even when not disposing, so a disposed menu no longer holds its
			// items or handlers.
			items = null;
			subMenu = null;
			itemsControlsList = null;
			canvasResizedHandler = null;
			itemTappedHandler = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Gets the FNMenu's items.
		/// </summary>
		public FNMenuItemList Items
		{
			get { return items; }
		}

		/// <summary>
		/// Gets and sets the FNMenu's selected index.
		/// </summary>
		public int SelectedIndex
		{
			set
			{
				// Out-of-range values, including -1, are ignored rather than clearing the
				// selection.
				if (value >= 0 && value < items.Count)
				{
					for (int i = 0; i < items.Count; i++)
						items[i].Selected = (i == value);
				}
			}

			get
			{
			    // Returns the first selected item; -1 when nothing is selected or the menu has
			    // been disposed.
			    if (items != null)
			    {
			        for (int i = 0; i < items.Count; i++)
			        {
			            if (items[i].Selected)
			                return i;
			        }
			    }
			    return -1;
			}
		}

		/// <summary>
		/// Gets and sets the FNMenu's open submenu.
		/// </summary>
		/// <value>FNMenu's open submenu.</value>
		public FNMenuPopup SubMenu
		{
			get { return subMenu; }
			set { subMenu = value; }
		}

		/// <summary>
		/// Canvas has been resized, so position the FNMenu control.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected void HandleCanvasSizeChanged(object sender, EventArgs e)
		{
			SetNeedsRefresh();
		}

		/// <summary>
		/// Handles when the items have changed.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected void HandleListChanged(object sender, EventArgs e)
		{
			// Removing before adding keeps each item in the control list once and subscribed to
			// Tapped once.
			RemoveItems();
			AddItems();
			SetNeedsRefresh();
		}

		/// <summary>
		/// Add the menu's items to its controls.
		/// </summary>
		protected void AddItems()
		{
			// Stays null until a derived class assigns it, so a base FNMenu adds no child
			// controls.
			if (itemsControlsList != null)
			{
				foreach (FNMenuItem item in items)
				{
					itemsControlsList.Add(item);
					item.Menu = this;
					// itemTappedHandler must be set before this runs, or the subscription adds
					// nothing.
					item.Tapped += itemTappedHandler;
				}
			}
		}

		/// <summary>
		/// Remove the menu's items from its controls.
		/// </summary>
		public void RemoveItems()
		{
			if (itemsControlsList != null)
			{
				// Walks backwards so removals do not shift the indices still to be visited.
				for (int i = itemsControlsList.Count - 1; i >= 0; i--)
				{
					FNMenuItem item = itemsControlsList[i] as FNMenuItem;
					// Non-item controls in the same list, such as right-side controls, are left in
					// place.
					if (item != null)
					{
						itemsControlsList.Remove(item);
						item.Menu = null;
						item.Tapped -= itemTappedHandler;
					}
				}
			}
		}

		/// <summary>
		/// Close any submenus.
		/// </summary>
		protected void RemoveSubMenus()
		{
			if (canvas != null)
			{
				// Only popups above this menu in the root control order are treated as its
				// submenus.
				int menuIndex = canvas.RootControl.Controls.IndexOf(this);
				if (menuIndex != -1)
				{
					for (int i = canvas.RootControl.Controls.Count - 1; i >= menuIndex+1; i--)
					{
						FNMenuPopup submenu = canvas.RootControl.Controls[i] as FNMenuPopup;
						if (submenu != null)
						{
							canvas.RootControl.Controls.RemoveAt(i);
							// Items of a closed popup are deselected so they do not show
							// highlighted when reopened.
							foreach (FNMenuItem item in submenu.Items)
								item.Selected = false;
							submenu.Dispose();
							SetNeedsRefresh();
						}
					}
				}
			}
			// Cleared even without a canvas so the menu never points at a closed popup.
			subMenu = null;
		}

		/// <summary>
		/// Allow any derived FNMenus to do something about the fact that an item has been hovered over.
		/// </summary>
		/// <param name="item">Item that the mouse is hovering over.</param>
		public virtual void ItemHovered(FNMenuItem item)
		{
			// Do nothing by default
		}
	}
}
