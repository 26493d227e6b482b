// Stand-in for Xamarin OpenTK-1.0's AndroidGameView: the view's surface is an OpenTK 2.0 GameWindow; frames, window input and GL run on the main looper.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Android.Content;
using Android.OS;
using Android.Views;
using OpenTK.Graphics;
using OpenTK.Input;
using Activity = Android.App.Activity;
using Application = Android.App.Application;
using Format = Android.Graphics.Format;

namespace OpenTK.Platform.Android
{
	public class AndroidGameView : GameViewBase
	{
		private const int EventPumpMillis = 10;

		private static readonly Dictionary<Key, Keycode> keycodes = new Dictionary<Key, Keycode>
		{
			{ Key.Space, Keycode.Space }, { Key.Enter, Keycode.Enter }, { Key.KeypadEnter, Keycode.NumpadEnter }, { Key.Tab, Keycode.Tab },
			{ Key.BackSpace, Keycode.Del }, { Key.Delete, Keycode.ForwardDel }, { Key.Escape, Keycode.Escape }, { Key.Insert, Keycode.Insert },
			{ Key.Up, Keycode.DpadUp }, { Key.Down, Keycode.DpadDown }, { Key.Left, Keycode.DpadLeft }, { Key.Right, Keycode.DpadRight },
			{ Key.Home, Keycode.MoveHome }, { Key.End, Keycode.MoveEnd }, { Key.PageUp, Keycode.PageUp }, { Key.PageDown, Keycode.PageDown },
			{ Key.ShiftLeft, Keycode.ShiftLeft }, { Key.ShiftRight, Keycode.ShiftRight }, { Key.ControlLeft, Keycode.CtrlLeft },
			{ Key.ControlRight, Keycode.CtrlRight }, { Key.AltLeft, Keycode.AltLeft }, { Key.AltRight, Keycode.AltRight },
			{ Key.CapsLock, Keycode.CapsLock }, { Key.Menu, Keycode.Menu }, { Key.Comma, Keycode.Comma }, { Key.Period, Keycode.Period },
			{ Key.Minus, Keycode.Minus }, { Key.Plus, Keycode.Equals }, { Key.BracketLeft, Keycode.LeftBracket },
			{ Key.BracketRight, Keycode.RightBracket }, { Key.BackSlash, Keycode.Backslash }, { Key.Semicolon, Keycode.Semicolon },
			{ Key.Quote, Keycode.Apostrophe }, { Key.Slash, Keycode.Slash }, { Key.Tilde, Keycode.Grave },
			{ Key.KeypadDivide, Keycode.NumpadDivide }, { Key.KeypadMultiply, Keycode.NumpadMultiply },
			{ Key.KeypadSubtract, Keycode.NumpadSubtract }, { Key.KeypadAdd, Keycode.NumpadAdd }, { Key.KeypadDecimal, Keycode.NumpadDot }
		};

		private readonly Handler handler = new Handler(Looper.MainLooper);
		private GameWindow window;
		private AndroidGraphicsContext context;
		private Size size;
		private double framePeriod = 1000.0 / 60;
		private int loop;
		private bool running, paused, mouseDown;
		private long lastFrame, touchDownTime, keyDownTime;
		private int keyRepeat;

		static AndroidGameView()
		{
			// OpenTK 2.0 names the X libraries the Mono way (dllmap in OpenTK.dll.config); .NET needs their sonames.
			NativeLibrary.SetDllImportResolver(typeof(GameWindow).Assembly, (name, assembly, path) =>
			{
				IntPtr lib;
				string soname = (name == "libX11") ? "libX11.so.6" : (name == "libXi") ? "libXi.so.6" : null;
				return (soname != null && NativeLibrary.TryLoad(soname, out lib)) ? lib : IntPtr.Zero;
			});
		}

		public AndroidGameView(Context context)
			: base(context)
		{
		}

		/// <summary>Stand-in switch, not Xamarin API: whether the GL window is shown on the X display (tests keep it hidden).</summary>
		public static bool WindowVisible { get; set; }

		public GraphicsMode GraphicsMode { get; set; }
		public Format SurfaceFormat { get; set; }
		public GLVersion ContextRenderingApi { get; set; } = GLVersion.ES1;

