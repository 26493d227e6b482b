// Stand-in for Mono.Android's Android.Views.ScaleGestureDetector: turns two or more pointers moving apart or together
// into scale begin / scale / end calls with the focus point and the span between the pointers.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
	/// <summary>
	/// Turns a touch stream into scale begin, scale and end calls on the listener, tracking the
	/// focus and span of the pointers that stay down. This stub fixes the start slop at 16 dp and
	/// the minimum span at 27 mm from the display density, while Android reads both from the
	/// device's configuration.
	/// </summary>
	public class ScaleGestureDetector : Java.Lang.Object
	{
		private readonly IOnScaleGestureListener listener;
		private readonly float spanSlop, minSpan;
		private float initialSpan;
		private bool inProgress;

		public ScaleGestureDetector(Context context, IOnScaleGestureListener listener)
		{
			this.listener = listener;
			var metrics = context.Resources.DisplayMetrics;
			spanSlop = 2 * 8 * metrics.Density;
			// Android's minimum span: 27 mm.
			minSpan = 27 / 25.4f * 160 * metrics.Density;
			QuickScaleEnabled = true;
		}

		/// <summary>Kept only: the double-tap-and-drag scale is not played by this stand-in.</summary>
		public virtual bool QuickScaleEnabled { get; set; }

		public virtual float FocusX { get; private set; }
		public virtual float FocusY { get; private set; }
		public virtual float CurrentSpan { get; private set; }
		public virtual float PreviousSpan { get; private set; }

		public virtual float ScaleFactor
		{
			get { return (PreviousSpan > 0) ? CurrentSpan / PreviousSpan : 1; }
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			var action = e.ActionMasked;
			bool streamComplete = action == MotionEventActions.Up || action == MotionEventActions.Cancel;
			if (action == MotionEventActions.Down || streamComplete)
			{
				if (inProgress)
				{
					listener.OnScaleEnd(this);
					inProgress = false;
				}
				initialSpan = 0;
				if (streamComplete)
					return true;
			}

			// Focus and span of the pointers that stay down; the span is twice the mean distance to the focus.
			bool configChanged = action == MotionEventActions.Down || action == MotionEventActions.PointerDown || action == MotionEventActions.PointerUp;
			int skip = (action == MotionEventActions.PointerUp) ? e.ActionIndex : -1;
			int count = (skip >= 0) ? e.PointerCount - 1 : e.PointerCount;
			float sumX = 0, sumY = 0, devX = 0, devY = 0;
			for (int i = 0; i < e.PointerCount; i++)
			{
				if (i != skip)
				{
					sumX += e.GetX(i);
					sumY += e.GetY(i);
				}
			}
			float focusX = sumX / count, focusY = sumY / count;
			for (int i = 0; i < e.PointerCount; i++)
			{
				if (i != skip)
				{
					devX += Math.Abs(e.GetX(i) - focusX);
					devY += Math.Abs(e.GetY(i) - focusY);
				}
			}
			float spanX = devX / count * 2, spanY = devY / count * 2;
			float span = (float)Math.Sqrt(spanX * spanX + spanY * spanY);

			bool wasInProgress = inProgress;
			FocusX = focusX;
			FocusY = focusY;
			if (inProgress && (span < minSpan || configChanged))
			{
				listener.OnScaleEnd(this);
				inProgress = false;
				initialSpan = span;
			}
			if (configChanged)
				initialSpan = PreviousSpan = CurrentSpan = span;
			if (!inProgress && span >= minSpan && (wasInProgress || Math.Abs(span - initialSpan) > spanSlop))
			{
				PreviousSpan = CurrentSpan = span;
				inProgress = listener.OnScaleBegin(this);
			}
			if (action == MotionEventActions.Move)
			{
				CurrentSpan = span;
				if (inProgress && listener.OnScale(this))
					PreviousSpan = CurrentSpan;
			}
			return true;
		}

		public interface IOnScaleGestureListener : IJavaObject
		{
			bool OnScale(ScaleGestureDetector detector);
			bool OnScaleBegin(ScaleGestureDetector detector);
			void OnScaleEnd(ScaleGestureDetector detector);
		}
	}
}
