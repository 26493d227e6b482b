/*
 * An abstract scrolling list shows NumRows rows of equal RowHeight through a small pool of
 * reusable row controls inside an inset control area. Subclasses create the row controls and fill
 * one for a given row index. Refresh maps the scroll bar position to a first visible row, creates
 * controls as needed, fills and positions them, and hides the surplus. Mouse wheel, arrow and page
 * keys, pans and row taps all change either the scroll bar position or the selected row and then
 * force a refresh. Row control indexes map to data rows by adding topRow, which stays -1 until the
 * first full refresh.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
    public abstract class FNList : FNControl
    {
        /// <summary>
        /// Inset applied above and below the control area.
        /// </summary>
        public static int DefaultPadding = FNCanvas.Scale(10);
        public static Color DefaultTextColor = Color.Black;
        public static Color DefaultSelectedTextColor = Color.White;
		public static Color DefaultBackgroundColor = Color.White;
        public static Color DefaultSelectedBackgroundColor = Color.FromArgb(124, 176, 255);
        public static Color DefaultSelectedFocusedBackgroundColor = Color.FromArgb(49, 112, 209);

		protected FNControl controlArea;
        protected FNScrollBar scrollBar;
        /// <summary>
        /// Width available to rows, which is the list width minus a visible scroll bar, and the
        /// total height of all rows.
        /// </summary>
        protected Size contentSize;
        /// <summary>
        /// Taken from the thumb's width, so the thumb is never drawn shorter than it is wide.
        /// </summary>
        protected int minThumbHeight;

        protected FNPanGestureRecognizer panRecognizer;

        public event EventHandler RowTapped;
		public event EventHandler SelectionChanged;

		/// <summary>
		/// Pool of row controls in which index i shows data row topRow + i. It only grows in
		/// Refresh and is emptied by ClearRows.
		/// </summary>
		protected FNControlList rowControls = new FNControlList(null);
        protected FNListSelectionVisibility selectionVisibility = FNListSelectionVisibility.Always;
        /// <summary>
        /// -1 means no row is selected.
        /// </summary>
        protected int selectedRow = -1;
        /// <summary>
        /// -1 until the first full refresh; SelectionChanged is not raised while it is -1.
        /// </summary>
        protected int topRow = -1;
        /// <summary>
        /// An impossible frame, so the first refresh takes the full layout path.
        /// </summary>
        protected Rectangle lastFrame = new Rectangle(-1, -1, -1, -1);

        public FNList(FNCanvas canvas, string name, Rectangle frame, Color backgroundColor) : base(canvas, name, frame, backgroundColor)
        {
            controlArea = new FNControl(canvas, "controlArea");
            Add(controlArea);

			panRecognizer = new FNPanGestureRecognizer(this, HandlePan, 1, true);
			scrollBar = new FNScrollBar(canvas, "scrollBar", panRecognizer, false, FNScrollBarVisibility.Always);
            // Both events force a refresh, so the rows follow the thumb while it is being dragged.
            scrollBar.PositionChanging += HandleScrollBarPositionChanging;
            scrollBar.PositionChanged += HandleScrollBarPositionChanging;

			CleanupAutomationObjects();
			if (Canvas.AutomationEnabled)
				VirtualView = new FNListVirtualView(this);
			
			minThumbHeight = scrollBar.ThumbImageControl.Width;
            Add(scrollBar);

			CanFocus = true;
		}

		public FNList(FNCanvas canvas, string name, Rectangle frame) : this(canvas, name, frame, DefaultBackgroundColor)
		{
		}

		public FNList(FNCanvas canvas, string name) : this(canvas, name, Rectangle.Empty)
		{
		}

		#region Layout

		public abstract int NumRows { get; }
        public abstract int RowHeight { get; }
        public abstract FNControl CreateRow();
        public abstract void SetRow(FNControl rowControl, int row, bool selected);

        public override void Refresh(bool force = false)
        {
	        // Nothing is laid out while the list has no area.
	        if ((needsRefresh || force) && scrollBar != null && Width > 0 && Height > 0)
            {
				// A change of width alone only moves the scrollbar and stretches the visible rows
				// to the new content width. Because they come first, the loop stops at the first
				// hidden one.
				if (X == lastFrame.X && Y == lastFrame.Y && Height == lastFrame.Height && Width != lastFrame.Width)
				{
					controlArea.Width = Width;
					contentSize.Width = scrollBar.Visible ? Width - scrollBar.Width : Width;
					scrollBar.X = contentSize.Width;
					foreach (FNControl rowControl in rowControls)
					{
						if (!rowControl.Visible)
							break;
						rowControl.Width = contentSize.Width;
					}
				}
				else
				{
					// Any other frame change, and every refresh with an unchanged frame, redoes
					// the whole layout.
					foreach (FNControl rowControl in rowControls)
					{
						rowControl.Refresh(force);
					}
					controlArea.Frame = new Rectangle(0, DefaultPadding, Width, Height - DefaultPadding * 2);

					// set the total content size
					contentSize.Width = Width;
					contentSize.Height = NumRows * RowHeight;

					// if the scrollbar is visible, adjust the contentSize and set the thumb height
					scrollBar.Visible = contentSize.Height > controlArea.Height;
					if (scrollBar.Visible)
					{
						contentSize.Width -= scrollBar.Width;
						scrollBar.Frame = new Rectangle(contentSize.Width, DefaultPadding, scrollBar.Width, controlArea.Height);
						// Scrolling is enabled only when more rows exist than fit whole in the
						// area.
						scrollBar.Enabled = Enabled && NumRows > controlArea.Height / RowHeight;
						// Thumb length follows the visible share of the content: an area of 200, a
						// bar of 200 and content of 800 give 50.
						scrollBar.ThumbImageControl.Height = Math.Max(minThumbHeight, controlArea.Height * scrollBar.Height / contentSize.Height);
						scrollBar.Refresh(force);
					}
					else
						scrollBar.Visible = false;

					// figure out which row to start at
					bool forceSelectedRow = (topRow == -1);
					// Position is scaled to a pixel offset over the scrollable height. With 20
					// rows of 40, an area of 200 and position 0.5, the offset is 300, topRow is 7
					// and y is -20, so row 7 is partly hidden above.
					int offset = (contentSize.Height > controlArea.Height) ? (int)(scrollBar.Position * (contentSize.Height - controlArea.Height)) : 0;
					topRow = offset / RowHeight;
					int y = topRow * RowHeight - offset;

					// figure out how many rows to display
					int viewableHeight = controlArea.Height - y;
					// Continuing the example, 220 pixels hold 5 whole rows plus a partial one, so
					// 6 controls are shown, capped at NumRows.
					int rows = viewableHeight / RowHeight;
					int extraRow = viewableHeight % RowHeight == 0 ? 0 : 1;
					int viewableRows = rows + extraRow;
					viewableRows = Math.Min(NumRows, viewableRows);

					// create enough rows to display the viewable rows
					for (int i = rowControls.Count; i < viewableRows; i++)
					{
						FNControl rowControl = CreateRow();
						rowControl.Tapped += HandleRowTapped;
						rowControl.Refresh(force);
						rowControls.Add(rowControl);
						controlArea.Add(rowControl);
					}

					// fill and show the viewable rows
					int index = 0;
					int row = topRow + index;
					for (; index < viewableRows && row < NumRows; ++index, ++row)
					{
						FNControl control = rowControls[index];
						// The highlight depends on the visibility policy: always, or only while
						// the list has focus.
						bool selected = row == selectedRow && (selectionVisibility == FNListSelectionVisibility.Always || (selectionVisibility == FNListSelectionVisibility.WhenFocused && HasFocus));
						SetRow(control, row, selected);
						control.Visible = true;
						control.Y = y;
						control.Width = contentSize.Width;
						y += RowHeight;
					}
					// Pooled controls beyond the viewable count are kept but hidden.
					for (int i = viewableRows; i < rowControls.Count; i++)
						rowControls[i].Visible = false;

					// if this is the first refresh, and they haven't selected a row, select the first one
					if (forceSelectedRow)
						ShowRow(selectedRow != -1 ? selectedRow : (NumRows > 0 ? 0 : -1));
				}

				// Recorded for the width-only check on the next refresh.
				lastFrame = Frame;
				base.Refresh(force);
            }
        }

        /// <summary>
        /// Change in scroll bar position that moves one row: RowHeight 40 over a scrollable height
        /// of 600 gives about 0.067. It is zero when the content exactly fills the area, and Abs
        /// keeps it positive when the content is shorter than the area.
        /// </summary>
        private float ScrollBarRowHeight
        {
	        get
	        {
		        int scrollableHeight = NumRows * RowHeight - controlArea.Height;
		        if (scrollableHeight == 0)
			        return 0f;
		        return Math.Abs((float)RowHeight / scrollableHeight);
	        }
        }

        #endregion

        #region Event Handlers

        public override void HandleMouseInput(FNMouseInput input)
        {
            base.HandleMouseInput(input);

            // mouse wheel should move the scrollbar if it's visible
            if (input.Action == FNInputAction.Wheel && scrollBar.Visible)
            {
                // A wheel delta of 120 with 20 rows moves the position by 0.1; smaller moves are
                // raised to one row. A positive delta scrolls toward the top.
                float delta = input.Delta / 120f / NumRows * 2;
                if (Math.Abs(delta) < ScrollBarRowHeight)
					delta = ScrollBarRowHeight * Math.Sign(delta);
                scrollBar.Position -= delta;
				// Forces the refresh for the new position.
				HandleScrollBarPositionChanging(this, EventArgs.Empty);
				input.Handled = true;
            }
        }

        public override void HandleKeyInput(FNKeyInput input)
        {
	        // Keys pressed with any modifier are left unhandled.
	        if (input.Modifiers == FNKeyModifiers.None)
	        {
		        switch (input.Key)
		        {
			        case FNKeyCode.Up:              // up arrow
				        // With a selection the arrow keys move it; with none they scroll by one
				        // row.
				        if (selectedRow > 0)
				        {
					        SetSelectedRow(selectedRow - 1);
					        input.Handled = true;
				        }
				        else if (selectedRow == -1 && NumRows > 0)
				        {
							scrollBar.Position -= ScrollBarRowHeight;
					        HandleScrollBarPositionChanging(this, EventArgs.Empty);
					        input.Handled = true;
				        }
				        break;
			        case FNKeyCode.Down:            // down arrow
				        if (selectedRow >= 0 && selectedRow < NumRows - 1)
				        {
					        SetSelectedRow(selectedRow + 1);
					        input.Handled = true;
				        }
				        else if (selectedRow == -1 && NumRows > 0)
				        {
						    scrollBar.Position += ScrollBarRowHeight;
					        HandleScrollBarPositionChanging(this, EventArgs.Empty);
					        input.Handled = true;
				        }
				        break;
			        // Page keys move the selection by the number of whole rows that fit, clamped
			        // to the list; without a selection they scroll by the visible share of the
			        // content. Page, Home and End mark the input handled even when nothing moved.
			        case FNKeyCode.PageUp:          // page up
				        if (selectedRow >= 0)
				        {
					        int row = selectedRow - controlArea.Height / RowHeight;
					        if (row < 0)
						        row = 0;
					        SetSelectedRow(row);
				        }
				        else if (NumRows > 0)
				        {
					        scrollBar.Position -= (float)controlArea.Height / (NumRows * RowHeight);
							HandleScrollBarPositionChanging(this, EventArgs.Empty);
				        }
				        input.Handled = true;
				        break;
			        case FNKeyCode.PageDown:        // page down
				        if (selectedRow >= 0)
				        {
					        int row = selectedRow + controlArea.Height / RowHeight;
					        if (row > NumRows - 1)
						        row = NumRows - 1;
					        SetSelectedRow(row);
				        }
				        else if (NumRows > 0)
				        {
					        scrollBar.Position += (float)controlArea.Height / (NumRows * RowHeight);
					        HandleScrollBarPositionChanging(this, EventArgs.Empty);
				        }
				        input.Handled = true;
				        break;
			        case FNKeyCode.Home:			// home key
				        if (NumRows > 0)
					        SetSelectedRow(0);
				        input.Handled = true;
				        break;
			        case FNKeyCode.End:				// end key
				        if (NumRows > 0)
					        SetSelectedRow(NumRows - 1);
				        input.Handled = true;
				        break;
			        case FNKeyCode.Enter:			// enter key
				        if (selectedRow >= 0 && selectedRow < NumRows)
				        {
					        // Showing the row first keeps selectedRow - topRow a valid pool index
					        // for the event sender.
					        ShowRow(selectedRow);
							RowTapped?.Invoke(rowControls[selectedRow - topRow], EventArgs.Empty);
					        input.Handled = true;
				        }
				        break;
		        }
	        }
        }

        private void HandleScrollBarPositionChanging(object sender, EventArgs e)
        {
            Refresh(true);
        }

		public void HandlePan(object sender, EventArgs e)
		{
			// The Started update is skipped, so movement counts only from later updates.
			if (panRecognizer.State != FNGestureState.Started)
			{
				float delta = panRecognizer.CurrentLocation.Y - panRecognizer.PreviousLocation.Y;
				// Pixels are converted to position units over the whole content height, so
				// dragging down moves toward the top.
				scrollBar.Position -= delta / contentSize.Height;
				// Raising PositionChanged runs the refresh handler.
				scrollBar.FirePositionChanged();
			}
		}

		private void HandleRowTapped(object sender, EventArgs e)
        {
	        FNControl rowControl = (FNControl)sender;
	        // The pool index plus topRow gives the data row.
	        int row = topRow + rowControls.IndexOf((FNControl)sender);
			// Selection is updated before RowTapped fires, so handlers see the new row.
			SetSelectedRow(row);
			RowTapped?.Invoke(rowControl, EventArgs.Empty);
        }

        #endregion

        #region Row Selection

        public FNListSelectionVisibility SelectionVisibility
        {
			get {
				return selectionVisibility;
			}
			set {
				if (value != selectionVisibility)
				{
					selectionVisibility = value;
					SetNeedsRefresh();
				}
			}
		}

        public virtual int SelectedRow
        {
            get
            {
                return selectedRow;
            }
            set
            {
				// Setting the property selects and scrolls without raising SelectionChanged or
				// moving focus.
				SetSelectedRow(value, false);
            }
        }

		/// <summary>
		/// Null when no row is selected or the selected row has no visible row control.
		/// </summary>
		public virtual FNControl SelectedRowControl => (selectedRow >= 0 && selectedRow < NumRows && selectedRow >= topRow
			&& selectedRow - topRow < rowControls.Count && rowControls[selectedRow - topRow].Visible) ? rowControls[selectedRow - topRow] : null;

		/// <summary>
		/// Out-of-range rows, including -1, clear the selection. A changed row is scrolled into
		/// view and the list is refreshed before SelectionChanged fires, with the row control as
		/// sender, or null when the selection is cleared.
		/// </summary>
		private void SetSelectedRow(int row, bool fireEvent = true)
        {
            // make sure valid
            if (row < 0 || row >= NumRows)
                row = -1;

            // if the row is different than the previously selected, refresh
            if (row != selectedRow)
            {
                selectedRow = row;
                ShowRow(row);
				Refresh(true);
				if (fireEvent && topRow != -1)
					SelectionChanged?.Invoke((selectedRow != -1) ? rowControls[selectedRow - topRow] : null, EventArgs.Empty);
			}

            // set focus on the row if there's one selected; an unchanged selection may have
            // been scrolled out of view, so it is shown first
            if ((selectedRow >= 0) && (selectedRow < NumRows) && fireEvent)
            {
                ShowRow(selectedRow);
                row = selectedRow - topRow;
                // Focus goes to the row control only if it accepts focus, and the control is
                // refreshed to show it.
                if (rowControls[row].CanFocus)
                {
                    rowControls[row].HasFocus = true;
                    rowControls[row].Refresh();
                }
            }
        }

        /// <summary>
        /// Scrolls only when needed: a row at or above topRow goes to the top, a row at or past the
        /// last whole visible row goes to the bottom, and a row already in view leaves the position
        /// alone.
        /// </summary>
        public virtual void ShowRow(int row)
        {
            if (row < 0 || row >= NumRows)
                return;
            if (row <= topRow)
            {
                // Row 3 with RowHeight 40 over a scrollable height of 600 gives 0.2, an offset of
                // 120 and topRow 3.
                scrollBar.Position = (float)row * RowHeight / (NumRows * RowHeight - controlArea.Height);
				HandleScrollBarPositionChanging(this, EventArgs.Empty);
			}
		    else if (row >= topRow + controlArea.Height / RowHeight)
		    {
			    // Row 10 gives (400 - 200 + 40) / 600 = 0.4 and an offset of 240, so rows 6 to 10
			    // fill the 200-pixel area with row 10 ending at its bottom.
			    scrollBar.Position = (float)(row * RowHeight - controlArea.Height + RowHeight) / (NumRows * RowHeight - controlArea.Height);
			    HandleScrollBarPositionChanging(this, EventArgs.Empty);
			}
        }

		#endregion

		public FNControl ControlArea => controlArea;

		public FNControlList RowControls => rowControls;

        /// <summary>
        /// Removes the pooled controls from the area; the next full refresh creates new ones
        /// through CreateRow.
        /// </summary>
        public void ClearRows()
        {
            foreach (FNControl control in rowControls)
                controlArea.Remove(control);
            rowControls.Clear();
        }

        internal FNScrollBar ScrollBar => scrollBar;
    }
}
