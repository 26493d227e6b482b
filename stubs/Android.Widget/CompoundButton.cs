// Stand-in for Mono.Android's Android.Widget.CompoundButton: a button with a checked state that a click toggles.
using System;
using Android.Content;
using Android.Views.Accessibility;

namespace Android.Widget
{
	public abstract class CompoundButton : Button
	{
		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; private set; }
		}

		private bool isChecked;

		protected CompoundButton(Context context) : base(context)
		{
		}

		/// <summary>Raised only when the state really changes.</summary>
		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public virtual bool Checked
		{
			get { return isChecked; }
			set
			{
				if (isChecked != value)
				{
					isChecked = value;
					// A handler that sets Checked again raises CheckedChange nested here; Android
					// changes the state but skips listener calls made while its listener is
					// running.
					CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
				}
			}
		}

		public virtual void Toggle()
		{
			Checked = !Checked;
		}

		public override bool PerformClick()
		{
			Toggle();
			return base.PerformClick();
		}

		internal override void OnInitializeAccessibilityNodeInfoInternal(AccessibilityNodeInfo info)
		{
			base.OnInitializeAccessibilityNodeInfoInternal(info);
			info.Checkable = true;
			info.Checked = isChecked;
		}
	}
}
