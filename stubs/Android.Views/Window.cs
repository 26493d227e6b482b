// Stand-in for Mono.Android's Android.Views.Window: an activity's window, a decor view filling the display, laid out on the main looper.
using Android.Content;
using Android.OS;

namespace Android.Views
{
	public class Window : Java.Lang.Object
	{
		private sealed class DecorViewGroup : ViewGroup
		{
			public DecorViewGroup(Context context)
				: base(context)
			{
			}
		}

		private sealed class WindowToken : Java.Lang.Object, IBinder
		{
		}

		private readonly DecorViewGroup decorView;
		private bool traversalScheduled;

		internal Window(Context context)
		{
			decorView = new DecorViewGroup(context);
			decorView.DispatchAttachedToWindow(this);
			ScheduleTraversal();
		}

		internal IBinder Token { get; } = new WindowToken();
		internal ViewTreeObserver Observer { get; } = new ViewTreeObserver();

		public virtual View DecorView
		{
			get { return decorView; }
		}

		public virtual void SetContentView(View view)
		{
			decorView.RemoveAllViews();
			decorView.AddView(view);
		}

		internal void ScheduleTraversal()
		{
			if (!traversalScheduled)
			{
				traversalScheduled = true;
				new Handler(Looper.MainLooper).Post(PerformTraversal);
			}
		}

		/// <summary>Lays the decor view out over the display, then runs the global layout listeners.</summary>
		private void PerformTraversal()
		{
			traversalScheduled = false;
			if (!decorView.IsAttachedToWindow)
				return;
			var metrics = Android.App.Application.Context.Resources.DisplayMetrics;
			decorView.Layout(0, 0, metrics.WidthPixels, metrics.HeightPixels);
			Observer.DispatchOnGlobalLayout();
		}

		internal void Destroy()
		{
			decorView.DispatchDetachedFromWindow();
		}
	}
}