		public override Size Size
		{
			get { return size; }
			set
			{
				if (size != value)
				{
					size = value;
					if (window != null)
					{
						window.ClientSize = value;
						OnResize(EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>Opens the GL window at the display's size and makes its context current.</summary>
		protected virtual void CreateFrameBuffer()
		{
			var metrics = Application.Context.Resources.DisplayMetrics;
			size = new Size(metrics.WidthPixels, metrics.HeightPixels);
			window = new GameWindow(size.Width, size.Height, GraphicsMode ?? GraphicsMode.Default, Context.PackageName,
				GameWindowFlags.FixedWindow, DisplayDevice.Default, (int)ContextRenderingApi, 0, GraphicsContextFlags.Default);
			window.Visible = WindowVisible;
			// Mouse input stands in for the touch screen: a left-button press, drag and release
			// become Down, Move and Up motion events on this view, whereas Xamarin's view gets its
			// touches from Android's input system. mouseDown keeps plain mouse moves and the other
			// buttons from sending anything.
			window.MouseDown += (s, e) => { if (e.Button == MouseButton.Left) { mouseDown = true; SendTouch(MotionEventActions.Down, e.X, e.Y); } };
			window.MouseMove += (s, e) => { if (mouseDown) SendTouch(MotionEventActions.Move, e.X, e.Y); };
			window.MouseUp += (s, e) => { if (e.Button == MouseButton.Left && mouseDown) { mouseDown = false; SendTouch(MotionEventActions.Up, e.X, e.Y); } };
			window.KeyDown += (s, e) => SendKey(KeyEventActions.Down, e);
			window.KeyUp += (s, e) => SendKey(KeyEventActions.Up, e);
			// Xamarin's view has no window of its own to close. Here the X window's close is
			// cancelled and CloseWindow is posted, which tears the surface down and finishes the
			// activity.
			window.Closing += (s, e) =>
			{
				if (s == window)
				{
					e.Cancel = true;
					handler.Post(CloseWindow);
				}
			};
			window.MakeCurrent();
			GraphicsContext = context = new AndroidGraphicsContext(window.Context);
		}

		protected virtual void OnContextLost(EventArgs e)
		{
		}

		public override void MakeCurrent()
		{
			window?.MakeCurrent();
		}

		public override void SwapBuffers()
		{
			window?.SwapBuffers();
		}

		public override void Run()
		{
			Run(60);
		}

		/// <summary>Calls OnRenderFrame on the main looper at this rate until Stop or Pause.</summary>
		public override void Run(double updatesPerSecond)
		{
			framePeriod = 1000.0 / ((updatesPerSecond > 0) ? updatesPerSecond : 60);
			paused = false;
			if (!running)
				StartLoop();
		}

		public void Stop()
		{
			running = false;
			paused = false;
		}

		public virtual void Pause()
		{
			if (running)
			{
				running = false;
				paused = true;
			}
		}

		public virtual void Resume()
		{
			if (paused)
			{
				paused = false;
				StartLoop();
			}
		}

		private void StartLoop()
		{
			running = true;
			int generation = ++loop;
			long now = SystemClock.UptimeMillis();
			lastFrame = now - (long)framePeriod;
			handler.Post(() => RenderFrame(generation, now));
		}

		private void RenderFrame(int generation, double due)
		{
			if (!running || generation != loop)
				return;
			long now = SystemClock.UptimeMillis();
			if (window != null)
			{
				MakeCurrent();
				OnRenderFrame(new FrameEventArgs(Math.Max(now - lastFrame, 1) / 1000.0));
			}
			lastFrame = now;
			// Keeps the cadence; a late frame makes the next one due at once rather than in the past.
			double next = Math.Max(due + framePeriod, SystemClock.UptimeMillis());
			handler.PostDelayed(() => RenderFrame(generation, next), (long)(next - SystemClock.UptimeMillis()));
		}

		// The surface exists while the view is in a window: made on the main looper after attaching, gone on detaching.
		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();
			handler.Post(CreateSurface);
		}

		protected override void OnDetachedFromWindow()
		{
			DestroySurface();
			base.OnDetachedFromWindow();
		}

		private void CreateSurface()
		{
			if (!IsAttachedToWindow || window != null)
				return;
			CreateFrameBuffer();
			OnLoad(EventArgs.Empty);
			OnContextSet(EventArgs.Empty);
			OnResize(EventArgs.Empty);
			handler.PostDelayed(PumpEvents, EventPumpMillis);
		}

		private void PumpEvents()
		{
			window?.ProcessEvents();
			if (window != null)
				handler.PostDelayed(PumpEvents, EventPumpMillis);
		}

		private void CloseWindow()
		{
			DestroySurface();
			(Context as Activity)?.Finish();
		}

		private void DestroySurface()
		{
			if (window == null)
				return;
			running = false;
			MakeCurrent();
			OnUnload(EventArgs.Empty);
			ReleaseWindow();
			OnContextLost(EventArgs.Empty);
		}

		private void ReleaseWindow()
		{
			context.Dispose();
			GraphicsContext = context = null;
			var closing = window;
			window = null;
			closing.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			running = false;
			if (disposing && window != null)
				ReleaseWindow();
			base.Dispose(disposing);
		}

		private void SendTouch(MotionEventActions action, int x, int y)
		{
			long now = SystemClock.UptimeMillis();
			if (action == MotionEventActions.Down)
				touchDownTime = now;
			OnTouchEvent(MotionEvent.Obtain(touchDownTime, now, action, x, y, MetaKeyStates.None));
		}

		/// <summary>
		/// Keys also come from the X window rather than from Android. An OpenTK key that ToKeycode
		/// cannot map is dropped, and a repeat keeps the first press's down time while its repeat
		/// count grows, for example 0, 1, 2.
		/// </summary>
		private void SendKey(KeyEventActions action, KeyboardKeyEventArgs e)
		{
			var code = ToKeycode(e.Key);
			if (code == Keycode.Unknown)
				return;
			long now = SystemClock.UptimeMillis();
			if (action == KeyEventActions.Down)
			{
				keyRepeat = e.IsRepeat ? keyRepeat + 1 : 0;
				if (keyRepeat == 0)
					keyDownTime = now;
			}
			// The window's own modifier state is not always reported, so held modifier keys are tracked too.
			var held = MetaOf(code);
			if (held != MetaKeyStates.None)
				heldMeta = (action == KeyEventActions.Down) ? heldMeta | held : heldMeta & ~held;
			var meta = heldMeta | (e.Shift ? MetaKeyStates.ShiftOn | MetaKeyStates.ShiftLeftOn : MetaKeyStates.None)
				| (e.Alt ? MetaKeyStates.AltOn | MetaKeyStates.AltLeftOn : MetaKeyStates.None)
				| (e.Control ? MetaKeyStates.CtrlOn | MetaKeyStates.CtrlLeftOn : MetaKeyStates.None);
			var ev = new KeyEvent(keyDownTime, now, action, code, (action == KeyEventActions.Down) ? keyRepeat : 0, meta);
			if (!DispatchKeyEventPreIme(ev))
			{
				if (Context is global::Android.App.Activity activity)
					activity.DispatchKeyEvent(ev);
				else
					DispatchKeyEvent(ev);
			}
		}

		private MetaKeyStates heldMeta;

		private static MetaKeyStates MetaOf(Keycode code)
		{
			switch (code)
			{
				case Keycode.ShiftLeft: case Keycode.ShiftRight: return MetaKeyStates.ShiftOn | MetaKeyStates.ShiftLeftOn;
				case Keycode.AltLeft: case Keycode.AltRight: return MetaKeyStates.AltOn | MetaKeyStates.AltLeftOn;
				case Keycode.CtrlLeft: case Keycode.CtrlRight: return MetaKeyStates.CtrlOn | MetaKeyStates.CtrlLeftOn;
				default: return MetaKeyStates.None;
			}
		}

		private static Keycode ToKeycode(Key key)
		{
			if (key >= Key.A && key <= Key.Z)
				return Keycode.A + (key - Key.A);
			if (key >= Key.Number0 && key <= Key.Number9)
				return Keycode.Num0 + (key - Key.Number0);
			if (key >= Key.Keypad0 && key <= Key.Keypad9)
				return Keycode.Numpad0 + (key - Key.Keypad0);
			if (key >= Key.F1 && key <= Key.F12)
				return Keycode.F1 + (key - Key.F1);
			Keycode code;
			return keycodes.TryGetValue(key, out code) ? code : Keycode.Unknown;
		}
	}
}
