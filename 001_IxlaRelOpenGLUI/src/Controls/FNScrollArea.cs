using System;
using System.Drawing;
using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Shows part of a content area that can be bigger than the control. Controls added to the scroll
	/// area go into the content area, which sits at -ContentOffset and is clipped by the control. The
	/// content is panned with one finger (a fling keeps it moving until it slows to a stop or reaches
	/// an edge) or moved with the scroll bars, which show where the visible part is.
	/// </summary>
	public class FNScrollArea : FNControl
	{
		#region Member variables

		protected FNControl contentArea;
		protected FNScrollBar verticalScrollBar;
		protected FNScrollBar horizontalScrollBar;
		protected FNPanGestureRecognizer panRecognizer;
		protected Size contentSize;
		protected Point contentOffset;
		protected Size visibleContentSize;

		/// <summary>
		/// Raised when the user moves the content: by panning, flinging or dragging a scroll bar.
		/// </summary>
		public event EventHandler PositionChanged;

		#endregion


		#region Constructors

		public FNScrollArea(FNCanvas canvas, string name, Rectangle frame) : base(canvas, name, frame)
		{
			panRecognizer = new FNPanGestureRecognizer(this, HandlePan);

			contentArea = new FNControl(canvas, name + "ContentArea");
			verticalScrollBar = new FNScrollBar(canvas, name + "VerticalScrollBar", panRecognizer, false, FNScrollBarVisibility.IfNecessary);
			horizontalScrollBar = new FNScrollBar(canvas, name + "HorizontalScrollBar", panRecognizer, true, FNScrollBarVisibility.IfNecessary);
			verticalScrollBar.PositionChanging += HandleScrollBarPositionChanged;
			verticalScrollBar.PositionChanged += HandleScrollBarPositionChanged;
			horizontalScrollBar.PositionChanging += HandleScrollBarPositionChanged;
			horizontalScrollBar.PositionChanged += HandleScrollBarPositionChanged;
			base.Add(contentArea);
			base.Add(verticalScrollBar);
			base.Add(horizontalScrollBar);

			CleanupAutomationObjects();
			if (Canvas.AutomationEnabled)
				VirtualView = new FNScrollAreaVirtualView(this);

			CalulateContentOffset();
		}

		public FNScrollArea(FNCanvas canvas, string name) : this(canvas, name, Rectangle.Empty)
		{
		}

		#endregion


		#region Overrides

		public override void Add(FNControl control)
		{
			contentArea.Add(control);
		}

		public override void Insert(int index, FNControl control)
		{
			contentArea.Insert(index, control);
		}

		public override bool Remove(FNControl control)
		{
			if (contentArea != null && contentArea.Controls != null && contentArea.Controls.Contains(control))
				return contentArea.Remove(control);
			return base.Remove(control);
		}

		public override void AfterResize()
		{
			// also called from the base constructor, before the parts exist
			if (contentArea != null)
				CalulateContentOffset();
			base.AfterResize();
		}

		#endregion


		#region Properties

		public FNControl ContentArea
		{
			get { return contentArea; }
		}

		public Size ContentSize
		{
			get { return contentSize; }
			set
			{
				contentSize = value;
				CalulateContentOffset();
			}
		}

		/// <summary>
		/// The top-left content point shown at the top-left of the control; kept between zero and
		/// the content size less the visible size.
		/// </summary>
		public Point ContentOffset
		{
			get { return contentOffset; }
			set
			{
				contentOffset = value;
				CalulateContentOffset();
			}
		}

		/// <summary>
		/// The control's size less the visible scroll bars.
		/// </summary>
		public Size VisibleContentSize
		{
			get { return visibleContentSize; }
		}

		public FNScrollBar VerticalScrollBar
		{
			get { return verticalScrollBar; }
		}

		public FNScrollBar HorizontalScrollBar
		{
			get { return horizontalScrollBar; }
		}

		public FNScrollBarVisibility VerticalScrollBarVisibility
		{
			get { return verticalScrollBar.Visibility; }
			set
			{
				verticalScrollBar.Visibility = value;
				CalulateContentOffset();
			}
		}

		public FNScrollBarVisibility HorizontalScrollBarVisibility
		{
			get { return horizontalScrollBar.Visibility; }
			set
			{
				horizontalScrollBar.Visibility = value;
				CalulateContentOffset();
			}
		}

		public int VerticalScrollBarWidth
		{
			get { return verticalScrollBar.Width; }
		}

		#endregion


		#region Methods

		public void SetContentSize(Size size)
		{
			ContentSize = size;
		}

		/// <summary>
		/// Scrolls as little as needed to show the control, which can be anywhere inside the content
		/// area.
		/// </summary>
		public void ScrollTo(FNControl control)
		{
			if (control == null || visibleContentSize.IsEmpty || !contentArea.Contains(control))
				return;
			Point location = contentArea.ControlLocation(control);
			Point offset = contentOffset;
			if (location.X < offset.X)
				offset.X = location.X;
			else if (location.X + control.Width > offset.X + visibleContentSize.Width)
				offset.X = location.X + control.Width - visibleContentSize.Width;
			if (location.Y < offset.Y)
				offset.Y = location.Y;
			else if (location.Y + control.Height > offset.Y + visibleContentSize.Height)
				offset.Y = location.Y + control.Height - visibleContentSize.Height;
			ContentOffset = offset;
		}

		/// <summary>
		/// Lays out after a change of size, content size, offset or scroll bar visibility: decides
		/// which scroll bars show, works out the visible size, keeps the offset in range and places
		/// the content area and the scroll bars (thumb length and position).
		/// </summary>
		protected void CalulateContentOffset()
		{
			int barWidth = verticalScrollBar.Width;
			int barHeight = horizontalScrollBar.Height;
			bool vertical = IsScrollBarNeeded(verticalScrollBar, contentSize.Height, Height);
			bool horizontal = IsScrollBarNeeded(horizontalScrollBar, contentSize.Width, Width - (vertical ? barWidth : 0));
			if (horizontal && !vertical)
				vertical = IsScrollBarNeeded(verticalScrollBar, contentSize.Height, Height - barHeight);
			visibleContentSize = new Size(Math.Max(Width - (vertical ? barWidth : 0), 0), Math.Max(Height - (horizontal ? barHeight : 0), 0));

			Size maxOffset = new Size(Math.Max(contentSize.Width - visibleContentSize.Width, 0), Math.Max(contentSize.Height - visibleContentSize.Height, 0));
			contentOffset = new Point(Math.Min(Math.Max(contentOffset.X, 0), maxOffset.Width), Math.Min(Math.Max(contentOffset.Y, 0), maxOffset.Height));
			// the content area covers at least the visible part, so what is added to it shows (and
			// takes touches) even before a content size is set
			contentArea.Frame = new Rectangle(-contentOffset.X, -contentOffset.Y,
				Math.Max(contentSize.Width, visibleContentSize.Width), Math.Max(contentSize.Height, visibleContentSize.Height));

			// positions are kept up to date for hidden bars too, since moving the content reports
			// both bars' positions
			verticalScrollBar.Position = (maxOffset.Height > 0) ? (float)contentOffset.Y / maxOffset.Height : 0;
			horizontalScrollBar.Position = (maxOffset.Width > 0) ? (float)contentOffset.X / maxOffset.Width : 0;
			verticalScrollBar.Visible = vertical;
			if (vertical)
			{
				verticalScrollBar.Frame = new Rectangle(Width - barWidth, 0, barWidth, visibleContentSize.Height);
				verticalScrollBar.ThumbImageControl.Height = ThumbLength(visibleContentSize.Height, contentSize.Height, verticalScrollBar.Height, barWidth);
				verticalScrollBar.Refresh();
			}
			horizontalScrollBar.Visible = horizontal;
			if (horizontal)
			{
				horizontalScrollBar.Frame = new Rectangle(0, Height - barHeight, visibleContentSize.Width, barHeight);
				horizontalScrollBar.ThumbImageControl.Width = ThumbLength(visibleContentSize.Width, contentSize.Width, horizontalScrollBar.Width, barHeight);
				horizontalScrollBar.Refresh();
			}
		}

		private static bool IsScrollBarNeeded(FNScrollBar scrollBar, int content, int available)
		{
			return scrollBar.Visibility == FNScrollBarVisibility.Always ||
				(scrollBar.Visibility == FNScrollBarVisibility.IfNecessary && content > available);
		}

		// the visible share of the track, never shorter than the bar is thick
		private static int ThumbLength(int visible, int content, int track, int minLength)
		{
			int length = (content > visible && content > 0) ? (int)((long)track * visible / content) : track;
			return Math.Min(Math.Max(length, minLength), track);
		}

		// tells the scroll bars' and this control's listeners that the user moved the content
		private void FireContentMoved()
		{
			verticalScrollBar.FirePositionChanged();
			horizontalScrollBar.FirePositionChanged();
			PositionChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion


		#region Event handlers

		/// <summary>
		/// The content follows the finger, and a fling moves it on. A fling step that cannot move the
		/// content any more (an edge was reached) stops the fling.
		/// </summary>
		private void HandlePan(object sender, EventArgs e)
		{
			if (panRecognizer.State == FNGestureState.Moved || panRecognizer.State == FNGestureState.Flung)
			{
				Point oldOffset = contentOffset;
				ContentOffset = new Point(contentOffset.X - (panRecognizer.CurrentLocation.X - panRecognizer.PreviousLocation.X),
					contentOffset.Y - (panRecognizer.CurrentLocation.Y - panRecognizer.PreviousLocation.Y));
				if (contentOffset != oldOffset)
					FireContentMoved();
				else if (panRecognizer.State == FNGestureState.Flung)
					panRecognizer.StopFling();
			}
		}

		private void HandleScrollBarPositionChanged(object sender, EventArgs e)
		{
			Point oldOffset = contentOffset;
			if (sender == verticalScrollBar)
				ContentOffset = new Point(contentOffset.X, (int)Math.Round(verticalScrollBar.Position * Math.Max(contentSize.Height - visibleContentSize.Height, 0)));
			else
				ContentOffset = new Point((int)Math.Round(horizontalScrollBar.Position * Math.Max(contentSize.Width - visibleContentSize.Width, 0)), contentOffset.Y);
			if (contentOffset != oldOffset)
				PositionChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion
	}
}
