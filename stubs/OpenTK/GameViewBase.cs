// Stand-in for Xamarin OpenTK-1.0's OpenTK.GameViewBase: the GL view's size, context and the callbacks an app overrides.
using System;
using System.Drawing;
using Android.Content;
using Android.Views;
using OpenTK.Graphics;

namespace OpenTK
{
	public abstract class GameViewBase : SurfaceView
	{
		protected GameViewBase(Context context)
			: base(context)
		{
		}

		public IGraphicsContext GraphicsContext { get; protected set; }

		public abstract Size Size { get; set; }

		public virtual new int Width
		{
			get { return Size.Width; }
		}

		public virtual new int Height
		{
			get { return Size.Height; }
		}

		/// <summary>The view's position in its window.</summary>
		public virtual Point Location
		{
			get { return ScreenOrigin(); }
		}

		/// <summary>A point of the view on the device's screen (the window fills the screen).</summary>
		public Point PointToScreen(Point point)
		{
			var origin = ScreenOrigin();
			return new Point(point.X + origin.X, point.Y + origin.Y);
		}

		private Point ScreenOrigin()
		{
			var origin = Point.Empty;
			for (View view = this; view != null; view = view.Parent as View)
				origin.Offset((int)view.GetX(), (int)view.GetY());
			return origin;
		}

		public abstract void MakeCurrent();
		public abstract void SwapBuffers();
		public abstract void Run();
		public abstract void Run(double updatesPerSecond);

		protected virtual void OnLoad(EventArgs e)
		{
		}

		protected virtual void OnUnload(EventArgs e)
		{
		}

		protected virtual void OnContextSet(EventArgs e)
		{
		}

		protected virtual void OnResize(EventArgs e)
		{
		}

		protected virtual void OnRenderFrame(FrameEventArgs e)
		{
		}
	}
}
