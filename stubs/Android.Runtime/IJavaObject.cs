// Stand-in for Mono.Android's Android.Runtime.IJavaObject: what every Java-bound object and interface is.
using System;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}
}
