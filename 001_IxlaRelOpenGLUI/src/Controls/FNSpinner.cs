using System;
using System.Drawing;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Busy indicator of the canvas: a full-size dimming overlay and, centered over it, a spinning
	/// wheel.  The canvas adds both controls to its root control and shows, raises and hides them
	/// together.
	/// </summary>
	public class FNSpinner
	{
		protected FNModalOverlay overlay;
		protected SpinnerControl spinner;

		/// <summary>
		/// Initializes an instance of FNSpinner, hidden.
		/// </summary>
		/// <param name="canvas">OpenGL canvas on which to draw FNSpinner.</param>
		/// <param name="size">Size of the area to cover.</param>
		public FNSpinner(FNCanvas canvas, Size size)
		{
			overlay = new FNModalOverlay(canvas, "spinnerOverlay", FNCanvas.DefaultModalOverlayColor);
			overlay.Visible = false;
			spinner = new SpinnerControl(canvas, "spinner");
			spinner.Visible = false;
			Size = size;
		}

		/// <summary>
		/// Gets the overlay that covers the canvas while spinning.
		/// </summary>
		public FNControl Overlay
		{
			get { return overlay; }
		}

		/// <summary>
		/// Gets the spinning wheel.
		/// </summary>
		public SpinnerControl Spinner
		{
			get { return spinner; }
		}

		/// <summary>
		/// Sets the size of the covered area; the wheel stays in its middle.
		/// </summary>
		public Size Size
		{
			set
			{
				overlay.Frame = new Rectangle(Point.Empty, value);
				spinner.Center = new Point(value.Width / 2, value.Height / 2);
			}
		}

		/// <summary>
		/// Gets and sets whether the overlay and the wheel are shown.
		/// </summary>
		public bool Visible
		{
			get { return overlay.Visible; }
			set
			{
				overlay.Visible = value;
				spinner.Visible = value;
			}
		}

		/// <summary>
		/// Wheel that cycles through the drawables fn_spinner1 to fn_spinner12 while started.
		/// </summary>
		public class SpinnerControl : FNImage
		{
			public const int NumFrames = 12;
			public static double DefaultFrameTime = 1.0 / NumFrames;

			protected FNBitmap[] frames = new FNBitmap[NumFrames];
			protected int frameIndex;
			protected FNTimer timer;

			/// <summary>
			/// Initializes an instance of SpinnerControl, sized to its first frame.
			/// </summary>
			/// <param name="canvas">OpenGL canvas on which to draw SpinnerControl.</param>
			/// <param name="name">Name for this SpinnerControl instance.</param>
			public SpinnerControl(FNCanvas canvas, string name)
				: base(canvas, name, FNRes.Loader.GetImage("fn_spinner1"))
			{
				for (int i = 0; i < NumFrames; i++)
					frames[i] = FNRes.Loader.GetImage("fn_spinner" + (i + 1));
				Size = frames[0].Size;
				TouchEnabled = false;
				timer = new FNTimer(DefaultFrameTime, HandleTimer);
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing && timer != null)
					timer.Stop();
				timer = null;
				base.Dispose(disposing);
			}

			/// <summary>
			/// Starts spinning from the first frame.
			/// </summary>
			public void Start()
			{
				frameIndex = 0;
				Image = frames[0];
				timer.Start();
			}

			/// <summary>
			/// Stops spinning.
			/// </summary>
			public void Stop()
			{
				timer.Stop();
			}

			private void HandleTimer(object sender, EventArgs e)
			{
				if (timer != null)
				{
					frameIndex = (frameIndex + 1) % NumFrames;
					Image = frames[frameIndex];
				}
			}
		}
	}
}
