// Stand-in for Mono.Android's Javax.Microedition.Khronos.Egl.IEGL10: EGL 1.0 calls (the current context only).
namespace Javax.Microedition.Khronos.Egl
{
	public interface IEGL10 : IEGL
	{
		EGLContext EglGetCurrentContext();
	}
}
