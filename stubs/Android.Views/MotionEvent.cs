// Stand-in for Mono.Android's Android.Views.MotionEvent: one touch event of one or more pointers.
using System.Text;

namespace Android.Views
{
	/// <summary>
	/// Derives straight from Java.Lang.Object in this stub, unlike Android, where MotionEvent is an
	/// InputEvent.
	/// </summary>
	public sealed class MotionEvent : Java.Lang.Object
	{
		private readonly int[] ids;
		private readonly float[] xs;
		private readonly float[] ys;

		private MotionEvent(long downTime, long eventTime, MotionEventActions action, int[] ids, float[] xs, float[] ys)
		{
			DownTime = downTime;
			EventTime = eventTime;
			Action = action;
			this.ids = (int[])ids.Clone();
			this.xs = (float[])xs.Clone();
			this.ys = (float[])ys.Clone();
		}

		/// <summary>
		/// The metaState argument is ignored in this stub, unlike Android, which keeps it for
		/// GetMetaState.
		/// </summary>
		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
		{
			return new MotionEvent(downTime, eventTime, action, new[] { 0 }, new[] { x }, new[] { y });
		}

		/// <summary>
		/// Stand-in factory (Android's takes PointerProperties/PointerCoords): an event of several pointers.
		/// For PointerDown/PointerUp the action carries the pointer's index: action | (index &lt;&lt; 8).
		/// </summary>
		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, int[] pointerIds, float[] x, float[] y)
		{
			return new MotionEvent(downTime, eventTime, action, pointerIds, x, y);
		}

		public static MotionEvent Obtain(MotionEvent other)
		{
			return new MotionEvent(other.DownTime, other.EventTime, other.Action, other.ids, other.xs, other.ys);
		}

		public long DownTime { get; private set; }
		public long EventTime { get; private set; }
		public MotionEventActions Action { get; private set; }

		public MotionEventActions ActionMasked
		{
			get { return Action & MotionEventActions.Mask; }
		}

		public int ActionIndex
		{
			get { return ((int)Action & (int)MotionEventActions.PointerIndexMask) >> (int)MotionEventActions.PointerIndexShift; }
		}

		public int PointerCount
		{
			get { return ids.Length; }
		}

		public int GetPointerId(int pointerIndex)
		{
			CheckIndex(pointerIndex);
			return ids[pointerIndex];
		}

		public int FindPointerIndex(int pointerId)
		{
			return System.Array.IndexOf(ids, pointerId);
		}

		public float GetX()
		{
			return xs[0];
		}

		public float GetY()
		{
			return ys[0];
		}

		public float GetX(int pointerIndex)
		{
			CheckIndex(pointerIndex);
			return xs[pointerIndex];
		}

		public float GetY(int pointerIndex)
		{
			CheckIndex(pointerIndex);
			return ys[pointerIndex];
		}

		private void CheckIndex(int pointerIndex)
		{
			if (pointerIndex < 0 || pointerIndex >= ids.Length)
				throw new Java.Lang.IllegalArgumentException("pointerIndex out of range");
		}

		public override string ToString()
		{
			var sb = new StringBuilder("MotionEvent { action=" + ActionMasked + ", actionIndex=" + ActionIndex);
			for (int i = 0; i < ids.Length; i++)
				sb.Append(", id[" + i + "]=" + ids[i] + ", x[" + i + "]=" + xs[i] + ", y[" + i + "]=" + ys[i]);
			return sb.Append(", pointerCount=" + ids.Length + ", eventTime=" + EventTime + " }").ToString();
		}
	}
}
