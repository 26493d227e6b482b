// Stand-in for Mono.Android's Android.Widget.SeekBar: a seek bar that reports each change of its progress.
using System;
using Android.Content;

namespace Android.Widget
{
	public class SeekBar : AbsSeekBar
	{
		public class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
			{
				SeekBar = seekBar;
				Progress = progress;
				FromUser = fromUser;
			}

			public SeekBar SeekBar { get; private set; }
			public int Progress { get; private set; }
			/// <summary>True when the user (or an accessibility service) moved it, false when code set it.</summary>
			public bool FromUser { get; private set; }
		}

		public SeekBar(Context context) : base(context)
		{
		}

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		internal override void OnProgressRefresh(bool fromUser)
		{
			ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));
		}
	}
}
