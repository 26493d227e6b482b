using System.Collections.Generic;
using System.Drawing;

using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// This class defines a gesture recognizer that recognizes presses, taps, double-taps,
	/// pans, pinches, and long-presses.
	/// </summary>
	public class FNGestureRecognizer
	{
		private FNControl						control;
		/// <summary>
		/// Starts as Ended, so a new recognizer reads as idle.
		/// </summary>
		private FNGestureState					state = FNGestureState.Ended;
		private Point							startLocation;
		private Point							currLocation;
		private Point							prevLocation;
		public event System.EventHandler		Recognized;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="control">The owning control.</param>
		/// <param name="recognizedHandler">The recognized event handler.</param>
		public FNGestureRecognizer(FNControl control, System.EventHandler recognizedHandler)
		{
			this.control = control;
			this.Recognized += recognizedHandler;
			// Registers itself with the owning control, so callers need not add it again.
			control.Recognizers.Add(this);
		}

		#region Properties

		/// <summary>
		/// The owning control.
		/// </summary>
		/// <value>The control.</value>
		public FNControl									Control							{ get { return this.control; } set { this.control = value; } }

		/// <summary>
		/// The state of the gesture recognizer.
		/// </summary>
		/// <value>The state.</value>
		public FNGestureState								State							{ get { return this.state; } set { this.state = value; } }

		/// <summary>
		/// The starting location of the gesture.
		/// </summary>
		/// <value>The start location.</value>
		public Point										StartLocation					{ get { return this.startLocation; } set { this.startLocation = value; } }

		/// <summary>
		/// The current location of the gesture.
		/// </summary>
		/// <value>The current location.</value>
		public Point										CurrentLocation					{ get { return this.currLocation; } set { this.currLocation = value; } }

		/// <summary>
		/// The previous location of the gesture.
		/// </summary>
		/// <value>The previous location.</value>
		public Point										PreviousLocation				{ get { return this.prevLocation; } set { this.prevLocation = value; } }

		#endregion

		#region Methods

		/// <summary>
		/// Fires the recognized event.
		/// </summary>
		public virtual void FireRecognized()
		{
			// The handler list is copied under the event name, so a null check then a call is
			// enough here on the main thread.
			if (this.Recognized != null)
				this.Recognized(this, System.EventArgs.Empty);
		}

		#endregion
	}

	/// <summary>
	/// A list of FNGestureRecognizer's.
	/// </summary>
	public class FNGestureRecognizerList : List<FNGestureRecognizer>
	{
		/// <summary>
		/// Finds the first pinch gesture recognizer in the list.
		/// </summary>
		/// <returns>The pinch gesture recognizer, or null if none was in the list.</returns>
		public FNPinchGestureRecognizer FindPinch()
		{
			foreach (var recognizer in this)
			{
				var pinch = recognizer as FNPinchGestureRecognizer;
				if (pinch != null)
					return pinch;
			}
			return null;
		}

		/// <summary>
		/// Finds the first pan gesture recognizer in the list.  Optionally, finds the first one
		/// with a specified number of fingers.
		/// </summary>
		/// <returns>The pan gesture recognizer, or null if none was in the list.</returns>
		/// <param name="numFingers">The number of fingers involved in the pan.</param>
		public FNPanGestureRecognizer FindPan(int numFingers = 0)
		{
			foreach (var recognizer in this)
			{
				var pan = recognizer as FNPanGestureRecognizer;
				// A numFingers of zero matches any pan, whatever its pointer count.
				if (pan != null && (numFingers == 0 || pan.PointerCount == numFingers))
					return pan;
			}

			return null;
		}

		/// <summary>
		/// Finds the first swipe gesture recognizer in the list.
		/// </summary>
		/// <returns>The swipe gesture recognizer.</returns>
		public FNSwipeGestureRecognizer FindSwipe()
		{
			foreach (var recognizer in this)
			{
				var swipe = recognizer as FNSwipeGestureRecognizer;
				if (swipe != null)
					return swipe;
			}
			return null;
		}

		/// <summary>
		/// Finds the first press-and-tap gesture recognizer in the list.
		/// </summary>
		/// <returns>The press-and-tap gesture recognizer.</returns>
		public FNPressAndTapGestureRecognizer FindPressAndTap()
		{
			foreach (var recognizer in this)
			{
				var pressAndTap = recognizer as FNPressAndTapGestureRecognizer;
				if (pressAndTap != null)
					return pressAndTap;
			}
			return null;
		}

		/// <summary>
		/// Oveloaded to stop any flings going on.
		/// </summary>
		public new void Clear()
		{
			// Any running fling is stopped before its recognizer leaves the list, so no timer
			// keeps firing for a removed recognizer.
			foreach (var recognizer in this)
			{
				FNPanGestureRecognizer pan = recognizer as FNPanGestureRecognizer;
				if (pan != null)
					pan.StopFling();
			}
			base.Clear();
		}
	}

	/// <summary>
	/// Implementation of a pan gesture recognizer.
	/// </summary>
	public class FNPanGestureRecognizer : FNGestureRecognizer
	{
		/// <summary>
		/// Current fling velocity in pixels per second, lowered on each tick.
		/// </summary>
		private PointF							v0;
		/// <summary>
		/// Fling deceleration, always opposite in sign to the starting velocity; an axis is set to
		/// zero once it stops.
		/// </summary>
		private PointF							a;
		private FNTimer							flingTimer;
		private System.DateTime					flingLastTime;
		private int								pointerCount = 1;
		private bool							removeTouchFocus = true;
		/// <summary>
		/// Deceleration in pixels per second squared per pixel of canvas size. A 1000-pixel-wide
		/// canvas gives 15000 on X.
		/// </summary>
		private const int						ACCELERATION_FACTOR	= 15;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="control">The owning control.</param>
		/// <param name="recognizedHandler">The recognized event handler.</param>
		/// <param name="pointerCount">The number of points.</param>
		/// <param name="removeTouchFocus">If set to <c>true</c>, remove touch focus from the owning control.</param>
		public FNPanGestureRecognizer(FNControl control, System.EventHandler recognizedHandler,
										int pointerCount = 1, bool removeTouchFocus = true) :
										this(control, recognizedHandler, removeTouchFocus)					{ this.pointerCount = pointerCount; }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="control">The owning control.</param>
		/// <param name="recognizedHandler">The recognized event handler.</param>
		/// <param name="removeTouchFocus">If set to <c>true</c>, remove touch focus from the owning control.</param>
		public FNPanGestureRecognizer(FNControl control, System.EventHandler recognizedHandler, bool removeTouchFocus) :
												base(control, recognizedHandler)							{ this.removeTouchFocus = removeTouchFocus; }

		#region Properties

		/// <summary>
		/// The number of points.
		/// </summary>
		/// <value>The pointer count.</value>
		public int											PointerCount						{ get { return this.pointerCount; } }

		/// <summary>
		/// If set to <c>true</c>, remove touch focus from the owning control.
		/// </summary>
		/// <value><c>true</c> to remove touch focus; otherwise, <c>false</c>.</value>
		public bool											RemoveTouchFocus					{ get { return this.removeTouchFocus; } set { this.removeTouchFocus = value; } }

		#endregion

		#region Methods

		/// <summary>
		/// Overridden to stop the fling if running.
		/// </summary>
		public override void FireRecognized()
		{
			// Ticks raised by the fling itself keep the timer going. Any other state means a real
			// touch has taken over, so the fling stops.
			if (this.State != FNGestureState.Flung)
				this.StopFling();

			base.FireRecognized();
		}

		/// <summary>
		/// Starts the fling.
		/// </summary>
		/// <param name="v0">The initial velocity of the fling.</param>
		public void StartFling(PointF v0)
		{
			// Only one fling timer may run, so the old one stops before the new one starts.
			this.StopFling();

			this.State = FNGestureState.Flung;
			this.v0 = v0;
			// The first tick measures its elapsed time from here.
			this.flingLastTime = System.DateTime.Now;
			this.a = CalculateAcceleration(this.Control.Canvas.Size, v0);
			// Ticks at twice the draw interval. The real spacing is measured on each tick, so the
			// rate does not affect how far it moves.
			this.flingTimer = new FNTimer(FNCanvas.DefaultDrawTimerInterval * 2, this.HandleFlingTimer, true);
			this.flingTimer.Start();
		}

		/// <summary>
		/// Stops the fling.
		/// </summary>
		public void StopFling()
		{
			if (this.flingTimer != null)
			{
				this.flingTimer.Stop();
				this.flingTimer = null;
			}
		}

		/// <summary>
		/// Calculates the acceleration of the fling.
		/// </summary>
		/// <returns>The acceleration.</returns>
		/// <param name="canvasSize">Canvas size.</param>
		/// <param name="v">The initial velocity of the fling.</param>
		private static PointF CalculateAcceleration(Size canvasSize, PointF v)
		{
			// Scales with the canvas, so a fling slows to a stop in about the same share of the
			// screen on any device.
			PointF a = new PointF(canvasSize.Width * ACCELERATION_FACTOR, canvasSize.Height * ACCELERATION_FACTOR);
			// The sign is set against the velocity; an axis with no velocity gets no acceleration.
			if (v.X > 0)
				a.X = -a.X;
			else if (v.X == 0)
				a.X = 0;
			if (v.Y > 0)
				a.Y = -a.Y;
			else if (v.Y == 0)
				a.Y = 0;
			return a;
		}

		/// <summary>
		/// Calculates the velocity after a specified time.
		/// </summary>
		/// <returns>The new velocity.</returns>
		/// <param name="v0">The initial velocity.</param>
		/// <param name="a">The acceleration.</param>
		/// <param name="t">The time in seconds.</param>
		private static float CalculateVelocity(float v0, float a, float t)
		{
			// With v0 = 3000, a = -15000 and t = 0.1 the result is 1500.
			return v0 + a * t;
		}

		/// <summary>
		/// Calculates the velocity after a specified time.
		/// </summary>
		/// <returns>The new velocity.</returns>
		/// <param name="v0">The initial velocity.</param>
		/// <param name="a">The acceleration.</param>
		/// <param name="t">The time in seconds.</param>
		private static PointF CalculateVelocity(PointF v0, PointF a, float t)
		{
			return new PointF(CalculateVelocity(v0.X, a.X, t), CalculateVelocity(v0.Y, a.Y, t));
		}

		/// <summary>
		/// Handles the fling timer.
		/// </summary>
		private void HandleFlingTimer(object sender, System.EventArgs e)
		{
			// figure out how long since we were last called
			System.DateTime now = System.DateTime.Now;
			// Measured time is used, not the timer interval, so a late tick moves further instead
			// of slowing the pan.
			float t = (float)(now - this.flingLastTime).TotalSeconds;

			// calculate distance traveled since the last time
			Point delta = new Point((int)(this.v0.X * t), (int)(this.v0.Y * t));

			// if anything changed, fire recognized event
			if (delta.X != 0 || delta.Y != 0)
			{
				this.State = FNGestureState.Flung;
				// Moves relative to the last reported point, so handlers read the step as Current
				// minus Previous.
				this.PreviousLocation = this.CurrentLocation;
				this.CurrentLocation = new Point(this.PreviousLocation.X + delta.X, this.PreviousLocation.Y + delta.Y);
				this.FireRecognized();

				// calculate new velocity
				PointF v = CalculateVelocity(this.v0, this.a, t);

				// if velocity changes from plus to minus or vice versa, stop in that dimension
				if ((v.X < 0) != (this.v0.X < 0))
				{
					// A velocity that crosses zero is pinned at zero with no deceleration, so that
					// axis stays still and does not reverse.
					v.X = 0;
					this.a.X = 0;
				}
				if ((v.Y < 0) != (this.v0.Y < 0))
				{
					v.Y = 0;
					this.a.Y = 0;
				}
				this.v0 = v;
			}

			// else, stop the fling
			else
			{
				// Once a tick moves less than a pixel on both axes, the fling ends with one Ended
				// event. Previous then equals Current, so the final step is zero.
				this.State = FNGestureState.Ended;
				this.PreviousLocation = this.CurrentLocation;
				this.FireRecognized();
				// Stopped after the event. The Ended state already kept FireRecognized from
				// stopping it first.
				this.StopFling();
			}

			// remember time we were last called
			this.flingLastTime = now;
		}
		#endregion
	}

	/// <summary>
	/// Implementation of a pinch gesture recognizer.
	/// </summary>
	public class FNPinchGestureRecognizer : FNGestureRecognizer
	{
		protected float						startZoom;
		protected float						prevDistance;
		protected float						currDistance;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="control">The owning control.</param>
		/// <param name="recognizedHandler">The recognized event handler.</param>
		public FNPinchGestureRecognizer(FNControl control, System.EventHandler recognizedHandler) :
												base(control, recognizedHandler)							{}

		#region Properties

		/// <summary>
		/// The starting zoom when the pinch began.
		/// </summary>
		/// <value>The start zoom.</value>
		public float										StartZoom							{ get { return this.startZoom; } set { this.startZoom = value; } }

		/// <summary>
		/// The previous distance between the two fingers.
		/// </summary>
		/// <value>The previous distance.</value>
		public float										PreviousDistance					{ get { return this.prevDistance; } set { this.prevDistance = value; } }

		/// <summary>
		/// The current distance between the two fingers.
		/// </summary>
		/// <value>The current distance.</value>
		public float										CurrDistance						{ get { return this.currDistance; } set { this.currDistance = value; } }

		#endregion
	}
}
