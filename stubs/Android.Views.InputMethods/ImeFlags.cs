// Stand-in for Mono.Android's Android.Views.InputMethods.ImeFlags: options an editor gives the input method.
using System;

namespace Android.Views.InputMethods
{
	[Flags]
	public enum ImeFlags
	{
		NoFullscreen = 0x2000000,
		NoExtractUi = 0x10000000,
		NoEnterAction = 0x40000000
	}
}
