using System;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Platform-independent part of FNTimer: the interval, the tick handler, whether the timer
	/// repeats and whether it runs. The platform class does the timing and calls tickHandler.
	/// </summary>
	public abstract class FNTimerBase
	{
		/// <summary>
		/// Seconds between ticks.
		/// </summary>
		protected double interval;
		protected EventHandler tickHandler;
		protected bool periodic;
		protected bool enabled;

		protected FNTimerBase(double interval, EventHandler tickHandler, bool periodic)
		{
			this.interval = interval;
			this.tickHandler = tickHandler;
			this.periodic = periodic;
		}

		public virtual void Start()
		{
			enabled = true;
		}

		public virtual void Stop()
		{
			enabled = false;
		}

		/// <summary>
		/// Whether the timer runs (between Start and Stop, or until a one-shot has ticked).
		/// </summary>
		public bool Enabled
		{
			get { return enabled; }
		}

		/// <summary>
		/// Seconds between ticks; a change applies from the next Start.
		/// </summary>
		public double Interval
		{
			get { return interval; }
			set { interval = value; }
		}
	}
}
