// Stand-in for Mono.Android's Android.Views.Accessibility.EventTypes: the kinds of accessibility events.
namespace Android.Views.Accessibility
{
	public enum EventTypes
	{
		ViewClicked = 0x1
	}
}
