using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using IxlaRel.OpenGL.UI;
using IxlaRel.OpenGL.UI.Automation;
using IxlaRel.OpenGL.UI.Controls;
using Xunit;
using Action = Android.Views.Accessibility.Action;

namespace Tests.UI
{
	/// <summary>
	/// Accessibility runs on a canvas of its own: AutomationEnabled is read once, when the canvas's
	/// constructor initializes it, so an app switches it on from a subclass and puts the canvas into a
	/// RelativeLayout as its activity's content. The example's canvas runs without it.
	/// </summary>
	public class AccessibilityTests
	{
		private class AutomationCanvas : FNCanvas
		{
			public AutomationCanvas(Context context) : base(context)
			{
			}

			protected override bool Initialize()
			{
				AutomationEnabled = true;
				return base.Initialize();
			}
		}

		private static FNCanvas canvas;

		/// <summary>
		/// Runs the steps on the main thread with the automation canvas (made once, in an activity of its
		/// own, kept for the run: losing its surface would pause the shared texture, font and shader
		/// managers) resumed; afterwards it is emptied and paused, and the example's canvas is made current again.
		/// </summary>
		private static void Run(Action<FNCanvas> steps)
		{
			App.Run(shared =>
			{
				if (canvas == null)
				{
					var activity = new Activity();
					var layout = new RelativeLayout(activity);
					canvas = new AutomationCanvas(activity) { LayoutParameters = new RelativeLayout.LayoutParams(-1, -1) };
					canvas.Activity = activity;
					layout.AddView(canvas);
					activity.SetContentView(layout);
				}
				canvas.Resume();
				Assert.True(App.WaitFor(() => canvas.IsLoaded));
				int count = canvas.ClientControl.Controls.Count;
				try
				{
					steps(canvas);
				}
				finally
				{
					while (canvas.ClientControl.Controls.Count > count)
						canvas.Remove(canvas.ClientControl.Controls[count]);
					canvas.Pause();
					shared.MakeCurrent();
				}
			});
		}

		/// <summary>
		/// Adds, then frames: a control framed before it joins its parent keeps the hidden (Gone) view it
		/// was made with until it next moves or changes visibility.
		/// </summary>
		private static T Add<T>(T control, Rectangle frame) where T : FNControl
		{
			canvas.Add(control);
			control.Frame = frame;
			canvas.Refresh(true);
			App.Pump(50);
			return control;
		}

		/// <summary>The nodes under the canvas's accessibility view, by content description, as a service walks them.</summary>
		private static Dictionary<string, AccessibilityNodeInfo> Nodes()
		{
			var nodes = new Dictionary<string, AccessibilityNodeInfo>();
			var pending = new Stack<AccessibilityNodeInfo>();
			pending.Push(canvas.VirtualView.CreateAccessibilityNodeInfo());
			while (pending.Count > 0)
			{
				var node = pending.Pop();
				if (node.ContentDescription != null)
					nodes[node.ContentDescription] = node;
				for (int i = 0; i < node.ChildCount; i++)
					pending.Push(node.GetChild(i));
			}
			return nodes;
		}

		private static Rectangle Bounds(AccessibilityNodeInfo node)
		{
			var r = new Android.Graphics.Rect();
			node.GetBoundsInScreen(r);
			return Rectangle.FromLTRB(r.Left, r.Top, r.Right, r.Bottom);
		}

		/// <summary>A service's double tap on a node that does not click itself: a tap at the middle of its bounds.</summary>
		private static void Tap(AccessibilityNodeInfo node)
		{
			Rectangle r = Bounds(node);
			App.Tap(new Point(r.X + r.Width / 2, r.Y + r.Height / 2), canvas);
		}

