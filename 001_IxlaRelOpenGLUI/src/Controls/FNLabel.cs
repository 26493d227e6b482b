/*
 * Displays read-only text as a stack of text blocks that share one parameter object holding font,
 * colors, wrapping, padding and alignment. Property setters write into those parameters and then
 * either mark the label for a later refresh or, when auto-sizing is on, refresh at once so the
 * size is current before change events fire. Refresh measures the blocks, applies auto-sizing,
 * positions each block by the alignment and pushes the stored selection into it. The label listens
 * for its font's atlas resize so that a changed atlas triggers a re-layout, and it drops that
 * subscription when disposed or when the font is swapped.
 */
using System;
using System.Drawing;

using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
    public class FNLabel : FNControl
    {
	    /// <summary>
	    /// Passed to the block list at construction; setters change it in place and then request a
	    /// refresh.
	    /// </summary>
	    protected FNTextBlockParams parms;
	    protected FNTextBlockList blocks;
	    protected FNTextAutoSize autoSize;

        public event EventHandler TextChanged;

        public FNLabel(FNCanvas canvas, string name, string text = "") : base(canvas, name)
        {
            CleanupAutomationObjects();
            if (Canvas.AutomationEnabled)
                VirtualView = new FNLabelVirtualView(this);

            parms = new FNTextBlockParams(canvas.GetFont(FNFont.DefaultFontSize, false, false, false, true), FNWrapType.None, 0);
			// The check covers GetFont returning no font, so nothing is subscribed in that case.
			if (parms.Font != null)
			    parms.Font.AtlasResized += HandleFontAtlasResized;
            parms.Alignment = FNTextAlignment.MiddleLeft;
            parms.TouchEnabled = false;
			parms.UseParentClipping = true;

			blocks = new FNTextBlockList(canvas, parms, int.MaxValue);
            // Goes through the Text setter, which returns early when the text equals what the
            // block list already holds.
            Text = text;
            TouchEnabled = false;
        }

		protected override void Dispose(bool disposing)
		{
			// Blocks are destroyed only on explicit disposal, but the font subscription is removed
			// in either case so the font stops calling back into this label.
			if (disposing)
			{
            	blocks?.Destroy();
			}
			if (parms?.Font != null)
			    parms.Font.AtlasResized -= HandleFontAtlasResized;
			parms = null;
			blocks = null;

			base.Dispose(disposing);
		}

		public override void Refresh(bool force = false)
        {
	        if ((needsRefresh || force) && blocks != null)
	        {
		        // The first pass stacks the blocks from the padding corner to measure the content:
		        // width is the widest block, and height is the sum of block heights plus padding
		        // above and below.
		        blocks.Refresh(force);

		        Size size = new Size(0, parms.Padding * 2);
		        Point pt = new Point(parms.Padding, parms.Padding);
		        foreach (FNTextBlock block in blocks)
		        {
			        block.Location = pt;
			        pt.Y += block.Height;
			        if (block.Width > size.Width)
				        size.Width = block.Width;
			        size.Height += block.Height;
		        }

		        // Height is zero only with zero padding and no block height; the font height then
		        // keeps an empty label one line tall.
		        if (size.Height == 0)
			        size.Height = parms.Font.Height;
		        size.Width += parms.Padding * 2;

		        // Auto-sizing replaces only the chosen dimensions, and the alignment pass below
		        // works from the resulting Width and Height.
		        if (autoSize == FNTextAutoSize.Width)
                    Width = size.Width;
		        else if (autoSize == FNTextAutoSize.Height)
			        Height = size.Height;
		        else if (autoSize == FNTextAutoSize.WidthHeight)
			        Size = size;

		        pt = new Point(parms.Padding, parms.Padding);
		        switch (parms.Alignment & FNTextAlignment.Vertical)
		        {
		            case FNTextAlignment.Middle:
		                // For example, Height 60 and content height 48 with padding 4 put the first
		                // block at Y 10.
		                pt.Y = (Height - size.Height) / 2 + parms.Padding;
		                break;
		            // With Height 60, content 48 and padding 4, bottom alignment puts the first
		            // block at Y 16.
		            case FNTextAlignment.Bottom:
		                pt.Y = Height - size.Height + parms.Padding;
		                break;
		            default:
		                break;
		        }

				foreach (FNTextBlock block in blocks)
				{
		            switch (parms.Alignment & FNTextAlignment.Horizontal)
		            {
		                // Center ignores padding, so Width 200 and a block of 120 give X 40; Right
		                // with padding 4 gives X 76.
		                case FNTextAlignment.Center:
		                    pt.X = (Width - block.Width) / 2;
		                    break;
		                case FNTextAlignment.Right:
		                    pt.X = Width - block.Width - parms.Padding;
		                    break;
		                // Left alignment leaves X at the padding for every block.
		                default:
		                    break;
		            }
		            block.Location = pt;
                    pt.Y += block.Height;
                    // Selection stored by SetSelection reaches the blocks only here.
                    block.SetSelection(selStart, selLength);
				}

				base.Refresh(force);
			}
	    }

	    public override void SetNeedsRefresh()
	    {
		    base.SetNeedsRefresh();
		    // The block list keeps its own refresh flag, so it is marked as well.
		    blocks.SetNeedsRefresh();
	    }

	    public override void AfterResize()
	    {
			if (blocks != null)
				blocks.BlockWidth = (autoSize != FNTextAutoSize.Height && parms.Wrap == FNWrapType.None) ? int.MaxValue : Width - parms.Padding * 2;
		    base.AfterResize();
	    }

	    public override bool Enabled
	    {
		    get
		    {
			    return base.Enabled;
		    }
		    set
		    {
			    if (value != Enabled)
			    {
				    base.Enabled = value;
				    // Copied into the parameters so the blocks draw with the enabled or the
				    // disabled color.
				    parms.Enabled = value;
				    SetNeedsRefresh();
			    }
		    }
	    }

        #region Text

        public virtual string Text
        {
            get
            {
                return blocks != null ? blocks.Text : "";
            }
            set
            {
	            if (blocks != null)
	            {
		            // Null is stored as empty text, and unchanged text returns before any event
		            // fires.
		            string newText = value ?? "";
		            if (newText != Text)
		            {
			            blocks.Text = newText;
			            blocks.AddToControl(this);
			            // Without auto-sizing the layout can wait for the next refresh; with it,
			            // the size is recomputed before listeners see TextChanged.
			            if (autoSize == FNTextAutoSize.None)
				            SetNeedsRefresh();
			            else
				            Refresh(true);
			            TextChanged?.Invoke(this, EventArgs.Empty);
			            VirtualView?.TextChanged?.Invoke(this, EventArgs.Empty);
		            }
	            }
			}
        }

        #endregion

        #region Font

        public virtual FNFont Font
        {
            get
            {
                return parms.Font;
            }
            set
            {
                // A null font is ignored, and the atlas subscription moves from the old font to
                // the new one.
                if (value != null && value != parms.Font)
                {
					if (parms.Font != null)
						parms.Font.AtlasResized -= HandleFontAtlasResized;
                    parms.Font = value;
	                parms.Font.AtlasResized += HandleFontAtlasResized;
                    SetNeedsRefresh();
                }
            }
        }

		#endregion

        #region Colors

        public Color TextColor
        {
            get
            {
                return parms.TextColor;
            }
            set
            {
                if (value != parms.TextColor)
                {
                    parms.TextColor = value;
                    // A refresh is requested only when the color is in use: the normal and
                    // selection colors while enabled, the disabled color while disabled.
                    if (enabled)
                        SetNeedsRefresh();
                }
            }
        }

        public Color DisabledTextColor
        {
            get
            {
                return parms.DisabledTextColor;
            }
            set
            {
                if (value != parms.DisabledTextColor)
                {
                    parms.DisabledTextColor = value;
                    if (!enabled)
                        SetNeedsRefresh();
                }
            }
        }

        public Color SelectedBackgroundColor
        {
            get
            {
                return parms.SelectedBackgroundColor;
            }
            set
            {
                if (value != parms.SelectedBackgroundColor)
                {
                    parms.SelectedBackgroundColor = value;
                    if (enabled)
                        SetNeedsRefresh();
                }
            }
        }

        public Color SelectedTextColor
        {
            get
            {
                return parms.SelectedTextColor;
            }
            set
            {
                if (value != parms.SelectedTextColor)
                {
                    parms.SelectedTextColor = value;
                    if (enabled)
                        SetNeedsRefresh();
                }
            }
        }

        #endregion

        #region Selection

        private int selStart;
	    private int selLength;

	    /// <summary>
	    /// Only stores the range; it is applied on the next Refresh, and no refresh is requested
	    /// here.
	    /// </summary>
	    public void SetSelection(int start, int length)
	    {
		    selStart = start;
		    selLength = length;
	    }

        #endregion

        #region Layout

		public FNTextAutoSize AutoSize
		{
			get {
				return autoSize;
			}
			set {
				if (value != autoSize)
				{
					autoSize = value;
					blocks.BlockWidth = (autoSize != FNTextAutoSize.Height && parms.Wrap == FNWrapType.None) ? int.MaxValue : Width - parms.Padding * 2;
					// Empty text is only marked for refresh, since there is nothing to measure.
					if (autoSize == FNTextAutoSize.None || Text == "")
				        SetNeedsRefresh();
					else
					    Refresh(true);
				}
			}
		}

		public FNWrapType Wrap
		{
			get {
				return parms.Wrap;
			}
			set {
				if (value != parms.Wrap)
				{
					parms.Wrap = value;
					blocks.BlockWidth = (autoSize != FNTextAutoSize.Height && parms.Wrap == FNWrapType.None) ? int.MaxValue : Width - parms.Padding * 2;
                    SetNeedsRefresh();
				}
			}
		}

		public FNTextAlignment Alignment
		{
			get {
				return parms.Alignment;
			}
			set {
				if (value != parms.Alignment)
				{
					parms.Alignment = value;
					SetNeedsRefresh();
				}
			}
		}

        #endregion

        #region Event Handlers

		/// <summary>
		/// A resized glyph atlas can change the measured text, so the layout is redone.
		/// </summary>
		private void HandleFontAtlasResized(object sender, EventArgs e)
	    {
			SetNeedsRefresh();
	    }

		#endregion

		#region Text Shortening

		/// <summary>
		/// Only the first block is measured and shortened, and a zero maxWidth means no limit. The
		/// cut text plus the ellipsis string replace that block's text directly rather than going
		/// through Text, so TextChanged is not raised.
		/// </summary>
		public void ShortenTextWithEllipses(int maxWidth)
	    {
		    if (maxWidth != 0 && blocks != null && blocks[0].Width > maxWidth)
		    {
			    int fitLength = blocks[0].CalculateOverflowTextWidth(maxWidth);
            	blocks[0].Text = blocks[0].Text.Substring(0, fitLength) + FNRes.Str.Ellipsis;
			    Refresh(true);
            }
        }

        #endregion
	}
}
