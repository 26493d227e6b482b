using System;
using System.Drawing;
using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// A slider: a thumb on a track, at Position between MinPosition and MaxPosition. MinPosition is
	/// at the left of a horizontal slider and at the bottom of a vertical one; it may be greater
	/// than MaxPosition to run the other way. Touching or dragging moves the thumb to the finger,
	/// and PositionChanged fires when the finger lifts.
	/// </summary>
	public class FNSlider : FNControl
	{
		#region Static fields

		public static Size DefaultSize = new Size(FNCanvas.Scale(200), FNCanvas.Scale(30));
		public static int DefaultTrackThickness = FNCanvas.Scale(4);
		public static Color DefaultTrackColor = Color.FromArgb(190, 190, 190);
		public static Color DefaultThumbColor = Color.FromArgb(49, 112, 209);

		#endregion


		#region Member variables

		protected bool horizontal;
		protected float minPosition;
		protected float maxPosition;
		protected float position;
		protected FNControl track;
		protected FNControl thumb;
		protected FNPanGestureRecognizer panRecognizer;

		public event EventHandler PositionChanged;

		#endregion


		#region Constructor

		public FNSlider(FNCanvas canvas, string name, bool horizontal = true, float minPosition = 0, float maxPosition = 1) :
			base(canvas, name, new Rectangle(Point.Empty, horizontal ? DefaultSize : new Size(DefaultSize.Height, DefaultSize.Width)))
		{
			this.horizontal = horizontal;
			this.minPosition = minPosition;
			this.maxPosition = maxPosition;
			position = minPosition;

			track = new FNControl(canvas, name + "Track", Rectangle.Empty, DefaultTrackThickness / 2, DefaultTrackColor);
			track.TouchEnabled = false;
			Add(track);
			thumb = new FNControl(canvas, name + "Thumb", Rectangle.Empty, DefaultSize.Height / 2, DefaultThumbColor);
			thumb.TouchEnabled = false;
			Add(thumb);

			// A recognizer of its own keeps an enclosing scroll area from taking the drag; the drag
			// itself arrives as touch moves, since the touch is kept.
			panRecognizer = new FNPanGestureRecognizer(this, HandlePan, 1, false);

			CleanupAutomationObjects();
			if (Canvas.AutomationEnabled)
				VirtualView = new FNSliderVirtualView(this);
		}

		#endregion


		#region Overrides

		public override void Refresh(bool force = false)
		{
			if (needsRefresh || force)
			{
				int size = Math.Min(DefaultSize.Height, horizontal ? Height : Width);
				float fraction = Fraction;
				if (horizontal)
				{
					track.Frame = new Rectangle(size / 2, (Height - DefaultTrackThickness) / 2, Math.Max(Width - size, 0), DefaultTrackThickness);
					thumb.Frame = new Rectangle((int)Math.Round(fraction * (Width - size)), (Height - size) / 2, size, size);
				}
				else
				{
					track.Frame = new Rectangle((Width - DefaultTrackThickness) / 2, size / 2, DefaultTrackThickness, Math.Max(Height - size, 0));
					thumb.Frame = new Rectangle((Width - size) / 2, (int)Math.Round((1 - fraction) * (Height - size)), size, size);
				}
			}
			base.Refresh(force);
		}

		public override void HandleTouchInput(FNTouchInput input)
		{
			bool wasTouching = Touching;
			base.HandleTouchInput(input);
			if (!Enabled)
				return;
			if (input.Action == FNInputAction.Down || (input.Action == FNInputAction.Move && Touching))
			{
				// the thumb's centre goes to the finger
				int size = Math.Min(DefaultSize.Height, horizontal ? Height : Width);
				float fraction = horizontal ? (float)(input.Location.X - size / 2) / Math.Max(Width - size, 1) :
					1 - (float)(input.Location.Y - size / 2) / Math.Max(Height - size, 1);
				fraction = (fraction < 0) ? 0 : (fraction > 1) ? 1 : fraction;
				Position = minPosition + (maxPosition - minPosition) * fraction;
			}
			else if (input.Action == FNInputAction.Up && wasTouching)
				FirePositionChanged();
		}

		#endregion


		#region Properties

		public bool Horizontal
		{
			get { return horizontal; }
		}

		public float MinPosition
		{
			get { return minPosition; }
		}

		public float MaxPosition
		{
			get { return maxPosition; }
		}

		/// <summary>
		/// Kept between MinPosition and MaxPosition; the accessible SeekBar follows it.
		/// </summary>
		public float Position
		{
			get { return position; }
			set
			{
				float newPosition = Math.Min(Math.Max(value, Math.Min(minPosition, maxPosition)), Math.Max(minPosition, maxPosition));
				if (newPosition != position)
				{
					position = newPosition;
					SetNeedsRefresh();
					(VirtualView as FNSliderVirtualView)?.SetScrollProsition();
				}
			}
		}

		// 0 at MinPosition, 1 at MaxPosition
		private float Fraction
		{
			get { return (maxPosition == minPosition) ? 0 : (position - minPosition) / (maxPosition - minPosition); }
		}

		#endregion


		#region Methods

		public void FirePositionChanged()
		{
			PositionChanged?.Invoke(this, EventArgs.Empty);
		}

		private void HandlePan(object sender, EventArgs e)
		{
			// the thumb stops where the finger lifts
			if (panRecognizer.State == FNGestureState.Flung)
				panRecognizer.StopFling();
		}

		#endregion
	}
}
