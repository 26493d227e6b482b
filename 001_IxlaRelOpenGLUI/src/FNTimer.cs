using System;
using System.Threading;

using Android.OS;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Interface to the Android timer facility.
	/// </summary>
	/// <remarks>
	/// The Android drawing model depends on the tick handler executing on the main thread.
	/// Unfortunately, neither a .Net timer nor a Xamarin BCL timer do so.  The Android Handler.Post
	/// method queues the tick handler to execute on the main thread.
	/// </remarks>
	public class FNTimer : FNTimerBase
	{
		/// <summary>
		/// Null until the first Start and again after Stop, so a Start after Stop builds a new
		/// timer.
		/// </summary>
		private Timer	timer = null;

		/// <summary>
		/// Constructor in which periodic defaults to true.
		/// </summary>
		/// <param name="interval">The number of seconds between calls to tickHandler.</param>
		/// <param name="tickHandler">The delegate to call when the interval has expired.</param>
		/// <param name="periodic">True for a repeating timer, false for a one-shot.</param>
		public FNTimer(double interval, EventHandler tickHandler, bool periodic = true) :
																	base(interval, tickHandler, periodic)								{}

		/// <summary>
		/// Overridden to start the timer.
		/// </summary>
		public override void Start()
		{
			// The base runs first so its state is set before any tick can arrive.
			base.Start();
			if (this.timer == null)
				this.timer = new Timer(this.HandleTimerTick, null, Timeout.Infinite, Timeout.Infinite);
			// The interval is in seconds and the timer takes milliseconds; 0.05 s becomes a due
			// time of 50. A one-shot timer gets an infinite period.
			this.timer.Change((int)(this.interval * 1000), this.periodic? (int)(this.interval * 1000) : Timeout.Infinite);
		}

		/// <summary>
		/// Overridden to stop the timer.
		/// </summary>
		public override void Stop()
		{
			if (this.timer != null)
			{
				// Stops the callbacks before Dispose, and clearing the field makes a second Stop
				// do nothing.
				this.timer.Change(Timeout.Infinite, Timeout.Infinite);
				this.timer.Dispose();
				this.timer = null;
			}
			base.Stop();
		}

		/// <summary>
		/// Called when using a .Net timer.  It calls the tick handler
		/// </summary>
		/// <param name="sender">The timer sending the tick.</param>
		/// <remarks>
		/// The tick handler is called on the main thread.
		/// </remarks>
		private void HandleTimerTick(object sender)
		{
			// The .Net timer calls back on a pool thread, so the tick is posted to the main looper
			// where drawing must happen.
			using (Android.OS.Handler handler = new Android.OS.Handler(Looper.MainLooper))
			{
				handler.Post(() =>
					{
						// Read before a one-shot Stop, which may change enabled, so the final tick
						// still fires. A tick posted just before a Stop is dropped when enabled is
						// false.
						var wasEnabled = this.enabled;
						if (!this.periodic)
							this.Stop();
						if (wasEnabled && this.tickHandler != null)
							this.tickHandler(this, EventArgs.Empty);
					});
			}
		}
	}
}
