// Stand-in for Mono.Android's Android.Views.Accessibility.AccessibilityEvent: something that happened to a view, told to accessibility services.
using System.Collections.Generic;

namespace Android.Views.Accessibility
{
	public class AccessibilityEvent : Java.Lang.Object
	{
		public static AccessibilityEvent Obtain(EventTypes eventType)
		{
			return new AccessibilityEvent { EventType = eventType };
		}

		public EventTypes EventType { get; set; }
		public string ClassName { get; set; }
		public string ContentDescription { get; set; }
		public IList<Java.Lang.ICharSequence> Text { get; } = new List<Java.Lang.ICharSequence>();
	}
}
