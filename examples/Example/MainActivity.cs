/*
 * Builds a single screen of controls on an FNCanvas and ties the canvas to the activity's
 * lifecycle. OnCreate makes the canvas, its menu bar and the controls and adds them. OnResume and
 * OnPause resume and pause the canvas. Back goes to the canvas first. FruitList answers FNList's
 * row overrides from a fixed list of strings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Android.App;
using Android.OS;
using IxlaRel.OpenGL.UI;
using IxlaRel.OpenGL.UI.Controls;

namespace Example
{
	/// <summary>
	/// The example's one screen: an FNCanvas with a menu bar, a label, a text input, a list, a checkbox and tabs.
	/// </summary>
	public class MainActivity : Activity
	{
		public FNCanvas Canvas { get; private set; }
		public FNMenuBar MenuBar { get; private set; }
		public FNLabel Label { get; private set; }
		public FNTextInput TextInput { get; private set; }
		public FruitList List { get; private set; }
		public FNCheckbox Checkbox { get; private set; }
		public FNTabContainer Tabs { get; private set; }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			Canvas = new FNCanvas(this);
			Canvas.Activity = this;
			SetContentView(Canvas);
			// Frames run once the surface is ready; OnResume came before it.
			FNCanvas.CanvasReady += (s, e) => Canvas.StartDrawTimer();
			Canvas.BackgroundColor = Color.FromArgb(230, 230, 230);

			var fileMenu = new FNMenuItem(Canvas, "fileMenu", "&File");
			// The New item sets the label's text and also carries a Ctrl+N shortcut.
			fileMenu.Items.Add(new FNMenuItem(Canvas, "newItem", null, null, "New", (s, e) => Label.Text = "New file",
				new FNMenuShortcut('N', FNKeyModifiers.Control)));
			fileMenu.Items.Add(new FNMenuItem(Canvas, "quitItem", null, null, "Quit", (s, e) => Finish()));
			var viewMenu = new FNMenuItem(Canvas, "viewMenu", "&View");
			viewMenu.Items.Add(new FNMenuItem(Canvas, "gridItem", "Grid"));
			MenuBar = new FNMenuBar(Canvas, "menuBar", new FNMenuItemList { fileMenu, viewMenu });
			Canvas.MenuBar = MenuBar;

			// Controls start 20 pixels below the menu height, each row 50 lower (top, top+50,
			// top+100). The list sits at x=400. The tabs go at top+220, just under the list's
			// 200-pixel height.
			int top = FNMenu.DefaultHeight + 20;
			Label = new FNLabel(Canvas, "label", "Hello from FNCanvas") { TextColor = Color.Black };
			Label.Frame = new Rectangle(20, top, 360, 40);
			Canvas.Add(Label);

			TextInput = new FNTextInput(Canvas, "textInput", "Type here") { TextColor = Color.Black, BackgroundColor = Color.White };
			TextInput.Frame = new Rectangle(20, top + 50, 360, 40);
			Canvas.Add(TextInput);

			Checkbox = new FNCheckbox(Canvas, "checkbox", "Remember me");
			Checkbox.Frame = new Rectangle(20, top + 100, 360, 40);
			Canvas.Add(Checkbox);

			List = new FruitList(Canvas, new[] { "Apple", "Banana", "Cherry", "Date", "Elderberry", "Fig", "Grape", "Kiwi", "Lemon", "Mango" });
			List.Frame = new Rectangle(400, top, 200, 200);
			Canvas.Add(List);

			var red = new FNControl(Canvas, "Red") { BackgroundColor = Color.Red };
			var blue = new FNControl(Canvas, "Blue") { BackgroundColor = Color.Blue };
			red.ContainerInfo.Title = "Red";
			blue.ContainerInfo.Title = "Blue";
			Tabs = new FNTabContainer(Canvas, "tabs", true, new[] { red, blue });
			Tabs.Frame = new Rectangle(20, top + 220, 580, 200);
			Canvas.Add(Tabs);
		}

		protected override void OnResume()
		{
			base.OnResume();
			Canvas.Resume();
		}

		public override void OnBackPressed()
		{
			// The canvas gets Back first. Only when it reports the key unhandled does the base
			// run, which ends the activity.
			if (!Canvas.HandleBackButtonTapped())
				base.OnBackPressed();
		}

		protected override void OnPause()
		{
			// The canvas pauses before the base OnPause, the reverse of OnResume's order.
			Canvas.Pause();
			base.OnPause();
		}
	}

	/// <summary>
	/// A list of strings, one FNStringListRow a row.
	/// </summary>
	public class FruitList : FNList
	{
		private readonly IList<string> items;

		public FruitList(FNCanvas canvas, IList<string> items) : base(canvas, "fruitList")
		{
			this.items = items;
		}

		/// <summary>
		/// The count comes from the list given at construction, which is held by reference.
		/// </summary>
		public override int NumRows => items.Count;
		public override int RowHeight => 40;

		public override FNControl CreateRow()
		{
			// New rows take the list's fixed 40-pixel row height.
			return new FNStringListRow(Canvas, "row") { Height = RowHeight };
		}

		public override void SetRow(FNControl rowControl, int row, bool selected)
		{
			var rowLabel = (FNStringListRow)rowControl;
			// row indexes into items, so it must lie in 0..NumRows-1.
			rowLabel.Text = items[row];
			rowLabel.Selected = selected;
		}
	}
}
