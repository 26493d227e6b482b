using System;
using System.Drawing;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// A scroll bar: a track with a thumb at Position (0 = start, 1 = end). The owner sets the
	/// thumb's length; dragging the thumb moves Position, raising PositionChanging while dragging
	/// and PositionChanged when the drag ends. Setting Position raises nothing.
	/// </summary>
	public class FNScrollBar : FNControl
	{
		#region Static fields

		public static int DefaultWidth = FNCanvas.Scale(8);
		public static Color DefaultBackgroundColor = Color.FromArgb(40, 0, 0, 0);
		public static Color DefaultThumbColor = Color.FromArgb(140, 0, 0, 0);

		#endregion


		#region Member variables

		protected FNImage thumb;
		protected FNPanGestureRecognizer ownerPanRecognizer;
		protected FNPanGestureRecognizer thumbPanRecognizer;
		protected bool horizontal;
		protected FNScrollBarVisibility visibility;
		protected float position;

		public event EventHandler PositionChanging;
		public event EventHandler PositionChanged;

		#endregion


		#region Constructor

		/// <summary>
		/// The owner's pan recognizer is the one that scrolls the owner's content; a touch on the bar
		/// stops its fling. The bar drags its thumb with a recognizer of its own, which the canvas
		/// finds before the owner's.
		/// </summary>
		public FNScrollBar(FNCanvas canvas, string name, FNPanGestureRecognizer panRecognizer, bool horizontal, FNScrollBarVisibility visibility) :
			base(canvas, name, new Rectangle(0, 0, DefaultWidth, DefaultWidth), DefaultWidth / 2, DefaultBackgroundColor)
		{
			ownerPanRecognizer = panRecognizer;
			this.horizontal = horizontal;
			this.visibility = visibility;

			thumb = new FNImage(canvas, name + "Thumb");
			thumb.Frame = new Rectangle(0, 0, DefaultWidth, DefaultWidth);
			thumb.BackgroundColor = DefaultThumbColor;
			thumb.CornerRadius = DefaultWidth / 2;
			thumb.TouchEnabled = false;
			Add(thumb);

			thumbPanRecognizer = new FNPanGestureRecognizer(this, HandleThumbPan, 1, false);
		}

		#endregion


		#region Overrides

		public override void Refresh(bool force = false)
		{
			// the owner may have changed the thumb length since the last layout
			PositionThumb();
			base.Refresh(force);
		}

		public override void AfterResize()
		{
			PositionThumb();
			base.AfterResize();
		}

		public override void HandleTouchInput(FNTouchInput input)
		{
			base.HandleTouchInput(input);
			if (input.Action == FNInputAction.Down && ownerPanRecognizer != null)
				ownerPanRecognizer.StopFling();
		}

		#endregion


		#region Properties

		public FNImage ThumbImageControl
		{
			get { return thumb; }
		}

		public float Position
		{
			get { return position; }
			set
			{
				float newPosition = (value < 0) ? 0 : (value > 1) ? 1 : value;
				if (newPosition != position)
				{
					position = newPosition;
					PositionThumb();
				}
			}
		}

		public FNScrollBarVisibility Visibility
		{
			get { return visibility; }
			set { visibility = value; }
		}

		#endregion


		#region Methods

		public void FirePositionChanged()
		{
			PositionChanged?.Invoke(this, EventArgs.Empty);
		}

		// the thumb spans the bar's thickness and sits at Position along the free part of the track
		private void PositionThumb()
		{
			if (thumb == null)
				return;
			if (horizontal)
				thumb.Frame = new Rectangle((int)Math.Round(position * (Width - thumb.Width)), 0, thumb.Width, Height);
			else
				thumb.Frame = new Rectangle(0, (int)Math.Round(position * (Height - thumb.Height)), Width, thumb.Height);
		}

		private void HandleThumbPan(object sender, EventArgs e)
		{
			switch (thumbPanRecognizer.State)
			{
				case FNGestureState.Moved:
					int track = horizontal ? Width - thumb.Width : Height - thumb.Height;
					int delta = horizontal ? thumbPanRecognizer.CurrentLocation.X - thumbPanRecognizer.PreviousLocation.X :
						thumbPanRecognizer.CurrentLocation.Y - thumbPanRecognizer.PreviousLocation.Y;
					if (track > 0 && delta != 0)
					{
						Position += (float)delta / track;
						PositionChanging?.Invoke(this, EventArgs.Empty);
					}
					break;

				case FNGestureState.Flung:
					// the thumb follows the finger only; a fling just ends the drag
					thumbPanRecognizer.StopFling();
					FirePositionChanged();
					break;

				case FNGestureState.Ended:
					FirePositionChanged();
					break;
			}
		}

		#endregion
	}
}
