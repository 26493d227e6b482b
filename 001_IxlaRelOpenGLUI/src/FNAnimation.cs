using System;
using System.Threading;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// An animation run by FNCanvas.Animate: the canvas advances CurrentTicks and CurrentTime on
	/// each draw tick, calls Begin once, Animate while it runs and End when it has expired; it
	/// drops the animation once complete is set.
	/// </summary>
	public class FNAnimation
	{
		private static int idCounter = 0;

		public int id = Interlocked.Increment(ref idCounter);
		public bool trace = false;
		public bool started = false;
		public bool complete = false;
		public FNAnimationFlags flags;
		/// <summary>
		/// The control being animated, if any (FNCanvas.ControlAnimation looks it up).
		/// </summary>
		public FNControl control;

		protected float duration;
		protected FNAnimationAnimate animate;
		protected FNAnimationBeginEnd begin;
		protected FNAnimationBeginEnd end;

		/// <param name="duration">Seconds.</param>
		/// <param name="animate">Called with the percentage done (0..1) on each tick and with 1 at the end.</param>
		public FNAnimation(float duration, FNControl control, FNAnimationFlags flags, FNAnimationAnimate animate, FNAnimationBeginEnd begin = null, FNAnimationBeginEnd end = null)
		{
			this.duration = duration;
			this.control = control;
			this.flags = flags;
			this.animate = animate;
			this.begin = begin;
			this.end = end;
		}

		public float Duration
		{
			get { return duration; }
		}

		public int TotalTicks { get; set; }

		public int CurrentTicks { get; set; }

		/// <summary>
		/// Seconds since the animation began.
		/// </summary>
		public float CurrentTime { get; set; }

		public float Percent
		{
			get { return duration > 0 ? Math.Min(CurrentTime / duration, 1) : 1; }
		}

		public bool Expired
		{
			get { return CurrentTime >= duration; }
		}

		/// <summary>
		/// Runs once; later calls do nothing.
		/// </summary>
		public virtual void Begin()
		{
			if (!started)
			{
				started = true;
				begin?.Invoke(this);
			}
		}

		public virtual void Animate()
		{
			animate?.Invoke(this, Percent);
		}

		/// <summary>
		/// Brings the animation to its final state and marks it complete; later calls do nothing.
		/// </summary>
		public virtual void End()
		{
			if (!complete)
			{
				complete = true;
				animate?.Invoke(this, 1);
				end?.Invoke(this);
			}
		}
	}
}
