// Stand-in for Mono.Android's Android.Text.InputTypes: the keyboard class, variation and flags an editor asks for.
using System;

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		ClassText = 0x1,
		ClassNumber = 0x2,
		NumberVariationPassword = 0x10,
		NumberFlagSigned = 0x1000,
		TextVariationEmailAddress = 0x20,
		TextVariationPassword = 0x80,
		TextFlagMultiLine = 0x20000,
		TextFlagNoSuggestions = 0x80000
	}
}
