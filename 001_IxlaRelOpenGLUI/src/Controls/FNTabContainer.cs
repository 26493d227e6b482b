using System;
using System.Collections.Generic;
using System.Drawing;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Container that stacks each tab's control above or below a shared tab bar; only the selected
	/// tab's control is visible, the rest stay in the display list hidden.
	/// </summary>
	public class FNTabContainer : FNControl
	{
		#region Constructors, Finalizer and Dispose

		/// <summary>
		/// The tab bar is an image when DefaultTabBar is set, otherwise a plain gray control 300
		/// wide and tabBarHeight tall; its real frame is set on Refresh.
		/// </summary>
		public FNTabContainer(FNCanvas canvas, string name, bool tabsOnTop = false) :
			base(canvas, name, Rectangle.Empty, 0, FNTabContainer.DefaultBackgroundColor)
		{
			this.tabsOnTop = tabsOnTop;
			InputTypes = FNInputType.Key|FNInputType.Tab;

			if (DefaultTabBar != null)
				tabBar = new FNImage(canvas, "tabBar", DefaultTabBar, true);
			else
				tabBar = new FNControl(canvas, "tabBar", new Rectangle(0, 0, 300, tabBarHeight), DefaultBarColor);
			tabBar.InputTypes = FNInputType.Key|FNInputType.Tab;
			tabBar.TouchEnabled = true;

			Add(tabBar);
		}

		/// <summary>
		/// Tabs are added without refreshing each time; selecting the index afterwards makes the
		/// single layout request.
		/// </summary>
		public FNTabContainer(FNCanvas canvas, string name, bool tabsOnTop, FNControl[] controls, int selectedTabIndex = 0) :
			this(canvas, name, tabsOnTop)
		{
			for (int i = 0; i < controls.Length; i += 1)
				AddTab(controls[i], false);

			SelectedTabIndex = selectedTabIndex;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Each tab's control is removed from this container and each tab from the bar
				// before disposal, so neither parent keeps a disposed child.
				foreach (FNTab tab in tabs)
				{
					Remove(tab.Control);
					tabBar.Remove(tab);
					tab.Dispose();
				}
				tabs.Clear();

				// if the tab bar isn't null
				// - remove it and dispose it
				if (tabBar != null)
				{
					Remove(tabBar);
					tabBar.Dispose();
				}
			}

			// clear references
			selectedTab = null;
			tabs = null;
			tabBar = null;

			base.Dispose(disposing);
		}

		#endregion

		#region Overrides

		// refresh the container
		public override void Refresh(bool force = false)
		{
			if (needsRefresh || force)
			{
				// if the tab bar is okay
				if (tabBar != null && tabs.Count > 0 && Width > 0)
				{
					// update the frame of the tab bar
					int tabBarHeight = tabBar.Visible ? tabBar.Height : 0;
					// A hidden bar contributes zero height, so with tabs at the bottom the bar's
					// frame moves to y = Height and the content fills the whole container.
					tabBar.Frame = new Rectangle(0, (tabsOnTop ? 0 : Height - tabBarHeight), Width, tabBar.Height);

					// the size and spacing of the tabs
					int x, space, tabWidth, tabHeight, widthRemainder;
					// Without a button image the tabs fill the width edge to edge; the leftover
					// pixels go one each to the first tabs. Example: Width 302 with 3 tabs gives
					// widths 101, 101, 100.
					if (DefaultTabButton == null)
					{
						x = 0;
						space = 0;
						tabWidth = Width / tabs.Count;
						tabHeight = tabBar.Height;
						widthRemainder = Width - (tabWidth * tabs.Count);
					}
					else
					{
						// With button images there is a gap of a tenth of the width split over the
						// tabs, capped at DefaultTabSpace, and half a gap before the first tab.
						// Example: Width 600, 4 tabs gives space 15, x starting at 7 and tab width
						// 135.
						space = Width / 10 / tabs.Count;
						if (space > DefaultTabSpace)
							space = DefaultTabSpace;
						x = space / 2;
						tabWidth = (Width - (tabs.Count * space)) / tabs.Count;
						tabHeight = DefaultTabButton.Height;
						widthRemainder = 0;
					}

					// update the frames of the tabs
					for (int i = 0; i < tabs.Count; i += 1)
					{
						FNTab tab = tabs[i];
						// The post-decrement hands out one extra pixel per tab until the remainder
						// runs out; with button images the remainder is zero, so no tab gets any.
						int extraWidth = (widthRemainder-- > 0) ? 1 : 0;
						tab.Frame = new Rectangle(x, 0, tabWidth + extraWidth, tabHeight);
						// No separator is drawn left of the first tab, or on either side of the
						// selected tab.
						tab.DrawLeftSeparator =
							(i != 0 && i != SelectedTabIndex && i != (SelectedTabIndex + 1));
						// The title font is picked to fit the tab's size and may shorten the
						// title, which is why it is passed by reference and then assigned back.
						string title = tab.Control.ContainerInfo.Title;
						tab.TitleLabel.Font = FNUtils.GetTitleFont(canvas, ref title, FNTab.DefaultFontSize,
							new Size(tab.Width, tabHeight), FNTabContainer.DefaultTabPadding);
						tab.TitleLabel.Text = title;
						tab.Button.TitleOffsets = FNTabContainer.DefaultButtonTitleOffsets;
						tab.TitleLabel.Refresh(false);
						x += tab.Width + space;
						tab.Refresh(force);
					}

					// update the frame of the selected tab, if any
					if (selectedTab != null)
						selectedTab.Control.Frame = new Rectangle(0, tabsOnTop ? tabBarHeight : 0, Width, Height - tabBarHeight);

					// call the base class method to do the refreshing
					base.Refresh(force);
				}
			}
		}

		/// <summary>
		/// Focus is forwarded to the selected tab's control, so the container only holds focus
		/// itself when no tab is selected.
		/// </summary>
		public override bool HasFocus
		{
			get {	return (selectedTab != null ? selectedTab.Control.HasFocus : base.HasFocus);	}
			set {	if (selectedTab != null) selectedTab.Control.HasFocus = value; else base.HasFocus = value;	}
		}

		public override void HandleKeyInput(FNKeyInput input)
		{
			// if there are 2 or more tabs and this is a tab key
			if (tabs.Count > 1 && input.Key == FNKeyCode.Tab)
			{
				// if this is a forward tab key
				// - select the next tab
				if (input.Modifiers == FNKeyModifiers.Control)
				{
					// Ctrl+Tab moves forward and wraps from the last tab to the first;
					// Ctrl+Shift+Tab below adds Count - 1 rather than subtracting 1, so the
					// modulus never sees a negative value.
					SelectedTabIndex = (SelectedTabIndex + 1) % tabs.Count;
					input.Handled = true;
				}

				// else if this is a backward tab key
				// - select the previous tab
				else if (input.Modifiers == (FNKeyModifiers.Shift|FNKeyModifiers.Control))
				{
					SelectedTabIndex = (SelectedTabIndex + tabs.Count - 1) % tabs.Count;
					input.Handled = true;
				}
			}

			// if a tab hasn't handled this input and this control has a selected tab
			// - let the tab handle this
			if (!input.Handled && SelectedTab != null)
				SelectedTab.HandleKeyInput(input);

			// if the tab hasn't handled this input either
			// - let the base class method try to handle this
			if (!input.Handled)
				base.HandleKeyInput(input);
		}

		#endregion

		#region Properties

		// whether the tab bar is visible or not
		public bool ShowTabBar
		{
			get {	return tabBar.Visible;	}
			set
			{
				// Tab buttons are hidden along with the bar; Refresh then gives the content the
				// bar's height as well.
				tabBar.Visible = value;
				foreach (FNTab tab in tabs)
					tab.Visible = value;
			}
		}

		// height of tab bar
		public int TabBarHeight
		{
			get {	return tabBarHeight;	}
			set
			{
				if (value != tabBarHeight)
				{
					tabBarHeight = value;
					// When the bar is an image its height comes from the image, so only the stored
					// value changes.
					if (DefaultTabBar == null)
						tabBar.Height = tabBarHeight;
					SetNeedsRefresh();
				}
			}
		}

		// the set of contained tabs
		public FNTabList Tabs
		{
			get {	return tabs;	}
		}

		// whether the tabs are on top of the container rather then at the bottom
		public bool TabsOnTop
		{
			get {	return tabsOnTop;	}
		}

		// the index of the selected tab
		public virtual int SelectedTabIndex
		{
			get {	return (selectedTab != null ? tabs.IndexOf(selectedTab) : -1);	}
			// Out-of-range indices, including -1, are ignored; selection cannot be cleared through
			// this setter.
			set {	if (value >= 0 && value < tabs.Count)  SelectedTab = tabs[value];	}
		}

		// the selected tab, null if no tab is selected
		public virtual FNTab SelectedTab
		{
			get {	return selectedTab;	}
			set
			{
				// Only a tab in this container that differs from the current one triggers a
				// switch; null or foreign tabs are ignored. Switching fires before any state
				// changes and Switched after.
				int index = tabs.IndexOf(value);
				if (index != -1 && index != SelectedTabIndex)
				{
					// fire the Switching event
					Switching?.Invoke(this, new FNTabEventArgs(selectedTab, value));

					// remember the previously selected tab
					FNTab oldTab = selectedTab;

					// if there's a selected tab
					// - deselect it
					if (selectedTab != null)
					{
						selectedTab.Selected = false;
						selectedTab.Control.Visible = false;
					}

					// update the selected tab
					// - want the selected tab in the display list between the current and next tab bars
					//   so that controls in the selected tab that come before a tab bar work as expected
					//   since the containers are added to the display before all other controls
					selectedTab = value;
					// The control is moved to just before the tab bar each time it is selected;
					// this keeps it between the bars as the comment above explains.
					Remove(selectedTab.Control);
					Insert(Controls.IndexOf(tabBar), selectedTab.Control);
					selectedTab.Control.Frame = new Rectangle(0,
						tabsOnTop ? tabBar.Height : 0, Width, Height - tabBar.Height);
					selectedTab.Control.Visible = true;
					selectedTab.Control.Refresh(false);
					selectedTab.Selected = true;
					selectedTab.Control.HasFocus = true;

					// fire the Switched event
					FireSwitched(oldTab, selectedTab);

					// update the layout
					SetNeedsRefresh();
				}
			}
		}

		#endregion

		#region Public Methods

		// add a tab
		public FNTab AddTab(FNControl control, bool refresh = true)
		{
			// create the tab
			FNTab tab = CreateTab(control);

			// add the tab to the container and the tab bar
			Insert(Controls.IndexOf(tabBar), tab.Control);
			tab.Control.Visible = false;
			tabs.Add(tab);
			tabBar.Add(tab);

			// update the layout
			if (refresh)
				SetNeedsRefresh();

			return tab;
		}

		// insert a tab
		public FNTab InsertTab(int index, FNControl control, bool refresh = true)
		{
			// verify the index
			if (index < 0 || index >= tabs.Count)
				return AddTab(control, refresh);

			// create the tab
			FNTab tab = CreateTab(control);

			// add the tab to the container and the tab bar
			Insert(Controls.IndexOf(tabBar), tab.Control);
			tab.Control.Visible = false;
			tabs.Insert(index, tab);
			tabBar.Insert(index, tab);

			// update the layout
			if (refresh)
				SetNeedsRefresh();

			return tab;
		}

		// remove the tab
		public void RemoveTab(FNTab tab)
		{
			int index = tabs.IndexOf(tab);
			if (index != -1)
			{
				Remove(tab.Control);
				// The control is detached from this container so it no longer points back at it.
				tab.Control.ContainerInfo.Container = null;
				tabBar.Remove(tab);
				tabs.RemoveAt(index);
				if (tab == selectedTab)
				{
					// When the selected tab is removed the tab that slides into its index is
					// selected, or the previous one if it was last; with no tabs left no tab is
					// selected. No Switching event is fired here.
					if (index >= tabs.Count)
						index -= 1;
					if (index >= 0 && index < tabs.Count)
					{
						selectedTab = tabs[index];
						selectedTab.Control.Frame = new Rectangle(0,
							tabsOnTop ? tabBar.Height : 0, Width, Height - tabBar.Height);
						selectedTab.Control.Visible = true;
						tabs[index].Selected = true;
						FireSwitched(tab, selectedTab);
					}
					else
						selectedTab = null;
				}
				SetNeedsRefresh();
			}
		}

		// replace a tab's control with another control
		public void ReplaceTabControl(FNControl tabControl, FNControl newTabControl)
		{
			FNTab tab = GetControlTab(tabControl);
			if (tab != null)
			{
				Remove(tab.Control);
				// The removed control no longer points back at this container; the new one does.
				tabControl.ContainerInfo.Container = null;
				newTabControl.ContainerInfo.Container = this;
				tab.Control = newTabControl;
				Insert(Controls.IndexOf(tabBar), tab.Control);
				// The new control takes over the old one's visibility and frame, so swapping the
				// selected tab's control keeps it showing in place.
				tab.Control.Visible = tabControl.Visible;
				tab.Control.Frame = tabControl.Frame;
			}
		}

		// whether the tab is contained
		public bool ContainsTab(FNTab tab)
		{
			return (tabs.Contains(tab));
		}

		// return the tab that contains the control
		public FNTab GetControlTab(FNControl control)
		{
			foreach (FNTab tab in tabs)
				if (tab.Control == control)
					return tab;

			return null;
		}

		#endregion

		#region Private Methods

		// create a tab
		FNTab CreateTab(FNControl control)
		{
			// create the tab
			FNTab tab;
			// The tab name joins the container and control names; two controls with the same name
			// give tabs with the same name.
			string tabName = Name + control.Name + "Tab";
			if (DefaultTabButton != null)
				tab = new FNTab(canvas, tabName, this, control, DefaultTabButton, DefaultTabButtonPressed, DefaultTabButtonDisabled);
			else
				tab = new FNTab(canvas, tabName, this, control, FNTabContainer.DefaultTabColor, FNTabContainer.DefaultTabPressedColor, FNTabContainer.DefaultTabDisabledColor);
			tab.CanFocus = canFocus;
			tab.Size = new Size(100, tabBarHeight);
			tab.Title = control.ContainerInfo.Title;

			// add the event handling
			tab.Tapped += HandleTabButtonTapped;

			// make this control the container of the control
			control.ContainerInfo.Container = this;

			return tab;
		}

		// handle a tab button being tapped
		void HandleTabButtonTapped(object sender, EventArgs e)
		{
			// Taps are ignored while the canvas is animating.
			if (!canvas.Animating)
			{
				int oldTabIndex = SelectedTabIndex;
				int newTabIndex = tabs.IndexOf((FNTab)sender);
				if (newTabIndex != oldTabIndex)
				{
					if (oldTabIndex >= 0)
						tabs[oldTabIndex].Selected = false;
					tabs[newTabIndex].Selected = true;
					SelectedTabIndex = newTabIndex;
				}

				// otherwise make sure the container of the selected control in the selected tab has focus
				else
				{
					// Tapping the already selected tab only re-focuses it.
					SelectedTab.HasFocus = true;
				}
			}
		}

		// fires the Switched event
		void FireSwitched(FNTab fromTab, FNTab toTab)
		{
			Switched?.Invoke(this, new FNTabEventArgs(fromTab, toTab));
		}

		#endregion

		#region Events

		public event FNTabEventHandler Switching;

		public event FNTabEventHandler Switched;

		#endregion

		#region Private Variables

		protected FNControl tabBar = null;
		protected FNTab selectedTab = null;
		protected bool tabsOnTop;
		protected FNTabList tabs = new FNTabList();
		protected int tabBarHeight = DefaultTabBarHeight;

		#endregion

		#region Public Class Variables

		// standard sizes
		public static int DefaultTabSpace = FNCanvas.Scale(30);
		public static int DefaultTabPadding = FNCanvas.Scale(10);
		public static int DefaultTabBarHeight = FNCanvas.Scale(50);
		public static int DefaultSeparatorHeight = FNCanvas.Scale(10);
		public static int DefaultButtonBorderWidth = FNCanvas.Scale(1);
		public static Point DefaultButtonTitleOffsets = new Point(0, FNCanvas.Scale(2));
		public static float DefaultAnimationTime = 0.4f;

		// standard colors
		public static Color DefaultBackgroundColor = Color.Black;
		public static Color DefaultButtonBorderColor = Color.Blue;

		// standard images
		public static FNBitmap DefaultTabBar = FNRes.Image.Bar;
		public static FNBitmap DefaultTabButton = FNRes.Image.TabButton;
		public static FNBitmap DefaultTabButtonPressed = FNRes.Image.TabButtonPressed;
		public static FNBitmap DefaultTabButtonDisabled = FNRes.Image.TabButtonDisabled;
		public static Color DefaultBarColor = Color.Gray;
		public static Color DefaultTabColor = Color.Transparent;
		public static Color DefaultTabPressedColor = Color.White;
		public static Color DefaultTabDisabledColor = Color.LightGray;

		#endregion
	}

	// FNTabEventArgs class
	public class FNTabEventArgs : EventArgs
	{
		public FNTabEventArgs(FNTab fromTab, FNTab toTab)
		{
			FromTab = fromTab;
			ToTab = toTab;
		}

		public FNTab FromTab;
		public FNTab ToTab;
	}
}
