// Stand-in for Mono.Android's Android.OS.IBinder: an opaque token (here: a window's token).
using Android.Runtime;

namespace Android.OS
{
	public interface IBinder : IJavaObject
	{
	}
}
