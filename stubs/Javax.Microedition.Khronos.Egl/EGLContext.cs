// Stand-in for Mono.Android's Javax.Microedition.Khronos.Egl.EGLContext: stands for one OpenTK GL context of a game view.
using System.Collections.Generic;
using OpenTK.Graphics;

namespace Javax.Microedition.Khronos.Egl
{
	public abstract class EGLContext : Java.Lang.Object
	{
		private sealed class Context : EGLContext
		{
			public Context(IGraphicsContext gl)
			{
				Gl = gl;
			}
		}

		private sealed class Egl10 : Java.Lang.Object, IEGL10
		{
			public EGLContext EglGetCurrentContext()
			{
				lock (live)
					return live.Find(c => !c.Gl.IsDisposed && c.Gl.IsCurrent);
			}
		}

		private static readonly List<EGLContext> live = new List<EGLContext>();
		private static readonly IEGL egl = new Egl10();

		internal IGraphicsContext Gl { get; private set; }

		public static IEGL EGL
		{
			get { return egl; }
		}

		/// <summary>Wraps a GL context so that EglGetCurrentContext can name it while it is current.</summary>
		internal static EGLContext Create(IGraphicsContext gl)
		{
			var context = new Context(gl);
			lock (live)
				live.Add(context);
			return context;
		}

		internal void Release()
		{
			lock (live)
				live.Remove(this);
		}
	}
}
