/*
 * Draws a rectangular border around a control as four coloured rectangles in the control's local
 * coordinates. Width setters, colour changes and the control's Resized and Moved events only set
 * needsRefresh. Draw calls Refresh, which rebuilds the rectangles in rectArrays when needed and
 * then draws them. Dispose unhooks the control events and frees the arrays.
 */
using IxlaRel.OpenGL.UI.Controls;

using OpenTK;
using OpenTK.Graphics.ES20;

using System;
using System.Drawing;

namespace IxlaRel.OpenGL.UI
	{
	public class FNBorder : IDisposable
		{
		protected FNControl control;

		protected Color color;
		protected int leftWidth;
		protected int topWidth;
		protected int rightWidth;
		protected int bottomWidth;

		/// <summary>
		/// One vertex buffer holds all four sides, drawn with the colour shader as triangles.
		/// </summary>
		protected FNArrays rectArrays = FNArrays.Create(FNShader.ColorShader, BeginMode.Triangles, FNArrays.DefaultAllocationIncrement);

		protected bool needsRefresh = true;

		public FNBorder(FNControl control, int width, Color color)
			{
			this.control = control;
			SetWidth(width);
			this.color = color;

			control.Resized += HandleControlResized;
			control.Moved += HandleControlMoved;
			}

		public void Dispose()
			{
			Dispose(true);
			GC.SuppressFinalize(this);
			}

		protected virtual void Dispose(bool disposing)
			{
			if (disposing)
				{
				if (rectArrays != null) rectArrays.Dispose();
				if (control != null)
					{
					control.Resized -= HandleControlResized;
					control.Moved -= HandleControlMoved;
					}
				}
			// Both references are nulled, so a second Dispose call skips the arrays and the event
			// unhooking.
			rectArrays = null;
			control = null;
			}

		public int Width
			{
			// Returns only the left width, which equals the others only after the single-argument
			// SetWidth.
			get { return leftWidth; }
			}

		public void SetWidth(int width)
			{
			leftWidth = topWidth = rightWidth = bottomWidth = width;
			SetNeedsRefresh();
			}

		public void SetWidth(int leftWidth, int topWidth, int rightWidth, int bottomWidth)
			{
			this.leftWidth = leftWidth;
			this.topWidth = topWidth;
			this.rightWidth = rightWidth;
			this.bottomWidth = bottomWidth;
			SetNeedsRefresh();
			}

		public int LeftWidth
			{
			get { return leftWidth; }
			set
				{
				leftWidth = value;
				SetNeedsRefresh();
				}
			}

		public int TopWidth
			{
			get { return topWidth; }
			set
				{
				topWidth = value;
				SetNeedsRefresh();
				}
			}

		public int RightWidth
			{
			get { return rightWidth; }
			set
				{
				rightWidth = value;
				SetNeedsRefresh();
				}
			}

		public int BottomWidth
			{
			get { return bottomWidth; }
			set
				{
				bottomWidth = value;
				SetNeedsRefresh();
				}
			}

		public Color Color
			{
			get { return color; }
			set
				{
				// Only an actual change of colour marks the geometry stale.
				if (color != value)
					{
					color = value;
					SetNeedsRefresh();
					}
				}
			}

		private void HandleControlResized(object sender, EventArgs e)
			{
			SetNeedsRefresh();
			}

		private void HandleControlMoved(object sender, EventArgs e)
			{
			SetNeedsRefresh();
			}

		private void Refresh(bool force = false)
			{
			// When opposite sides would meet or overlap, nothing is drawn and any previous
			// rectangles are cleared. For example, this happens for a control 10 wide with left
			// and right widths of 5.
			if (control != null && control.Width > leftWidth + rightWidth && control.Height > topWidth + bottomWidth)
				{
				if (needsRefresh || force)
					{
					rectArrays.AllocRects(4, false, true);
					int x = 0;
					int y = 0;
					// Top and bottom span the full width, while left and right fit between them so
					// corners are not covered twice. For a 100 by 50 control with width 2, the
					// rectangles are: top (0,0)-(100,2), bottom (0,48)-(100,50), left (0,2)-(2,48)
					// and right (98,2)-(100,48).
					rectArrays.AddRect(x, y, x + control.Width, y + topWidth, color);
					y += control.Height - bottomWidth;
					rectArrays.AddRect(x, y, x + control.Width, y + bottomWidth, color);
					y = 0;
					rectArrays.AddRect(x, y + topWidth, x + leftWidth, y + control.Height - bottomWidth, color);
					x += control.Width - rightWidth;
					rectArrays.AddRect(x, y + topWidth, x + rightWidth, y + control.Height - bottomWidth, color);
					needsRefresh = false;
					}
				}
			else
				{
				rectArrays.Clear();
				}
			}

		public void SetNeedsRefresh()
			{
			needsRefresh = true;
			}

		public virtual void Draw(Matrix4 modelViewMatrix)
			{
			Refresh();
			// Skips the draw call when nothing was built.
			if (rectArrays.NumRects > 0) rectArrays.Draw(modelViewMatrix);
			}
		}
	}
