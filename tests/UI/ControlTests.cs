/*
 * These tests drive the example app's shared canvas through App. Each test runs its steps on the
 * main thread with App.Run, which also removes the controls the test added. Controls are placed
 * with App.Add, then touches and keys are played in, and the tests check properties, event counts
 * and colours read back with App.Pixel. The local helpers work on the live control tree: Find
 * searches it, Tap lifts without waiting for single-tap confirmation, and ShownRows reads a list's
 * visible rows. Menu checks, label text, handlers and the spinner outlive App.Run's cleanup, so
 * the tests that change them restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Android.Views;
using Example;
using IxlaRel.OpenGL.UI;
using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI.Controls;
using Xunit;

namespace Tests.UI
{
	public class ControlTests
	{
		/// <summary>
		/// Opaque colours (alpha 255) so they compare equal to App.Pixel's read-back, which
		/// rebuilds a colour from the RGBA bytes.
		/// </summary>
		private static readonly Color Green = Color.FromArgb(255, 0, 200, 0), Blue = Color.FromArgb(255, 0, 0, 200);
		// The placeholder drawables are opaque grey.
		private static readonly Color Placeholder = Color.FromArgb(255, 208, 208, 208);

		/// <summary>The first descendant of a control of a type that matches.</summary>
		private static T Find<T>(FNControl root, Func<T, bool> match = null) where T : FNControl
		{
			// The search is depth-first, pre-order: a child is tested before its own descendants,
			// and those before its later siblings. If child A holds a match deep inside and the
			// next child B is itself a match, the one inside A is returned.
			foreach (FNControl child in root.Controls)
			{
				if (child is T t && (match == null || match(t)))
					return t;
				T found = Find(child, match);
				if (found != null)
					return found;
			}
			// Nothing under root matched, including when root has no children.
			return null;
		}

		/// <summary>A tap whose effects come with the lift (the single-tap confirmation is not waited for).</summary>
		private static void Tap(Point p)
		{
			// The clock moves 50 ms between down and up, then 1000 ms after. Only 1 ms is pumped,
			// against App.Tap's 400, so the assertions see just what the lift itself delivered.
			App.Touch(MotionEventActions.Down, p.X, p.Y, 50);
			App.Touch(MotionEventActions.Up, p.X, p.Y, 1000);
			App.Pump(1);
		}

		private static Color PixelAt(Point p) => App.Pixel(p.X, p.Y);

		private static Point At(FNControl control) => App.Canvas.CanvasLocation(control);

		/// <summary>
		/// TakeWhile stops at the first hidden row control, so rows after a hidden one are not
		/// read. The cast holds because StringList.CreateRow makes every row an FNStringListRow.
		/// </summary>
		private static string[] ShownRows(FNList list) =>
			list.RowControls.TakeWhile(r => r.Visible).Select(r => ((FNStringListRow)r).Text).ToArray();

		/// <summary>A list of strings in FNStringListRows.</summary>
		private class StringList : FNList
		{
			private readonly string[] items;

			public StringList(FNCanvas canvas, string[] items) : base(canvas, "stringList")
			{
				this.items = items;
			}

			/// <summary>
			/// The row count comes straight from the array. Every row is a fixed 40 px, and
			/// CreateRow sizes each new row control to that height.
			/// </summary>
			public override int NumRows => items.Length;
			public override int RowHeight => 40;
			public override FNControl CreateRow() => new FNStringListRow(Canvas, "row") { Height = RowHeight };

			/// <summary>
			/// The list reuses row controls and calls this to fill one with the text of the given
			/// row index, which must index into items, and its selected flag.
			/// </summary>
			public override void SetRow(FNControl rowControl, int row, bool selected)
			{
				var stringRow = (FNStringListRow)rowControl;
				stringRow.Text = items[row];
				stringRow.Selected = selected;
			}
		}

		[Fact]
		public void ListShowsRowsSelectsByTapAndKeysAndScrolls()
		{
			App.Run(canvas =>
			{
				string[] items = Enumerable.Range(0, 20).Select(i => "Item " + i).ToArray();
				var list = App.Add(new StringList(canvas, items), new Rectangle(20, 20, 200, 200));
				// 180 px of rows at 40 px: four whole rows and a part of the fifth.
				Assert.Equal(items.Take(5), ShownRows(list));

				var changed = new List<object>();
				list.SelectionChanged += (s, e) => changed.Add(s);
				// Nothing is scrolled yet, so row control 2 shows Item 2. SelectionChanged reports
				// that row control as its sender.
				FNControl row = list.RowControls[2];
				Tap(App.Center(row));
				Assert.Equal(2, list.SelectedRow);
				Assert.Equal(new object[] { row }, changed);
				// This pixel, 2 px in from the row's left edge at its vertical centre, sits beside
				// the text, so it shows the row's background colour.
				Assert.Equal(FNList.DefaultSelectedBackgroundColor, PixelAt(new Point(At(row).X + 2, App.Center(row).Y)));

				App.Key(Keycode.DpadDown);
				App.Key(Keycode.DpadDown);
				App.Key(Keycode.DpadUp);
				// Traced from row 2: Down gives 3, Down gives 4, Up gives 3. The tap plus three
				// key presses make four SelectionChanged calls.
				Assert.Equal(3, list.SelectedRow);
				Assert.Equal(4, changed.Count);

				// Dragging up scrolls later rows in.
				Point center = App.Center(list);
				// The drag goes 120 px up in ten 12 px moves, then lifts. Only the direction is
				// checked, not an exact scroll offset.
				App.Drag(center, new Point(center.X, center.Y - 120));
				string[] shown = ShownRows(list);
				Assert.NotEqual("Item 0", shown[0]);
				Assert.Contains("Item 6", shown);

				// ShowRow(19) scrolls the list to its end, so the last visible row shows the final
				// item.
				list.ShowRow(19);
				Assert.Equal("Item 19", ShownRows(list).Last());
			});
		}

		[Fact]
		public void ListKeepsSelectedRowInViewAndScrollBarBesideRows()
		{
			App.Run(canvas =>
			{
				string[] items = Enumerable.Range(0, 20).Select(i => "Item " + i).ToArray();
				// Before any layout the selected row has no row control.
				Assert.Null(new StringList(canvas, items) { SelectedRow = 3 }.SelectedRowControl);

				var list = App.Add(new StringList(canvas, items), new Rectangle(20, 20, 200, 200));
				Tap(App.Center(list.RowControls[0]));
				Assert.Equal(0, list.SelectedRow);
				// The wheel scrolls row 0 out of view, so it has no row control; Home shows it again.
				canvas.HandleMouseInput(new FNMouseInput(FNInputAction.Wheel, FNMouseButton.None, App.Center(list), -120 * 10));
				// The wheel delta is enough to reach the end of the 20 rows. Row 0 is then off
				// screen, and it keeps its selection without a row control.
				Assert.Equal("Item 19", ShownRows(list).Last());
				Assert.Null(list.SelectedRowControl);
				App.Key(Keycode.MoveHome);
				Assert.Equal("Item 0", ShownRows(list)[0]);
				// After Home, row 0 is at the top again and takes the first row control.
				Assert.Same(list.RowControls[0], list.SelectedRowControl);

				// A wider list keeps the scroll bar at its right edge and the rows beside it.
				list.Width = 300;
				// Drawing lays the list out again at its new width before the scroll bar and rows
				// are measured.
				canvas.Draw();
				FNScrollBar bar = Find<FNScrollBar>(list);
				Assert.True(bar.Visible);
				Assert.Equal(300 - bar.Width, bar.X);
				// Each visible row's width equals the bar's X, so rows end exactly where the bar
				// begins.
				Assert.All(list.RowControls.Where(r => r.Visible), r => Assert.Equal(bar.X, r.Width));
			});
		}

		[Fact]
		public void MenuBarItemOpensPopupWhoseItemFiresAndCloses()
		{
			App.Run(canvas =>
			{
				// The first two menu-bar items of the example are used. The finally block undoes
				// the check and the label text, because the canvas is shared by all tests.
				FNMenuItem file = canvas.MenuBar.Items[0], view = canvas.MenuBar.Items[1];
				try
				{
					Tap(App.Center(file));
					FNMenuPopup popup = canvas.MenuBar.SubMenu;
					Assert.NotNull(popup);
					Assert.Same(popup, canvas.ModalControl);
					Assert.Equal(new[] { "New", "Quit" }, popup.Items.Select(i => i.Title));

					Tap(App.Center(popup.Items[0]));
					// Choosing New sets the example's label, then closes both the popup and the
					// modal it occupied.
					Assert.Equal("New file", App.Activity.Label.Text);
					Assert.Null(canvas.ModalControl);
					Assert.Null(canvas.MenuBar.SubMenu);

					// A checked item shows its check in the icon column.
					FNMenuItem grid = view.Items[0];
					grid.Checked = true;
					Tap(App.Center(view));
					Assert.Same(canvas.MenuBar.SubMenu, canvas.ModalControl);
					FNImage check = Find<FNImage>(grid, i => i.Name == "checkImage");
					Assert.True(check.Visible);
					// The check image is drawn with the grey placeholder drawable, so its centre
					// pixel matches Placeholder.
					Assert.Equal(Placeholder, PixelAt(App.Center(check)));
				}
				finally
				{
					view.Items[0].Checked = false;
					App.Activity.Label.Text = "Hello from FNCanvas";
				}
			});
		}

		/// <summary>A label whose text keeps a padding, and that can start without a font as on a canvas that has no default one.</summary>
		private class PaddedLabel : FNLabel
		{
			/// <summary>
			/// Padding and font are set on the inherited parms in the constructor, before any
			/// layout. noFont leaves the label with no font at all.
			/// </summary>
			public PaddedLabel(FNCanvas canvas, int padding, bool noFont = false) : base(canvas, "padded", "Padded")
			{
				parms.Padding = padding;
				if (noFont)
					parms.Font = null;
			}
		}

		[Fact]
		public void LabelKeepsTextInsideItsPadding()
		{
			App.Run(canvas =>
			{
				// With padding 8 in a 200x60 label, TopLeft puts the text block at (8, 8).
				var label = App.Add(new PaddedLabel(canvas, 8) { Alignment = FNTextAlignment.TopLeft }, new Rectangle(20, 20, 200, 60));
				FNTextBlock block = Find<FNTextBlock>(label);
				Assert.Equal(new Point(8, 8), block.Location);
				label.Alignment = FNTextAlignment.BottomRight;
				canvas.Draw();
				// BottomRight puts the block's right and bottom edges 8 px inside the frame, at
				// (192, 52).
				Assert.Equal(new Point(200 - 8, 60 - 8), new Point(block.Right, block.Bottom));
				label.Alignment = FNTextAlignment.MiddleLeft;
				canvas.Draw();
				// MiddleLeft keeps x at 8 and centres vertically; for a 20 px block, (60 - 20) / 2
				// gives y 20.
				Assert.Equal(new Point(8, (60 - block.Height) / 2), block.Location);

				// A font given to a label that started without one is taken.
				var bare = new PaddedLabel(canvas, 0, true);
				FNFont font = canvas.GetFont(FNFont.DefaultFontSize);
				// The font is set before the label joins the canvas. The checks then show that the
				// label kept this exact font and measured its text with it.
				bare.Font = font;
				App.Add(bare, new Rectangle(20, 100, 200, 40));
				Assert.Same(font, bare.Font);
				Assert.True(Find<FNTextBlock>(bare).Width > 0);
			});
		}

		[Fact]
		public void TabTapSwitchesShownControl()
		{
			App.Run(canvas =>
			{
				var tabs = new FNTabContainer(canvas, "tabs2", true);
				var a = new FNControl(canvas, "a") { BackgroundColor = Green };
				var b = new FNControl(canvas, "b") { BackgroundColor = Blue, CanFocus = true };
				// Tab titles come from each control's ContainerInfo. Index 0 is selected before
				// layout, so b starts hidden.
				a.ContainerInfo.Title = "Green";
				b.ContainerInfo.Title = "Blue";
				tabs.AddTab(a);
				tabs.AddTab(b);
				tabs.SelectedTabIndex = 0;
				App.Add(tabs, new Rectangle(20, 20, 400, 200));
				Assert.True(a.Visible);
				Assert.False(b.Visible);
				Assert.Equal("Blue", tabs.Tabs[1].TitleLabel.Text);

				var events = new List<string>();
				// Each entry records the event, the from and to tab indices and the current
				// SelectedTabIndex. It shows that Switching fires before the index changes and
				// Switched fires after.
				FNTabEventHandler Log(string name) =>
					(s, e) => events.Add($"{name} {tabs.Tabs.IndexOf(e.FromTab)}>{tabs.Tabs.IndexOf(e.ToTab)} at {tabs.SelectedTabIndex}");
				tabs.Switching += Log("switching");
				tabs.Switched += Log("switched");
				Tap(App.Center(tabs.Tabs[1]));
				Assert.Equal(1, tabs.SelectedTabIndex);
				Assert.Equal(new[] { "switching 0>1 at 0", "switched 0>1 at 1" }, events);
				Assert.False(a.Visible);
				Assert.True(b.Visible);
				Assert.Equal(Blue, PixelAt(App.Center(b)));
				// The selected tab's button shows its pressed image.
				Assert.Same(FNTabContainer.DefaultTabButtonPressed, tabs.Tabs[1].Button.BackgroundImage);
				Assert.Same(FNTabContainer.DefaultTabButton, tabs.Tabs[0].Button.BackgroundImage);

				// With the last tab removed no tab is selected, and focus no longer goes to its control.
				tabs.RemoveTab(tabs.Tabs[0]);
				tabs.RemoveTab(tabs.Tabs[0]);
				Assert.Null(tabs.SelectedTab);
				// Focus is cleared first, so the following assertion reflects only what giving the
				// empty container focus does.
				canvas.FocusControl = null;
				tabs.HasFocus = true;
				Assert.Null(canvas.FocusControl);
			});
		}

		[Fact]
		public void MultiSwitchCheckboxAndBadgeFollowTheirInput()
		{
			App.Run(canvas =>
			{
				// A tap opens the segment list below the switch; a tap on a segment picks it.
				var vms = App.Add(new FNVerticalMultiSwitch(canvas, "vms", new[] { "One", "Two", "Three" }), new Rectangle(20, 20, 100, 40));
				int changes = 0;
				vms.IndexChanged += (s, e) => changes++;
				Tap(App.Center(vms));
				// After the tap, the modal control is the segment list. Its "Three" button is
				// index 2, counting from zero.
				FNControl popup = canvas.ModalControl;
				Assert.NotNull(popup);
				Tap(App.Center(Find<FNMultiButton>(popup, m => m.Title == "Three")));
				Assert.Equal(2, vms.Index);
				Assert.Equal("Three", vms.Title);
				Assert.Equal(1, changes);
				Assert.Null(canvas.ModalControl);

				// Every type toggles Checked on a tap and shows its checked icon.
				var box = App.Add(new FNCheckbox(canvas, "box", "Box"), new Rectangle(20, 100, 200, 40));
				// Each checkbox type maps to the icon it shows when checked.
				var checkedIcons = new Dictionary<FNCheckboxType, FNBitmap>
				{
					{ FNCheckboxType.Check, FNCheckbox.DefaultCheckboxCheck }, { FNCheckboxType.Plus, FNCheckbox.DefaultCheckboxPlus },
					{ FNCheckboxType.X, FNCheckbox.DefaultCheckboxX }, { FNCheckboxType.WhiteCheck, FNCheckbox.DefaultCheckboxWhiteCheck },
					{ FNCheckboxType.WhitePlus, FNCheckbox.DefaultCheckboxWhitePlus }, { FNCheckboxType.WhiteX, FNCheckbox.DefaultCheckboxWhiteX },
				};
				foreach (var pair in checkedIcons)
				{
					box.Type = pair.Key;
					// Every pass taps twice, so the box starts each type unchecked. The draw after
					// each tap brings the icon up to date before it is compared.
					Tap(App.Center(box));
					canvas.Draw();
					Assert.True(box.Checked, pair.Key.ToString());
					Assert.Same(pair.Value, box.IconImage.Image);
					Tap(App.Center(box));
					canvas.Draw();
					Assert.False(box.Checked, pair.Key.ToString());
					// Types ordered before WhiteCheck in the enum (Check, Plus, X) fall back to
					// the plain empty icon, and the white ones to the white empty icon.
					Assert.Same(pair.Key < FNCheckboxType.WhiteCheck ? FNCheckbox.DefaultCheckboxEmpty : FNCheckbox.DefaultCheckboxWhiteEmpty, box.IconImage.Image);
				}

				// The zero-size frame leaves the badge to size itself from its text.
				var badge = App.Add(new FNBadge(canvas, "badge", "1"), new Rectangle(300, 20, 0, 0));
				int narrow = badge.Width;
				badge.Text = "12345";
				badge.Refresh();
				Assert.True(badge.Width > narrow);
				// Longer text after Refresh widens the badge but keeps its height.
				Assert.Equal(narrow, badge.Height);
			});
		}

		[Fact]
		public void XmlHelpLoadsSectionsAndOpensLinks()
		{
			App.Run(canvas =>
			{
				var help = new FNXmlHelp(canvas, "help");
				help.LoadXml("<help><section name='intro' title='Intro'><p>Some text here.</p>" +
					"<a href='https://example.com/x'>Example link</a></section>" +
					"<section name='more' title='More'><ul><li>One</li><li>Two</li></ul></section></help>");
				// The sections come from the XML's section elements, with titles and names taken
				// from their attributes.
				App.Add(help, new Rectangle(20, 20, 400, 300));
				Assert.Equal(new[] { "Intro", "More" }, help.Sections.Select(s => s.Title));
				Assert.Equal(new[] { "intro", "more" }, help.Sections.Select(s => s.SectionName));
				Assert.Contains("Some text here.", Find<FNTextBlock>(help.Sections[0], t => t.Text.StartsWith("Some")).Text);
				// The check Y > bottom - 1 means the second section starts at or below the first
				// one's bottom edge.
				Assert.True(help.Sections[1].Y > help.Sections[0].Y + help.Sections[0].Height - 1);

				string opened = null;
				// The handler records the URI instead of opening it. The finally block removes it
				// so later tests see no handler.
				canvas.OpenUriHandler = uri => { opened = uri; return true; };
				try
				{
					Tap(App.Center(Find<FNLabel>(help.Sections[0], l => l.Text == "Example link")));
				}
				finally
				{
					canvas.OpenUriHandler = null;
				}
				Assert.Equal("https://example.com/x", opened);
			});
		}

		[Fact]
		public void ModalsOverlayDismissAndSpinnerAndStatePopup()
		{
			App.Run(canvas =>
			{
				int enter = 0, exit = 0;
				var hidden = new List<FNControl>();
				EventHandler onEnter = (s, e) => enter++, onExit = (s, e) => exit++;
				ModalHiddenEventHandler onHidden = (s, e) => hidden.Add(e.Control);
				// These handlers are removed in the finally block, because they would otherwise
				// stay on the shared canvas.
				canvas.EnterModal += onEnter;
				canvas.ExitModal += onExit;
				canvas.ModalHidden += onHidden;
				try
				{
					int taps = 0;
					var under = App.Add(new FNButton(canvas, "under", "Under"), new Rectangle(20, 300, 100, 40));
					under.Tapped += (s, e) => taps++;

					var dialog = new FNControl(canvas, "dialog", new Rectangle(0, 0, 100, 80), Green);
					canvas.ShowModal(dialog, Blue, true, true);
					Assert.Equal(1, enter);
					Assert.Same(dialog, canvas.ModalControl);
					// The dialog, shown with the overlay colour Blue, appears at the display's
					// centre, while the button under it reads Blue through the overlay. A tap on
					// the dialog itself leaves it open.
					Assert.Equal(Green, App.Pixel(App.Width / 2, App.Height / 2));
					Assert.Equal(Blue, PixelAt(App.Center(under)));
					Tap(new Point(App.Width / 2, App.Height / 2));
					Assert.Same(dialog, canvas.ModalControl);
					// A tap outside hides it and never reaches the control under the overlay.
					Tap(App.Center(under));
					Assert.Equal(0, taps);
					Assert.Null(canvas.ModalControl);
					Assert.Equal(new[] { dialog }, hidden);
					Assert.Equal(1, exit);

					var first = new FNControl(canvas, "first", new Rectangle(0, 0, 50, 50), Green);
					var second = new FNControl(canvas, "second", new Rectangle(0, 0, 50, 50), Green);
					canvas.ShowModal(first);
					canvas.ShowModal(second);
					Assert.Equal(2, enter);
					Tap(App.Center(under));
					// With default arguments, a tap outside leaves the top modal open, unlike the
					// dialog above. EnterModal rose only once for the two stacked modals.
					Assert.Same(second, canvas.ModalControl);
					canvas.HideAllModals();
					Assert.Null(canvas.ModalControl);
					// HideAllModals hides the top modal first, then the one beneath, and ExitModal
					// fires once for both.
					Assert.Equal(new[] { dialog, second, first }, hidden);
					Assert.Equal(2, exit);

					// The spinner covers everything, blocks touches and turns its frames.
					canvas.ShowSpinner = true;
					var spinner = Find<FNSpinner.SpinnerControl>(canvas.RootControl);
					Assert.True(spinner.Visible);
					Assert.True(Find<FNModalOverlay>(canvas.RootControl, o => o.Name == "spinnerOverlay").Visible);
					Assert.Equal(Placeholder, PixelAt(App.Center(spinner)));
					var frames = new HashSet<object> { spinner.Image };
					// Distinct images are collected for up to 5 s; three different frames show
					// that the spinner animates.
					App.WaitFor(() => { frames.Add(spinner.Image); return frames.Count >= 3; }, 5000);
					Assert.True(frames.Count >= 3);
					Tap(App.Center(under));
					Assert.Equal(0, taps);
					canvas.ShowSpinner = false;
					Assert.False(spinner.Visible);
					// Hiding the spinner counts as leaving a modal state, so a tap now reaches the
					// button.
					Assert.Equal(3, exit);
					Tap(App.Center(under));
					Assert.Equal(1, taps);

					// Typing the state key opens the state popup; a tap closes it.
					foreach (char c in FNCanvas.DefaultStateKey)
						App.Key(Keycode.A + (char.ToLower(c) - 'a'), char.IsUpper(c) ? MetaKeyStates.ShiftOn : 0);
					// The loop maps each letter to Keycode.A plus its offset from 'a', adding
					// Shift for capitals. The popup it opens is the modal control.
					var state = canvas.ModalControl as FNStatePopup;
					Assert.NotNull(state);
					Assert.Contains("Controls created", Find<FNLabel>(state).Text);
					Tap(App.Center(state));
					Assert.Null(canvas.ModalControl);
				}
				finally
				{
					canvas.EnterModal -= onEnter;
					canvas.ExitModal -= onExit;
					canvas.ModalHidden -= onHidden;
					// This is reset here too, in case an assertion fails while the spinner is
					// showing.
					canvas.ShowSpinner = false;
				}
			});
		}

		[Fact]
		public void ButtonSwitchAndSliderFollowTouches()
		{
			App.Run(canvas =>
			{
				int taps = 0;
				var button = App.Add(new FNButton(canvas, "button", "Press"), new Rectangle(20, 20, 100, 40));
				button.Tapped += (s, e) => taps++;
				Tap(App.Center(button));
				Assert.Equal(1, taps);

				var toggle = App.Add(new FNSwitch(canvas, "switch"), new Rectangle(20, 80, 56, 30));
				Tap(App.Center(toggle));
				Assert.True(toggle.On);
				// The track's left part, 10 px in at the vertical centre, shows the on colour.
				Assert.Equal(FNSwitch.DefaultOnColor, PixelAt(new Point(At(toggle).X + 10, App.Center(toggle).Y)));
				Tap(App.Center(toggle));
				Assert.False(toggle.On);

				var slider = App.Add(new FNSlider(canvas, "slider", true, 0, 100), new Rectangle(20, 130, 230, 30));
				int changed = 0;
				slider.PositionChanged += (s, e) => changed++;
				Point at = At(slider);
				// The thumb's centre follows the finger along the 200 px between the track ends.
				App.Drag(new Point(at.X + 15, at.Y + 15), new Point(at.X + 115, at.Y + 15), 5, false);
				// The drag starts 15 px in, at the 0 end, and ends 100 px along the 200 px track.
				// Half of the 0 to 100 range gives 50.
				Assert.Equal(50, slider.Position, 1);
				// No PositionChanged fires while the finger is still down; the single event comes
				// with the lift.
				Assert.Equal(0, changed);
				App.Touch(MotionEventActions.Up, at.X + 115, at.Y + 15);
				Assert.Equal(1, changed);
			});
		}
	}
}
