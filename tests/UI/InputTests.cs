/*
 * Plays synthetic touches, multi-finger events and key presses into the shared canvas through
 * App's helpers, then checks taps, scrolling, gestures, focus, modals, menus, the soft keyboard,
 * the logger, timers and cross-thread invoke. Each test body runs on App's main looper thread
 * inside App.Run, which removes the controls a test added but keeps other app state such as the
 * label text and the logger settings. Timed behaviour depends on event timestamps from the test
 * clocks and on the looper being pumped (Pump, WaitFor) before anything is asserted. Two-finger
 * events come from Fingers, which keeps a clock of its own.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using IxlaRel.OpenGL.UI;
using IxlaRel.OpenGL.UI.Controls;
using Xunit;

namespace Tests.UI
{
	public class InputTests
	{
		/// <summary>
		/// Timestamp clock for Fingers events only; it moves on 20 after each event, apart from
		/// App's clock used by Touch and Key.
		/// </summary>
		private static long time = 5000000;

		/// <summary>One event of up to two pointers (ids 0 and 1) at the test's own clock.</summary>
		private static void Fingers(FNCanvas canvas, MotionEventActions action, params Point[] p)
		{
			// One point gives a single pointer with id 0; two points give ids 0 and 1, matched to
			// xs and ys by index.
			var ids = p.Length == 1 ? new[] { 0 } : new[] { 0, 1 };
			var xs = Array.ConvertAll(p, q => (float)q.X);
			var ys = Array.ConvertAll(p, q => (float)q.Y);
			// Every event reports a down time 100 before its event time, not the time of the
			// gesture's real Down.
			canvas.OnTouchEvent(MotionEvent.Obtain(time - 100, time, action, ids, xs, ys));
			time += 20;
		}

		private static Point Offset(Point p, int dx, int dy)
		{
			return new Point(p.X + dx, p.Y + dy);
		}

		[Fact]
		public void TouchesAndGesturesReachTheControlsUnderThem()
		{
			App.Run(canvas =>
			{
				// tap
				var button = App.Add(new FNButton(canvas, "tapButton", "OK"), new Rectangle(20, 60, 120, 40));
				int taps = 0;
				button.Tapped += (s, e) => taps++;
				App.Tap(App.Center(button));
				Assert.Equal(1, taps);

				// pan: the content follows the finger (then a pause before the lift, so no fling)
				var scroll = App.Add(new FNScrollArea(canvas, "scroll") { ContentSize = new Size(1000, 2000) }, new Rectangle(200, 60, 200, 300));
				Point c = App.Center(scroll);
				// Ten moves of 10 px each, 20 ms apart, with no lift, so the offset can be checked
				// while the finger is still down; moving up 100 px scrolls the content to Y 100.
				App.Drag(c, Offset(c, 0, -100), 10, false);
				Assert.Equal(new Point(0, 100), scroll.ContentOffset);
				// A Move at the same point advances the clock 200 ms with no distance, before the
				// lift.
				App.Touch(MotionEventActions.Move, c.X, c.Y - 100, 200);
				App.Touch(MotionEventActions.Up, c.X, c.Y - 100, 500);

				// fling: a quick drag keeps the content moving after the lift, then it stops; a vertical one leaves X alone
				scroll.ContentOffset = new Point(400, 100);
				// The default drag covers 100 px in 200 ms and lifts 20 ms after the last move, so
				// there is speed at the lift; the offset is 100 + 100 = 200 at that moment.
				App.Drag(c, Offset(c, 0, -100));
				int lifted = scroll.ContentOffset.Y;
				Assert.Equal(200, lifted);
				int stopped = lifted;
				// Samples every 200 ms, for up to 30 rounds, until Y repeats; the first two rounds
				// always run, so the fling has begun before a repeat can end the loop (i=0 stores
				// 200, i=1 stores the next Y, and checks start at i=2).
				for (int i = 0; i < 30 && (i < 2 || scroll.ContentOffset.Y != stopped); i++)
				{
					stopped = scroll.ContentOffset.Y;
					App.Pump(200);
				}
				Assert.True(stopped > lifted + 10, "fling moved " + (stopped - lifted));
				Assert.Equal(new Point(400, stopped), scroll.ContentOffset);

				// pinch: two fingers moving apart on a control with a pinch recognizer
				var zoomable = App.Add(new FNControl(canvas, "zoomable"), new Rectangle(420, 20, 200, 200));
				var pinches = new List<Tuple<FNGestureState, float, float>>();
				FNPinchGestureRecognizer pinch = null;
				pinch = new FNPinchGestureRecognizer(zoomable, (s, e) => pinches.Add(Tuple.Create(pinch.State, pinch.PreviousDistance, pinch.CurrDistance)));
				c = App.Center(zoomable);
				Fingers(canvas, MotionEventActions.Down, Offset(c, -10, 0));
				// The 1 shifted left by 8 puts pointer index 1 into the action's pointer-index
				// bits, so the second finger is the one going down or up.
				Fingers(canvas, MotionEventActions.PointerDown | (MotionEventActions)(1 << 8), Offset(c, -10, 0), Offset(c, 10, 0));
				Fingers(canvas, MotionEventActions.Move, Offset(c, -90, 0), Offset(c, 90, 0));
				Fingers(canvas, MotionEventActions.Move, Offset(c, -95, 0), Offset(c, 95, 0));
				Fingers(canvas, MotionEventActions.PointerUp | (MotionEventActions)(1 << 8), Offset(c, -95, 0), Offset(c, 95, 0));
				Fingers(canvas, MotionEventActions.Up, Offset(c, -95, 0));
				// First move: fingers at -90 and +90 are 180 apart, and the first Moved report has
				// both distances at 180; the next move to ±95 reports 180 then 190.
				Assert.Equal(Tuple.Create(FNGestureState.Moved, 180f, 180f), pinches[0]);
				Assert.Contains(Tuple.Create(FNGestureState.Moved, 180f, 190f), pinches);
				Assert.Equal(FNGestureState.Ended, pinches[pinches.Count - 1].Item1);

				// press-and-tap: one finger held on the control while a second taps it; a tap off the control is none
				var pressArea = App.Add(new FNControl(canvas, "pressArea"), new Rectangle(420, 260, 200, 100));
				var pressTaps = new List<Point>();
				FNPressAndTapGestureRecognizer pressAndTap = null;
				pressAndTap = new FNPressAndTapGestureRecognizer(pressArea, (s, e) => pressTaps.Add(pressAndTap.CurrentLocation));
				c = App.Center(pressArea);
				// The area is 200 by 100 around c: a tap at +60 in X lands inside it, and +80 in Y
				// lands below it, so only the first tap is recorded.
				foreach (var tap in new[] { Offset(c, 60, 0), Offset(c, 0, 80) })
				{
					Fingers(canvas, MotionEventActions.Down, Offset(c, -60, 0));
					Fingers(canvas, MotionEventActions.PointerDown | (MotionEventActions)(1 << 8), Offset(c, -60, 0), tap);
					Fingers(canvas, MotionEventActions.PointerUp | (MotionEventActions)(1 << 8), Offset(c, -60, 0), tap);
					Fingers(canvas, MotionEventActions.Up, Offset(c, -60, 0));
				}
				Assert.Equal(new[] { Offset(c, 60, 0) }, pressTaps);
				// StartLocation stays at the held finger's point once the gesture has ended.
				Assert.Equal((FNGestureState.Ended, Offset(c, -60, 0)), (pressAndTap.State, pressAndTap.StartLocation));

				// double tap: DoubleTapped, not Tapped, and the control sees a DoubleTap input
				var target = App.Add(new FNControl(canvas, "doubleTarget"), new Rectangle(20, 120, 120, 80));
				int singles = 0, doubles = 0;
				var actions = new List<FNInputAction>();
				target.Tapped += (s, e) => singles++;
				target.DoubleTapped += (s, e) => doubles++;
				target.TouchInput += (s, e) => actions.Add(e.TouchInput.Action);
				c = App.Center(target);
				// By App's clock the first Down is at t, its Up at t+50, the second Down at t+150
				// and its Up at t+200; the clock then jumps 1000 ms and the looper runs 600 ms
				// before the counts are read.
				App.Touch(MotionEventActions.Down, c.X, c.Y, 50);
				App.Touch(MotionEventActions.Up, c.X, c.Y, 100);
				App.Touch(MotionEventActions.Down, c.X, c.Y, 50);
				App.Touch(MotionEventActions.Up, c.X, c.Y, 1000);
				App.Pump(600);
				Assert.Equal(1, doubles);
				Assert.Equal(0, singles);
				Assert.Contains(FNInputAction.DoubleTap, actions);

				// swipe: a quick move across a control with a swipe recognizer
				var swipeArea = App.Add(new FNControl(canvas, "swipeArea"), new Rectangle(20, 220, 160, 120));
				var directions = new List<FNSwipeDirection>();
				FNSwipeGestureRecognizer swipe = null;
				swipe = new FNSwipeGestureRecognizer(swipeArea, (s, e) => directions.Add(swipe.Direction));
				c = App.Center(swipeArea);
				// Four steps of 30 px every 20 ms, first leftwards over 120 px, then downwards
				// over 80 px; directions are recorded in that order.
				App.Drag(Offset(c, 60, 0), Offset(c, -60, 0), 4);
				App.Drag(Offset(c, 0, -40), Offset(c, 0, 40), 4);
				Assert.Equal(new[] { FNSwipeDirection.Left, FNSwipeDirection.Down }, directions);
			});
		}

		[Fact]
		public void KeysWalkFocusCloseModalsAndOpenMenus()
		{
			App.Run(canvas =>
			{
				var activity = App.Activity;
				// Ctrl+N runs File > New
				App.Key(Keycode.N, MetaKeyStates.CtrlOn | MetaKeyStates.CtrlLeftOn);
				Assert.Equal("New file", activity.Label.Text);
				// The label outlives this test, because App.Run only removes controls; resetting
				// it keeps the "New file" check in InputRulesAndEdgeCases meaningful.
				activity.Label.Text = "Hello from FNCanvas";

				// Tab and Shift+Tab walk the focus controls in order
				var a = App.Add(new FNControl(canvas, "a") { CanFocus = true }, new Rectangle(20, 60, 40, 40));
				var b = App.Add(new FNControl(canvas, "b") { CanFocus = true }, new Rectangle(80, 60, 40, 40));
				var d = App.Add(new FNControl(canvas, "d") { CanFocus = true }, new Rectangle(140, 60, 40, 40));
				// The tap gives a the focus first; Tab then walks a, b, d in the order they were
				// added, and Shift+Tab steps back from d to b.
				App.Tap(App.Center(a));
				Assert.Same(a, canvas.FocusControl);
				App.Key(Keycode.Tab);
				Assert.Same(b, canvas.FocusControl);
				App.Key(Keycode.Tab);
				Assert.Same(d, canvas.FocusControl);
				App.Key(Keycode.Tab, MetaKeyStates.ShiftOn | MetaKeyStates.ShiftLeftOn);
				Assert.Same(b, canvas.FocusControl);

				// a dialog's default focus control takes the focus when it opens, and back closes it
				var dialog = new FNControl(canvas, "dialog") { Size = new Size(200, 120), InputTypes = FNInputType.Key | FNInputType.Tab };
				var first = new FNControl(canvas, "first") { CanFocus = true, Frame = new Rectangle(10, 10, 40, 40) };
				var cancel = new FNButton(canvas, "cancel", "Cancel") { EscapeHandler = true, Frame = new Rectangle(80, 60, 100, 40) };
				var second = new FNControl(canvas, "second") { CanFocus = true, Frame = new Rectangle(60, 10, 40, 40) };
				dialog.Add(first);
				dialog.Add(second);
				dialog.Add(cancel);
				cancel.Tapped += (s, e) => canvas.HideModal(dialog);
				// second comes after first in the dialog, so focus landing on second shows the
				// default focus control taking precedence over order.
				dialog.DefaultFocusControl = second;
				var hidden = new List<FNControl>();
				ModalHiddenEventHandler onHidden = (s, e) => hidden.Add(e.Control);
				canvas.ModalHidden += onHidden;
				canvas.ShowModal(dialog);
				Assert.Same(second, canvas.FocusControl);
				App.Key(Keycode.Back);
				// The handler is detached before the check, so later modals in this test do not
				// add to the list.
				canvas.ModalHidden -= onHidden;
				Assert.Equal(new[] { dialog }, hidden);
				Assert.Null(canvas.ModalControl);

				// Alt+F opens File's popup; "&File" has F as its quick-access letter
				var file = canvas.MenuBar.Items[0];
				// The '&' in "&File" marks F as the quick-access letter.
				Assert.Equal('F', file.QuickAccessChar);
				App.Key(Keycode.F, MetaKeyStates.AltOn | MetaKeyStates.AltLeftOn);
				Assert.NotNull(canvas.MenuBar.SubMenu);
				Assert.True(canvas.MenuBar.SubMenu.Visible);
				Assert.Same(canvas.MenuBar.SubMenu, canvas.ModalControl);
			});
		}

		[Fact]
		public void InputRulesAndEdgeCases()
		{
			App.Run(canvas =>
			{
				// a touch that wanders off before the lift is no tap
				var box = App.Add(new FNControl(canvas, "box"), new Rectangle(20, 60, 120, 80));
				int taps = 0;
				box.Tapped += (s, e) => taps++;
				Point c = App.Center(box);
				// The finger moves 30 px off its start before lifting, while staying inside the
				// 120 px wide box.
				App.Touch(MotionEventActions.Down, c.X, c.Y);
				App.Touch(MotionEventActions.Move, c.X + 30, c.Y);
				App.Touch(MotionEventActions.Up, c.X + 30, c.Y, 500);
				App.Pump(100);
				Assert.Equal(0, taps);

				// with two long-press handlers, removing one leaves the other firing
				int longPresses = 0;
				// The handler that is removed is the same delegate instance that was added, so
				// removal leaves only the counting handler.
				EventHandler other = (s, e) => { };
				box.LongPressed += (s, e) => longPresses++;
				box.LongPressed += other;
				box.LongPressed -= other;
				// The finger stays down with no Up; WaitFor pumps the looper for up to 3000 ms
				// until the long press fires.
				App.Touch(MotionEventActions.Down, c.X, c.Y);
				Assert.True(App.WaitFor(() => longPresses == 1));
				App.Touch(MotionEventActions.Up, c.X, c.Y, 500);

				// a fling stops at the content's edge
				var scroll = App.Add(new FNScrollArea(canvas, "scroll") { ContentSize = new Size(100, 330) }, new Rectangle(200, 60, 200, 300));
				c = App.Center(scroll);
				// Content 330 tall in a 300 px high area allows at most 30 of vertical offset; the
				// 20 px drag plus the fling would pass that and stops at 30, and X stays 0 because
				// the content is narrower than the area.
				App.Drag(c, Offset(c, 0, -20), 2);
				App.Pump(500);
				Assert.Equal(new Point(0, 30), scroll.ContentOffset);

				// a modal keeps menu shortcuts and Alt letters from the app behind it; Escape taps its escape button
				var dialog = new FNControl(canvas, "dialog") { Size = new Size(240, 120), InputTypes = FNInputType.Key | FNInputType.Tab };
				var input = new FNTextInput(canvas, "dialogInput", "") { Frame = new Rectangle(10, 10, 220, 40) };
				var cancel = new FNButton(canvas, "cancel", "Cancel") { EscapeHandler = true, Frame = new Rectangle(10, 70, 100, 40) };
				var ok = new FNButton(canvas, "ok", "OK") { EnterHandler = true, Frame = new Rectangle(120, 70, 100, 40) };
				dialog.Add(cancel);
				dialog.Add(ok);
				dialog.Add(input);
				int cancels = 0, oks = 0;
				cancel.Tapped += (s, e) => cancels++;
				ok.Tapped += (s, e) => oks++;
				canvas.ShowModal(dialog);
				// With the modal up, Ctrl+N and Alt+F must change neither the label nor the modal
				// control.
				App.Key(Keycode.N, MetaKeyStates.CtrlOn | MetaKeyStates.CtrlLeftOn);
				App.Key(Keycode.F, MetaKeyStates.AltOn | MetaKeyStates.AltLeftOn);
				Assert.NotEqual("New file", App.Activity.Label.Text);
				Assert.Same(dialog, canvas.ModalControl);
				// Escape reaches the button marked EscapeHandler, which counts as a tap.
				App.Key(Keycode.Escape);
				Assert.Equal(1, cancels);

				// back first hides the keyboard, then reaches the modal's escape button
				App.Tap(App.Center(input));
				Assert.Same(input, canvas.FocusControl);
				Assert.True(App.WaitFor(() => canvas.SoftInput.Visible));
				// Both back presses report handled: the first only hides the keyboard, so cancels
				// stays 1, and the second taps cancel.
				Assert.True(canvas.HandleBackButtonTapped());
				Assert.Equal(1, cancels);
				Assert.True(App.WaitFor(() => !canvas.SoftInput.Visible));
				Assert.True(canvas.HandleBackButtonTapped());
				Assert.Equal(2, cancels);

				// from a focused single-line input, Enter taps the enter button and Tab moves on
				App.Tap(App.Center(input));
				// Enter taps the EnterHandler button and adds nothing to the single-line input;
				// Tab then moves to cancel, the dialog's first child.
				App.Key(Keycode.Enter);
				Assert.Equal((2, 1, ""), (cancels, oks, input.Text));
				App.Key(Keycode.Tab);
				Assert.Same(cancel, canvas.FocusControl);

				// Invoke on the main thread runs the delegate at once
				Assert.Equal(7, canvas.Invoke(new Func<int>(() => 7)));
			});
		}

		[Fact]
		public void SoftKeyboardShiftsTheCanvasAndItsVisibleRectangles()
		{
			App.Run(canvas =>
			{
				// an input the keyboard would cover: the canvas slides up
				var input = App.Add(new FNTextInput(canvas, "lowInput", ""), new Rectangle(20, 380, 300, 40));
				// Focus and editing are set directly rather than by a tap; WaitFor runs the looper
				// until the slide and the keyboard both show.
				input.HasFocus = true;
				input.Editing = true;
				Assert.True(App.WaitFor(() => canvas.Animating && canvas.SoftInput.Visible));

				// the keyboard shrinks during the slide: the canvas moves down at once and stays there
				canvas.SoftInput.Size = new Size(0, 150);
				int shifted = canvas.RootControl.Y;
				Assert.True(App.WaitFor(() => !canvas.Animating));
				App.Pump(100);
				Assert.Equal(shifted, canvas.RootControl.Y);
				// The input's bottom must sit above the 150 px keyboard, that is within 0 to 330
				// on the 480 px canvas.
				Assert.InRange(canvas.CanvasLocation(input).Y + input.Height, 0, App.Height - 150);

				// the visible rectangle of the shifted input is where it shows on the canvas
				Assert.Equal(new Rectangle(canvas.CanvasLocation(input), input.Size), canvas.VisibleControlRect(input));
			});
		}

		[Fact]
		public void LoggerWritesLevelledLinesAndTimersTickOnTheMainLooper()
		{
			App.Run(canvas =>
			{
				// A fresh name for each run keeps earlier log files from being read.
				string path = Path.Combine(Path.GetTempPath(), "fnlog-" + Guid.NewGuid().ToString("N") + ".txt");
				var level = FNLogger.Level;
				try
				{
					// At Warning the Debug and Info calls write nothing, which leaves two lines,
					// each ending in " - " and the formatted message.
					FNLogger.Level = FNLoggingLevel.Warning;
					FNLogger.Open(path);
					FNLogger.Debug("debug {0}", 1);
					FNLogger.Info("info {0}", 2);
					FNLogger.Warning("warning {0}", 3);
					FNLogger.Error("error {0}", 4);
					FNLogger.Close();
					var lines = File.ReadAllLines(path);
					Assert.Equal(2, lines.Length);
					Assert.EndsWith(" - warning 3", lines[0]);
					Assert.EndsWith(" - error 4", lines[1]);
				}
				finally
				{
					// The logger and its level are static, so both are restored for the tests that
					// follow.
					FNLogger.Close();
					FNLogger.Level = level;
					File.Delete(path);
				}

				var main = Thread.CurrentThread;
				int ticks = 0, shots = 0;
				bool onMain = true;
				// Each tick records whether it ran on the main looper thread; the third argument
				// false makes the second timer fire once.
				var periodic = new FNTimer(0.02, (s, e) => { ticks++; onMain &= Thread.CurrentThread == main; });
				var once = new FNTimer(0.02, (s, e) => shots++, false);
				periodic.Start();
				once.Start();
				Assert.True(App.WaitFor(() => ticks >= 3));
				Assert.True(onMain);
				periodic.Stop();
				// After Stop, 150 ms of pumping must add no ticks.
				int stoppedAt = ticks;
				App.Pump(150);
				Assert.Equal(stoppedAt, ticks);
				Assert.Equal(1, shots);
				Assert.False(once.Enabled);
				Assert.False(periodic.Enabled);
			});
		}

		[Fact]
		public void InvokeFromAnotherThreadRunsOnTheMainLooper()
		{
			App.Run(canvas =>
			{
				var main = Thread.CurrentThread;
				// The test body runs on the main looper thread; from the Task.Run thread
				// InvokeRequired is true.
				Assert.False(canvas.InvokeRequired);
				bool required = false, began = false;
				Thread ranOn = null;
				object sum = null;
				var task = Task.Run(() =>
				{
					required = canvas.InvokeRequired;
					// Invoke blocks the pool thread until the delegate has run on the main thread,
					// which gets to it because the main thread keeps the looper running inside
					// WaitFor.
					sum = canvas.Invoke(new Func<int, int, int>((x, y) => { ranOn = Thread.CurrentThread; return x + y; }), 2, 3);
					// BeginInvoke returns without waiting, so WaitFor also waits for began.
					canvas.BeginInvoke(() => began = Thread.CurrentThread == main);
				});
				Assert.True(App.WaitFor(() => task.IsCompleted && began));
				Assert.True(required);
				Assert.Equal(5, sum);
				Assert.Same(main, ranOn);
			});
		}
	}
}
