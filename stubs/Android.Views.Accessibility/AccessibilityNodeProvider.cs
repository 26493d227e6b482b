// Stand-in for Mono.Android's Android.Views.Accessibility.AccessibilityNodeProvider: lets a view describe a tree of virtual nodes itself.
namespace Android.Views.Accessibility
{
	public class AccessibilityNodeProvider : Java.Lang.Object
	{
		/// <summary>The id that stands for the host view itself.</summary>
		public const int HostViewId = -1;

		public virtual AccessibilityNodeInfo CreateAccessibilityNodeInfo(int virtualViewId)
		{
			return null;
		}
	}
}
