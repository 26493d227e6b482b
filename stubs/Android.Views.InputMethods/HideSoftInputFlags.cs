// Stand-in for Mono.Android's Android.Views.InputMethods.HideSoftInputFlags: how a hide request is meant.
using System;

namespace Android.Views.InputMethods
{
	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0
	}
}
