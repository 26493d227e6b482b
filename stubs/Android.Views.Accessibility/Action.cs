// Stand-in for Mono.Android's Android.Views.Accessibility.Action: what an accessibility service can ask a view to do.
using System;

namespace Android.Views.Accessibility
{
	[Flags]
	public enum Action
	{
		Click = 0x10,
		ScrollForward = 0x1000,
		ScrollBackward = 0x2000
	}
}
