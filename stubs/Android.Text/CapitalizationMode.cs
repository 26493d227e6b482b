// Stand-in for Mono.Android's Android.Text.CapitalizationMode: the caps an editor starts with.
using System;

namespace Android.Text
{
	[Flags]
	public enum CapitalizationMode
	{
		Characters = 0x1000,
		Words = 0x2000,
		Sentences = 0x4000
	}
}
