// Stand-in for Mono.Android's Android.OS.Bundle: a bag of named values.
using System.Collections.Generic;

namespace Android.OS
{
	public partial class Bundle : Java.Lang.Object
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();
	}
}
