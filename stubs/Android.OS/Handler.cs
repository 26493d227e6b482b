// Stand-in for Mono.Android's Android.OS.Handler: posts work to a looper's queue, to run in order on that looper's thread.
using System;

namespace Android.OS
{
	public class Handler : Java.Lang.Object
	{
		private readonly Looper looper;

		public Handler(Looper looper)
		{
			this.looper = looper;
		}

		public bool Post(Action action)
		{
			return PostDelayed(action, 0);
		}

		public bool Post(Java.Lang.IRunnable r)
		{
			looper.Enqueue(this, r, r.Run, SystemClock.UptimeMillis());
			return true;
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			looper.Enqueue(this, action, action, SystemClock.UptimeMillis() + Math.Max(0, delayMillis));
			return true;
		}

		public bool HasCallbacks(Action action)
		{
			return looper.Has(this, action);
		}

		public void RemoveCallbacks(Action action)
		{
			looper.Remove(this, action);
		}
	}
}
