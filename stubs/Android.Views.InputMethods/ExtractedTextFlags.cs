// Stand-in for Mono.Android's Android.Views.InputMethods.ExtractedTextFlags: what an extracted text is like.
using System;

namespace Android.Views.InputMethods
{
	[Flags]
	public enum ExtractedTextFlags
	{
		SingleLine = 1
	}
}
