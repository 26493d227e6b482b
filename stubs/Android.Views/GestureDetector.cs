// Stand-in for Mono.Android's Android.Views.GestureDetector: turns a MotionEvent stream into down, show press, scroll,
// fling, tap, long press and double-tap calls; delayed calls go through a Handler on the main looper.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Views
{
	public class GestureDetector : Java.Lang.Object
	{
		// Android's ViewConfiguration defaults (ms; distances in dp, velocities in dp/s).
		private const int TapTimeout = 100;
		private const int LongPressTimeout = 500;
		private const int DoubleTapTimeout = 300;
		private const int DoubleTapMinTime = 40;
		private const int VelocityWindow = 100;

		private readonly IOnGestureListener listener;
		private readonly IOnDoubleTapListener doubleTapListener;
		/// <summary>
		/// Delayed calls always go to the main looper, whereas Android's detector built without a
		/// Handler posts to the looper of the thread that creates it.
		/// </summary>
		private readonly Handler handler = new Handler(Looper.MainLooper);
		private readonly Action showPress, longPress, tapConfirm;
		private readonly float touchSlopSquare, doubleTapSlopSquare, minFlingVelocity, maxFlingVelocity;
		// Recent pointer positions (time, id, x, y) for the fling velocity.
		private readonly List<Tuple<long, int, float, float>> moves = new List<Tuple<long, int, float, float>>();

		private MotionEvent currentDown, previousUp;
		private float lastFocusX, lastFocusY, downFocusX, downFocusY;
		private bool stillDown, inLongPress, isDoubleTapping, deferConfirmSingleTap;
		private bool alwaysInTapRegion, alwaysInBiggerTapRegion;

		public GestureDetector(Context context, IOnGestureListener listener)
		{
			this.listener = listener;
			doubleTapListener = listener as IOnDoubleTapListener;
			float density = context.Resources.DisplayMetrics.Density;
			touchSlopSquare = (8 * density) * (8 * density);
			doubleTapSlopSquare = (100 * density) * (100 * density);
			minFlingVelocity = 50 * density;
			maxFlingVelocity = 8000 * density;
			IsLongpressEnabled = true;
			showPress = () => listener.OnShowPress(currentDown);
			longPress = () =>
			{
				handler.RemoveCallbacks(tapConfirm);
				deferConfirmSingleTap = false;
				inLongPress = true;
				listener.OnLongPress(currentDown);
			};
			tapConfirm = () =>
			{
				if (stillDown)
					deferConfirmSingleTap = true;
				else
					doubleTapListener?.OnSingleTapConfirmed(currentDown);
			};
		}

		public bool IsLongpressEnabled { get; set; }

		public virtual bool OnTouchEvent(MotionEvent ev)
		{
			var action = ev.ActionMasked;
			if (action == MotionEventActions.Down)
				moves.Clear();
			for (int i = 0; i < ev.PointerCount; i++)
				moves.Add(Tuple.Create(ev.EventTime, ev.GetPointerId(i), ev.GetX(i), ev.GetY(i)));
			moves.RemoveAll(m => ev.EventTime - m.Item1 > VelocityWindow);

			// The focus is the mean of the pointers that stay down.
			int skip = (action == MotionEventActions.PointerUp) ? ev.ActionIndex : -1;
			float sumX = 0, sumY = 0;
			for (int i = 0; i < ev.PointerCount; i++)
			{
				if (i != skip)
				{
					sumX += ev.GetX(i);
					sumY += ev.GetY(i);
				}
			}
			int count = (skip >= 0) ? ev.PointerCount - 1 : ev.PointerCount;
			float focusX = sumX / count, focusY = sumY / count;

			bool handled = false;
			switch (action)
			{
				case MotionEventActions.PointerDown:
					downFocusX = lastFocusX = focusX;
					downFocusY = lastFocusY = focusY;
					CancelTaps();
					break;

				// This only moves the focus, whereas Android also clears its velocity tracker here
				// when the lifted pointer was moving against one that stays down.
				case MotionEventActions.PointerUp:
					downFocusX = lastFocusX = focusX;
					downFocusY = lastFocusY = focusY;
					break;

				case MotionEventActions.Down:
					if (doubleTapListener != null)
					{
						// A second down while the first tap still waits for its confirmation may be a double tap.
						bool hadTap = handler.HasCallbacks(tapConfirm);
						handler.RemoveCallbacks(tapConfirm);
						if (hadTap && currentDown != null && previousUp != null && IsConsideredDoubleTap(currentDown, previousUp, ev))
						{
							isDoubleTapping = true;
							handled |= doubleTapListener.OnDoubleTap(currentDown);
							handled |= doubleTapListener.OnDoubleTapEvent(ev);
						}
						else
						{
							handler.PostDelayed(tapConfirm, DoubleTapTimeout);
						}
					}
					downFocusX = lastFocusX = focusX;
					downFocusY = lastFocusY = focusY;
					currentDown = MotionEvent.Obtain(ev);
					alwaysInTapRegion = alwaysInBiggerTapRegion = true;
					stillDown = true;
					inLongPress = deferConfirmSingleTap = false;
					handler.RemoveCallbacks(longPress);
					if (IsLongpressEnabled)
						handler.PostDelayed(longPress, TapTimeout + LongPressTimeout);
					handler.RemoveCallbacks(showPress);
					handler.PostDelayed(showPress, TapTimeout);
					handled |= listener.OnDown(ev);
					break;

				case MotionEventActions.Move:
					if (inLongPress)
						break;
					float scrollX = lastFocusX - focusX, scrollY = lastFocusY - focusY;
					if (isDoubleTapping)
					{
						handled |= doubleTapListener.OnDoubleTapEvent(ev);
					}
					else if (alwaysInTapRegion)
					{
						float dx = focusX - downFocusX, dy = focusY - downFocusY, distance = dx * dx + dy * dy;
						if (distance > touchSlopSquare)
						{
							handled = listener.OnScroll(currentDown, ev, scrollX, scrollY);
							lastFocusX = focusX;
							lastFocusY = focusY;
							alwaysInTapRegion = false;
							handler.RemoveCallbacks(tapConfirm);
							handler.RemoveCallbacks(showPress);
							handler.RemoveCallbacks(longPress);
						}
						if (distance > doubleTapSlopSquare)
							alwaysInBiggerTapRegion = false;
					}
					else if (Math.Abs(scrollX) >= 1 || Math.Abs(scrollY) >= 1)
					{
						handled = listener.OnScroll(currentDown, ev, scrollX, scrollY);
						lastFocusX = focusX;
						lastFocusY = focusY;
					}
					break;

				case MotionEventActions.Up:
					stillDown = false;
					var currentUp = MotionEvent.Obtain(ev);
					if (isDoubleTapping)
					{
						handled |= doubleTapListener.OnDoubleTapEvent(ev);
					}
					else if (inLongPress)
					{
						handler.RemoveCallbacks(tapConfirm);
						inLongPress = false;
					}
					else if (alwaysInTapRegion)
					{
						handled = listener.OnSingleTapUp(ev);
						if (deferConfirmSingleTap && doubleTapListener != null)
							doubleTapListener.OnSingleTapConfirmed(ev);
					}
					else
					{
						float velocityX, velocityY;
						Velocity(ev.GetPointerId(0), out velocityX, out velocityY);
						if (Math.Abs(velocityX) > minFlingVelocity || Math.Abs(velocityY) > minFlingVelocity)
							handled = listener.OnFling(currentDown, ev, velocityX, velocityY);
					}
					previousUp = currentUp;
					isDoubleTapping = deferConfirmSingleTap = false;
					handler.RemoveCallbacks(showPress);
					handler.RemoveCallbacks(longPress);
					break;

				case MotionEventActions.Cancel:
					handler.RemoveCallbacks(tapConfirm);
					CancelTaps();
					stillDown = false;
					break;
			}
			return handled;
		}

		private void CancelTaps()
		{
			handler.RemoveCallbacks(showPress);
			handler.RemoveCallbacks(longPress);
			handler.RemoveCallbacks(tapConfirm);
			isDoubleTapping = alwaysInTapRegion = alwaysInBiggerTapRegion = false;
			deferConfirmSingleTap = inLongPress = false;
		}

		private bool IsConsideredDoubleTap(MotionEvent firstDown, MotionEvent firstUp, MotionEvent secondDown)
		{
			if (!alwaysInBiggerTapRegion)
				return false;
			long delta = secondDown.EventTime - firstUp.EventTime;
			if (delta > DoubleTapTimeout || delta < DoubleTapMinTime)
				return false;
			float dx = firstDown.GetX() - secondDown.GetX(), dy = firstDown.GetY() - secondDown.GetY();
			return dx * dx + dy * dy < doubleTapSlopSquare;
		}

		/// <summary>The pointer's speed in px/s over its moves of the last 100 ms, capped at the maximum fling speed.</summary>
		private void Velocity(int pointerId, out float velocityX, out float velocityY)
		{
			// The velocity is the straight change between the first and last samples of the
			// pointer in the window, whereas Android's VelocityTracker estimates it from all the
			// samples, not just the two ends. With x going from 100 to 300 px over 50 ms, it gives
			// 4000 px/s, before the cap.
			var recent = moves.FindAll(m => m.Item2 == pointerId);
			velocityX = velocityY = 0;
			if (recent.Count > 1 && recent[recent.Count - 1].Item1 > recent[0].Item1)
			{
				float seconds = (recent[recent.Count - 1].Item1 - recent[0].Item1) / 1000f;
				velocityX = Math.Max(-maxFlingVelocity, Math.Min(maxFlingVelocity, (recent[recent.Count - 1].Item3 - recent[0].Item3) / seconds));
				velocityY = Math.Max(-maxFlingVelocity, Math.Min(maxFlingVelocity, (recent[recent.Count - 1].Item4 - recent[0].Item4) / seconds));
			}
		}

		public interface IOnGestureListener : IJavaObject
		{
			bool OnDown(MotionEvent e);
			bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
			void OnLongPress(MotionEvent e);
			bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
			void OnShowPress(MotionEvent e);
			bool OnSingleTapUp(MotionEvent e);
		}

		public interface IOnDoubleTapListener : IJavaObject
		{
			bool OnDoubleTap(MotionEvent e);
			bool OnDoubleTapEvent(MotionEvent e);
			bool OnSingleTapConfirmed(MotionEvent e);
		}
	}
}