		[Fact]
		public void CanvasNodesDriveButtonSliderAndTextInput()
		{
			Run(canvas =>
			{
				int taps = 0, moves = 0, edits = 0;
				var button = Add(new FNButton(canvas, "ok", "OK"), new Rectangle(20, 20, 100, 40));
				button.Tapped += (s, e) => taps++;
				var slider = Add(new FNSlider(canvas, "volume", true, 0, 100), new Rectangle(20, 80, 200, 30));
				slider.PositionChanged += (s, e) => moves++;
				var input = Add(new FNTextInput(canvas, "name", "Name"), new Rectangle(20, 130, 200, 40));
				input.ValueChanged += (s, e) => edits++;

				var nodes = Nodes();
				Assert.Equal(("Button", "OK"), (nodes["ok"].ClassName, nodes["ok"].Text));
				Assert.Equal("Slider", nodes["volume"].ClassName);
				Assert.Equal(("EditText", "Name"), (nodes["name"].ClassName, nodes["name"].Text));
				Assert.Equal(new Rectangle(20, 20, 100, 40), Bounds(nodes["ok"]));

				// The button's node is not clickable: the service taps the canvas at the node's place.
				Tap(nodes["ok"]);
				Assert.Equal(1, taps);

				Assert.True(nodes["volume"].PerformAction(Action.ScrollForward, null));
				Assert.Equal(5, slider.Position, 3);
				Assert.Equal(1, moves);
				// a position set in code keeps its exact value and is not reported back as a move
				slider.Position = 42.5f;
				Assert.Equal(42.5, slider.Position, 3);
				Assert.Equal(1, moves);

				((EditText)input.VirtualView.View).Text = "Ada";
				Assert.Equal("Ada", input.Text);
				Assert.Equal(1, edits);

				// keys reach the canvas inside its layout
				App.Tap(new Point(190, 150), canvas);
				Assert.True(input.HasFocus);
				App.Key(Keycode.B, activity: canvas.Activity);
				Assert.Equal("Adab", input.Text);
			});
		}

		[Fact]
		public void SwitchAndCheckboxFollowTheirAccessibleButtons()
		{
			Run(canvas =>
			{
				int changes = 0;
				var toggle = Add(new FNSwitch(canvas, "wifi"), new Rectangle(20, 20, 56, 30));
				toggle.ValueChanged += (s, e) => changes++;
				var box = Add(new FNCheckbox(canvas, "agree", "Agree"), new Rectangle(20, 80, 200, 40));

				((Switch)toggle.VirtualView.View).PerformClick();
				Assert.True(toggle.On);
				Assert.Equal(1, changes);
				Assert.True(Nodes()["wifi"].Checked);

				Tap(Nodes()["wifi"]);
				Assert.False(toggle.On);
				Assert.Equal(2, changes);
				Assert.False(Nodes()["wifi"].Checked);

				Tap(Nodes()["agree"]);
				Assert.True(box.Checked);
				Assert.True(Nodes()["agree"].Checked);
			});
		}

		[Fact]
		public void NodesFollowNestingVisibilityAndRemoval()
		{
			Run(canvas =>
			{
				var panel = Add(new FNControl(canvas, "panel"), new Rectangle(300, 20, 300, 300));
				var inner = new FNButton(canvas, "inner", "Inner");
				panel.Add(inner);
				inner.Frame = new Rectangle(10, 10, 100, 40);
				App.Pump(50);
				Assert.Equal(new Rectangle(310, 30, 100, 40), Bounds(Nodes()["inner"]));
				panel.Location = new Point(200, 100);
				App.Pump(50);
				Assert.Equal(new Rectangle(210, 110, 100, 40), Bounds(Nodes()["inner"]));

				// a hidden ancestor hides the nested node; showing it brings the node back
				panel.Visible = false;
				App.Pump(50);
				Assert.False(Nodes().ContainsKey("inner"));
				panel.Visible = true;
				App.Pump(50);
				Assert.True(Nodes().ContainsKey("inner"));

				// a view made for a control that already has its parent joins the parent's group
				inner.VirtualView = new FNButtonVirtualView(inner);
				inner.Frame = new Rectangle(20, 20, 100, 40);
				App.Pump(50);
				Assert.Equal(new Rectangle(220, 120, 100, 40), Bounds(Nodes()["inner"]));

				panel.Remove(inner);
				Assert.False(Nodes().ContainsKey("inner"));
			});
		}

		[Fact]
		public void DateNodeTakesTypedDatesInItsOwnFormat()
		{
			Run(canvas =>
			{
				var date = Add(new FNDate(canvas, "due"), new Rectangle(20, 20, 120, 30));
				var view = (EditText)date.VirtualView.View;
				// a device locale with the day first still reads the text as month/day/year
				var culture = CultureInfo.CurrentCulture;
				try
				{
					CultureInfo.CurrentCulture = new CultureInfo("en-GB");
					view.Text = "03/04/2021";
				}
				finally
				{
					CultureInfo.CurrentCulture = culture;
				}
				Assert.Equal(new DateTime(2021, 3, 4), date.Date);

				// text around a date is replaced by the last date; a day past the month's end in year zero is clamped
				view.Text = "x03/05/2021";
				Assert.Equal((new DateTime(2021, 3, 4), "03/04/2021"), (date.Date, view.Text));
				view.Text = "02/30/0000";
				Assert.Equal(new DateTime(1, 2, 28), date.Date);
			});
		}
	}
}
