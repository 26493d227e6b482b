// Stand-in for Mono.Android's Android.Widget.ProgressBar: a progress from 0 to Max.
using Android.Content;

namespace Android.Widget
{
	public class ProgressBar : Android.Views.View
	{
		private int max = 100;
		private int progress;

		public ProgressBar(Context context) : base(context)
		{
		}

		/// <summary>A progress above a lowered maximum comes down to it.</summary>
		public virtual int Max
		{
			get { return max; }
			set
			{
				max = System.Math.Max(0, value);
				if (progress > max)
					SetProgress(max, false);
			}
		}

		/// <summary>Kept within 0..Max.</summary>
		public virtual int Progress
		{
			get { return progress; }
			set { SetProgress(value, false); }
		}

		internal void SetProgress(int value, bool fromUser)
		{
			value = System.Math.Max(0, System.Math.Min(value, max));
			if (value != progress)
			{
				progress = value;
				OnProgressRefresh(fromUser);
			}
		}

		internal virtual void OnProgressRefresh(bool fromUser)
		{
		}
	}
}
