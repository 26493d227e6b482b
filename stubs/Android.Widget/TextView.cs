// Stand-in for Mono.Android's Android.Widget.TextView: a view showing text, which it reports on every change and gives to accessibility.
using System;
using Android.Content;
using Android.Text;
using Android.Views.Accessibility;

namespace Android.Widget
{
	public class TextView : Android.Views.View
	{
		private string text = "";

		public TextView(Context context) : base(context)
		{
		}

		public event EventHandler<TextChangedEventArgs> TextChanged;

		/// <summary>
		/// Every set is reported, also of the same text; null becomes "".
		/// </summary>
		public string Text
		{
			get { return text; }
			set
			{
				text = value ?? "";
				TextChanged?.Invoke(this, new TextChangedEventArgs(text));
			}
		}

		public virtual InputTypes InputType { get; set; }

		internal override void OnInitializeAccessibilityNodeInfoInternal(AccessibilityNodeInfo info)
		{
			base.OnInitializeAccessibilityNodeInfoInternal(info);
			info.Text = text;
		}

		internal override void OnPopulateAccessibilityEventInternal(AccessibilityEvent e)
		{
			base.OnPopulateAccessibilityEventInternal(e);
			if (text.Length > 0)
				e.Text.Add(new Java.Lang.String(text));
		}
	}
}
