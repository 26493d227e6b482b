// Stand-in for Mono.Android's Android.Views.InputMethods.ShowFlags: how a show request is meant (callers pass 0).
using System;

namespace Android.Views.InputMethods
{
	[Flags]
	public enum ShowFlags
	{
	}
}
