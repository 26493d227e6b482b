// Stand-in for Mono.Android's Android.Views.InputMethods.GetTextFlags (older binding): with styles, and the extracted-text monitor flag.
using System;

namespace Android.Views.InputMethods
{
	[Flags]
	public enum GetTextFlags
	{
		WithStyles = 1,
		Monitor = 1
	}
}
