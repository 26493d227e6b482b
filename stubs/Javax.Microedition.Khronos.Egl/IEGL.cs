// Stand-in for Mono.Android's Javax.Microedition.Khronos.Egl.IEGL: the EGL API object.
using Android.Runtime;

namespace Javax.Microedition.Khronos.Egl
{
	public interface IEGL : IJavaObject
	{
	}
}
