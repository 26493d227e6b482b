// Stand-in for Xamarin OpenTK-1.0's AndroidGraphicsContext: a game view's GL context (an OpenTK 2.0 context) with its EGLContext.
using OpenTK.Graphics;
using OpenTK.Platform;
using Javax.Microedition.Khronos.Egl;

namespace OpenTK.Platform.Android
{
	public class AndroidGraphicsContext : IGraphicsContext
	{
		private readonly IGraphicsContext gl;

		internal AndroidGraphicsContext(IGraphicsContext gl)
		{
			this.gl = gl;
			EGLContext = EGLContext.Create(gl);
		}

		public EGLContext EGLContext { get; private set; }

		public bool IsCurrent { get { return gl.IsCurrent; } }
		public bool IsDisposed { get { return gl.IsDisposed; } }
		public bool VSync { get { return gl.SwapInterval > 0; } set { gl.SwapInterval = value ? 1 : 0; } }
		public int SwapInterval { get { return gl.SwapInterval; } set { gl.SwapInterval = value; } }
		public GraphicsMode GraphicsMode { get { return gl.GraphicsMode; } }
		public bool ErrorChecking { get { return gl.ErrorChecking; } set { gl.ErrorChecking = value; } }

		public void SwapBuffers() { gl.SwapBuffers(); }
		public void MakeCurrent(IWindowInfo window) { gl.MakeCurrent(window); }
		public void Update(IWindowInfo window) { gl.Update(window); }
		public void LoadAll() { gl.LoadAll(); }

		/// <summary>Forgets the EGL name; the GL context itself belongs to the view's window, which disposes it.</summary>
		public void Dispose()
		{
			EGLContext.Release();
		}
	}
}
