using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Example;
using IxlaRel.OpenGL.UI;
using IxlaRel.OpenGL.UI.Controls;
using ES20 = OpenTK.Graphics.ES20;

namespace Tests.UI
{
	/// <summary>
	/// Test helper: starts the example app once, on a main thread of its own, with the example's launcher
	/// lines; each test runs its steps on that thread and plays touches and keys into the canvas.
	/// </summary>
	public static class App
	{
		public const int Width = 640, Height = 480;

		private static MainActivity activity;
		private static long clock = 1000000;

		private static readonly object startLock = new object();

		/// <summary>Starts the app once (not in a static constructor: the main thread sets this class's fields).</summary>
		private static void Start()
		{
			lock (startLock)
			{
				if (activity == null)
					Launch();
			}
		}

		private static void Launch()
		{
			// Timers call back on pool threads while the test runner's threads wait; enough threads keep them on time.
			ThreadPool.SetMinThreads(16, 16);
			var started = new ManualResetEventSlim();
			Exception error = null;
			var thread = new Thread(() =>
			{
				try
				{
					var metrics = Application.Context.Resources.DisplayMetrics;
					metrics.WidthPixels = Width;
					metrics.HeightPixels = Height;
					Looper.PrepareMainLooper();
					bool ready = false;
					FNCanvas.CanvasReady += (s, e) => ready = true;
					activity = new MainActivity();
					activity.PerformCreate(null);
					activity.PerformResume();
					if (!Looper.MainLooper.RunUntil(() => ready, 20000))
						throw new TimeoutException("CanvasReady did not fire");
				}
				catch (Exception e)
				{
					error = e;
				}
				started.Set();
				Looper.Loop();
			}) { IsBackground = true, Name = "main" };
			thread.Start();
			started.Wait();
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		public static MainActivity Activity => activity;
		public static FNCanvas Canvas => activity.Canvas;

		/// <summary>Runs a test's steps on the main thread; the test's controls are removed afterwards.</summary>
		public static void Run(Action<FNCanvas> steps)
		{
			Start();
			Exception error = null;
			var done = new ManualResetEventSlim();
			new Handler(Looper.MainLooper).Post(() =>
			{
				int count = Canvas.ClientControl.Controls.Count;
				try
				{
					steps(Canvas);
				}
				catch (Exception e)
				{
					error = e;
				}
				finally
				{
					Canvas.HideAllModals();
					Canvas.CompleteAllAnimations();
					Canvas.FocusControl = null;
					while (Canvas.ClientControl.Controls.Count > count)
						Canvas.Remove(Canvas.ClientControl.Controls[count]);
					Pump(50);
					done.Set();
				}
			});
			done.Wait();
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		/// <summary>Lets the main looper run (frames, timers, posted work) for a while.</summary>
		public static void Pump(int ms)
		{
			Looper.MainLooper.RunUntil(null, ms);
		}

		public static bool WaitFor(Func<bool> condition, int ms = 3000)
		{
			return Looper.MainLooper.RunUntil(condition, ms);
		}

		/// <summary>Adds a control to the canvas and lays it out.</summary>
		public static T Add<T>(T control, Rectangle frame) where T : FNControl
		{
			control.Frame = frame;
			Canvas.Add(control);
			Canvas.Draw();
			return control;
		}

		/// <summary>One touch event at a time of the test clock (ms), which moves on by <paramref name="after"/>.</summary>
		public static void Touch(MotionEventActions action, float x, float y, int after = 20, FNCanvas canvas = null)
		{
			if (action == MotionEventActions.Down)
				downTime = clock;
			(canvas ?? Canvas).OnTouchEvent(MotionEvent.Obtain(downTime, clock, action, x, y, 0));
			clock += after;
		}

		private static long downTime;

		/// <summary>A tap, then long enough for the single tap to be confirmed.</summary>
		public static void Tap(Point p, FNCanvas canvas = null)
		{
			Touch(MotionEventActions.Down, p.X, p.Y, 50, canvas);
			Touch(MotionEventActions.Up, p.X, p.Y, 1000, canvas);
			Pump(400);
		}

		/// <summary>A drag from one point to another in steps of 20 ms.</summary>
		public static void Drag(Point from, Point to, int steps = 10, bool lift = true)
		{
			Touch(MotionEventActions.Down, from.X, from.Y);
			for (int i = 1; i <= steps; i++)
				Touch(MotionEventActions.Move, from.X + (to.X - from.X) * i / steps, from.Y + (to.Y - from.Y) * i / steps);
			if (lift)
				Touch(MotionEventActions.Up, to.X, to.Y, 1000);
		}

		/// <summary>Presses and releases a key in the activity (the example's by default) as the window would.</summary>
		public static void Key(Keycode code, MetaKeyStates meta = 0, Android.App.Activity activity = null)
		{
			(activity ?? Activity).DispatchKeyEvent(new KeyEvent(clock, clock, KeyEventActions.Down, code, 0, meta));
			(activity ?? Activity).DispatchKeyEvent(new KeyEvent(clock, clock + 10, KeyEventActions.Up, code, 0, meta));
			clock += 20;
		}

		/// <summary>Draws a frame and reads back the colour at a canvas point.</summary>
		public static Color Pixel(int x, int y)
		{
			Canvas.Draw(true);
			Canvas.MakeCurrent();
			byte[] rgba = new byte[4];
			ES20.GL.ReadPixels(x, Canvas.Height - 1 - y, 1, 1, ES20.PixelFormat.Rgba, ES20.PixelType.UnsignedByte, rgba);
			return Color.FromArgb(rgba[3], rgba[0], rgba[1], rgba[2]);
		}

		public static Point Center(FNControl control)
		{
			Point p = Canvas.CanvasLocation(control);
			return new Point(p.X + control.Width / 2, p.Y + control.Height / 2);
		}
	}
}
