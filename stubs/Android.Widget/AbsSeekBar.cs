// Stand-in for Mono.Android's Android.Widget.AbsSeekBar: a progress bar the user moves; accessibility services step it by a twentieth of its range.
using Android.Content;
using Android.OS;
using Android.Views.Accessibility;
using Action = Android.Views.Accessibility.Action;

namespace Android.Widget
{
	public abstract class AbsSeekBar : ProgressBar
	{
		protected AbsSeekBar(Context context) : base(context)
		{
		}

		internal override void OnInitializeAccessibilityNodeInfoInternal(AccessibilityNodeInfo info)
		{
			base.OnInitializeAccessibilityNodeInfoInternal(info);
			if (Enabled && Progress > 0)
				info.AddAction(Action.ScrollBackward);
			if (Enabled && Progress < Max)
				info.AddAction(Action.ScrollForward);
		}

		internal override bool PerformAccessibilityActionInternal(Action action, Bundle arguments)
		{
			if (!Enabled || (action != Action.ScrollForward && action != Action.ScrollBackward))
				return base.PerformAccessibilityActionInternal(action, arguments);
			// Math.Round rounds halves to even, so a Max of 50 steps by 2 here; Java's Math.round
			// rounds halves up and gives 3.
			int step = System.Math.Max(1, (int)System.Math.Round(Max / 20f));
			SetProgress(Progress + ((action == Action.ScrollForward) ? step : -step), true);
			return true;
		}
	}
}
