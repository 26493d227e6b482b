// Stand-in for Mono.Android's Android.Views.View: a rectangle of the window with layout, state, keys and touches (not drawn).
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Views
{
	public partial class View : Java.Lang.Object
	{
		private int left, top, right, bottom;
		private bool focusableInTouchMode;
		private ViewStates visibility = ViewStates.Visible;
		private ViewGroup.LayoutParams layoutParameters;
		private ViewTreeObserver viewTreeObserver;
		private IOnKeyListener onKeyListener;
		// The window this view is attached to, null while detached.
		internal Window window;

		public View(Context context)
		{
			Context = context;
		}

		public Context Context { get; private set; }

		public Resources Resources
		{
			get { return Context.Resources; }
		}

		public virtual int Id { get; set; }
		public virtual bool Clickable { get; set; }
		public virtual bool Focusable { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public virtual bool Pressed { get; set; }
		public virtual float Alpha { get; set; } = 1f;

		public virtual bool FocusableInTouchMode
		{
			get { return focusableInTouchMode; }
			set
			{
				focusableInTouchMode = value;
				if (value)
					Focusable = true;
			}
		}

		public virtual ViewStates Visibility
		{
			get { return visibility; }
			set
			{
				if (visibility != value)
				{
					visibility = value;
					RequestLayout();
				}
			}
		}

		public virtual ViewGroup.LayoutParams LayoutParameters
		{
			get { return layoutParameters; }
			set
			{
				layoutParameters = value;
				RequestLayout();
			}
		}

		public IViewParent Parent { get; internal set; }

		public View RootView
		{
			get
			{
				var view = this;
				while (view.Parent is View parent)
					view = parent;
				return view;
			}
		}

		public int Width
		{
			get { return right - left; }
		}

		public int Height
		{
			get { return bottom - top; }
		}

		public virtual float GetX()
		{
			return left;
		}

		public virtual float GetY()
		{
			return top;
		}

		public bool IsAttachedToWindow
		{
			get { return window != null; }
		}

		public IBinder WindowToken
		{
			get { return window?.Token; }
		}

		/// <summary>The window's observer while attached, else this view's own.</summary>
		public ViewTreeObserver ViewTreeObserver
		{
			get { return window?.Observer ?? (viewTreeObserver ?? (viewTreeObserver = new ViewTreeObserver())); }
		}

		public virtual void SetBackgroundColor(Android.Graphics.Color color)
		{
			// Views are not drawn on this host; only the GL surface is.
		}

		public virtual void BringToFront()
		{
			(Parent as ViewGroup)?.BringChildToFront(this);
		}

		/// <summary>Takes focus when the view can in touch mode (the host is a touch device).</summary>
		public bool RequestFocus()
		{
			return FocusableInTouchMode && Visibility == ViewStates.Visible;
		}

		public virtual void SetOnKeyListener(IOnKeyListener l)
		{
			onKeyListener = l;
		}

		public virtual void ForceLayout()
		{
			// Every layout pass here lays out the whole window, so there is nothing to mark.
		}

		/// <summary>Schedules a layout pass of the window on the main looper; the global layout listeners run after it.</summary>
		public virtual void RequestLayout()
		{
			window?.ScheduleTraversal();
		}

		public void Layout(int l, int t, int r, int b)
		{
			bool changed = l != left || t != top || r != right || b != bottom;
			left = l;
			top = t;
			right = r;
			bottom = b;
			OnLayout(changed, l, t, r, b);
		}

		protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
		}

		protected virtual void OnAttachedToWindow()
		{
		}

		protected virtual void OnDetachedFromWindow()
		{
		}

		internal virtual void DispatchAttachedToWindow(Window w)
		{
			window = w;
			OnAttachedToWindow();
		}

		internal virtual void DispatchDetachedFromWindow()
		{
			OnDetachedFromWindow();
			window = null;
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			// A clickable view consumes its touches.
			return Clickable;
		}

		/// <summary>Gives the key to the view before the input method sees it.</summary>
		public virtual bool DispatchKeyEventPreIme(KeyEvent e)
		{
			return OnKeyPreIme(e.KeyCode, e);
		}

		/// <summary>Gives the key to the key listener, else to OnKeyDown/OnKeyUp/OnKeyMultiple.</summary>
		public virtual bool DispatchKeyEvent(KeyEvent e)
		{
			if (onKeyListener != null && Enabled && onKeyListener.OnKey(this, e.KeyCode, e))
				return true;
			switch (e.Action)
			{
				case KeyEventActions.Down: return OnKeyDown(e.KeyCode, e);
				case KeyEventActions.Up: return OnKeyUp(e.KeyCode, e);
				default: return OnKeyMultiple(e.KeyCode, e.RepeatCount, e);
			}
		}

		public virtual bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			return false;
		}

		public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			return false;
		}

		public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			return false;
		}

		public virtual bool OnKeyMultiple([GeneratedEnum] Keycode keyCode, int repeatCount, KeyEvent e)
		{
			return false;
		}

		public interface IOnKeyListener : IJavaObject
		{
			bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e);
		}
	}
}
