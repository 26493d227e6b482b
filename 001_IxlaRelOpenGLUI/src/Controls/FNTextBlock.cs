using System;
using System.Drawing;
using System.Text;
using System.Collections.Generic;
using OpenTK.Graphics.ES20;
using IxlaRel.OpenGL.Res;
using Math=System.Math;

namespace IxlaRel.OpenGL.UI.Controls
{
	public class FNTextBlock : FNControl
	{
		#region Constructors, Finalizer and Dispose

		/// <summary>
		/// The height of 10 is a placeholder; Refresh resizes the block to fit the text.
		/// </summary>
		public FNTextBlock(FNCanvas canvas, string name, FNTextBlockParams parms, string text, int width) :
			base(canvas, name, new Rectangle(0, 0, width, 10))
		{
			// copy parameters
			this.parms = parms;
			this.text = text;

			// initialize
			this.useParentClipping = parms.UseParentClipping;
			this.BackgroundColor = parms.BackgroundColor;
			this.TouchEnabled = parms.TouchEnabled;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// dispose of our own resources
				if (arrays != null) arrays.Destroy();
				if (glyphs != null) glyphs.Clear();
				foreach (FNRectangle r in rects) r.Dispose();
				rects.Clear();
			}

			// clear references
			text = null;
			arrays = null;
			glyphs = null;

			// call base class method
			base.Dispose(disposing);
		}

		#endregion

		#region Overrides

		// refresh the text block
		public override void Refresh(bool force = false)
		{
			if (needsRefresh || force)
			{
				if (parms != null)
				{
					// delete the old arrays
					arrays.Destroy();

					// get the text
					string t = text;
					// Masking keeps the length, so glyph indices still match characters in text.
					// Example: "abc" with '*' and clear index 1 renders "*b*". A space as
					// PasswordChar means no masking.
					if (parms.PasswordChar != NoPasswordChar)
					{
						// convert the text to password (eg, with '*' characters)
						t = new string(parms.PasswordChar, text.Length);

						// show the clear text at the specified character index
						if (parms.ClearTextCharacterIndex > -1 && parms.ClearTextCharacterIndex < text.Length)
						{
							StringBuilder sb = new StringBuilder(t);
							sb[parms.ClearTextCharacterIndex] = text[parms.ClearTextCharacterIndex];
							t = sb.ToString();
						}
					}

					// create new arrays based on this text
					int underhang;
					FNMultiAtlasArrays newArrays = FNMultiAtlasArrays.Create(FNShader.TextShader, BeginMode.Triangles, FNArrays.DefaultAllocationIncrement);
					FNArrays arraysUnderline = null;
					if (parms.Font.Underline || parms.Font.StrikeThrough)
						arraysUnderline = FNArrays.Create(FNShader.ColorShader, BeginMode.Triangles, FNArrays.DefaultAllocationIncrement);
					SizeF newSize = parms.Font.GetArrays(newArrays, arraysUnderline, t, (parms.Enabled ? parms.TextColor : parms.DisabledTextColor), out glyphs, out underhang);

					// if the wrap type is NONE or ELLIPSIS, size to fit the text
					if (parms.Wrap == FNWrapType.None || parms.Wrap == FNWrapType.Ellipsis)
					{
						arrays.Add(newArrays);
						if (arraysUnderline != null)
							arrays.Add(arraysUnderline);
						Size = newSize.ToSize();
					}

					// if the wrap type is CHARACTER or WORD, create a line for each wrapped block
					else
					{
						// go through the arrays
						int start = 0;
						float currWidth = 0;
						float currHeight = 0;
						FNFontGlyph prevGlyph = null;
						for (int i = 0; i < glyphs.Count; )
						{
							// get this glyph and the width it adds to the text
							FNFontGlyph glyph = glyphs[i];
							float glyphWidth = glyph.advance.Width + (prevGlyph != null ? glyph.GetKerning(prevGlyph.unicode) : 0);

							// if this glyph goes beyond the width, create an array with what we have
							if (currWidth > 0 && currWidth + glyphWidth > Width)
							{
								// if we're doing word wrapping, find the end of the previous word
								if (parms.Wrap == FNWrapType.Word)
								{
									int end;
									// Scans back from the overflowing glyph for a space, tab or
									// newline; the line then ends after it. When the line has no
									// such character it breaks at the overflowing glyph, as in
									// character wrap.
									for (end = i; end >= start && text[end] != ' ' && text[end] != '\t' && text[end] != '\n'; end -= 1);
									if (end >= start) i = end + 1;
								}

								// at least 1 character
								if (i == start) i += 1;

								// create a sub-array with the text between start and i
								FNArrays subArrays = FNMultiAtlasArrays.Copy(newArrays, start, i - start);
								// Each line's copy is shifted to x = 0 and then offset by its
								// alignment and its line's y.
								subArrays.TranslateXTo(0);
								float subX = GetGlyphsX(glyphs, start, i - start);
								subArrays.OffsetVertices(new PointF(subX, currHeight));
								arrays.Add(subArrays);

								// increment to the next line, update the width, reset the previous glyph
								currHeight += parms.Font.Height;
								start = i;
								currWidth = 0;
								prevGlyph = null;
							}

							// otherwise add this character to the current array
							else
							{
								currWidth += glyphWidth;
								prevGlyph = glyph;
								i += 1;
							}
						}

						// if there's anything left
						if (currWidth > 0 || arrays.Count == 0)
						{
							// create a sub-array with the text between start and i
							FNArrays subArrays = FNMultiAtlasArrays.Copy(newArrays, start, glyphs.Count - start);
							subArrays.TranslateXTo(0);
							float subX = GetGlyphsX(glyphs, start, glyphs.Count - start);
							subArrays.OffsetVertices(new PointF(subX, currHeight));
							arrays.Add(subArrays);

							currHeight += parms.Font.Height;
						}

						// update our height
						Height = (int)Math.Ceiling(currHeight > 0 ? currHeight : parms.Font.Height);
						// In wrap mode only copies are kept, so the full arrays are disposed;
						// underline and strike-through vertices are not kept in this mode.
						newArrays.Dispose();
						if (arraysUnderline != null)
							arraysUnderline.Dispose();
					}

					// remove the old rect colors
					for (int i = 0; i < rects.Count; i += 1)
						rects[i].Dispose();
					rects.Clear();

					// add the new rect colors
					CreateBackgroundRects(rects, selStart, selLength, true);

					// call the base class method to do the refreshing
					base.Refresh(force);
				}
			}
		}

		/// <summary>
		/// Builds one highlight rect per line that overlaps the selection and recolors the selected
		/// glyphs. Nothing is done for an empty selection or one running past the text.
		/// </summary>
		public void CreateBackgroundRects(List<FNRectangle> rectsLocal, int selStartLocal, int selLengthLocal, bool updateArrays)
		{
			int selEnd = selStartLocal + selLengthLocal;
			if (selLengthLocal > 0 && selStartLocal >= 0 && selEnd <= text.Length)
			{
				// go through the arrays
				int currY = 0;
				int lineStart = 0;
				foreach (FNArrays lineArrays in arrays)
				{
					// if this array is in the selection range
					if (lineStart < selEnd && lineStart + lineArrays.NumRects > selStartLocal)
					{
						// the array's selection start and length
						int arrayStart = (selStartLocal > lineStart ? selStartLocal - lineStart : 0);
						// The selection length is clipped to this line. Example: selection 3..10
						// over a line covering 5..8 gives arrayStart 0 and arrayLength 3.
						int arrayLength = selLengthLocal;
						if (selStartLocal < lineStart)
							arrayLength -= lineStart - selStartLocal;
						if (arrayStart + arrayLength > lineArrays.NumRects)
							arrayLength = (int)lineArrays.NumRects - arrayStart;

						// change character rect colors for this array
						lineArrays.SetRectColors(parms.SelectedTextColor, (uint)arrayStart, (uint)arrayLength);

						// determine the bounding rect of the selection
						float x, y, x2, y2;
						lineArrays.GetRectVertices(arrayStart, out x, out y, out x2, out y2);
						Rectangle r = new Rectangle((int)x, currY, 10, parms.Font.Height);
						// The rect ends where the next unselected glyph starts, or at the line's
						// text width when the selection reaches the line end.
						if (arrayStart + arrayLength < lineArrays.NumRects)
						{
							// use the next rect as the width
							lineArrays.GetRectVertices(arrayStart + arrayLength, out x, out y, out x2, out y2);
							r.Width = (int)x - r.X;
						}
						else
						{
							// use the width of the last glyph
							r.Width = (int)FNUtils.GetTextWidth(glyphs, GetLineIndex(lineArrays), (int)lineArrays.NumRects, 0) - r.X;
						}

						// create a rect for this selection
						FNRectangle newRect = new FNRectangle(r, 0, parms.SelectedBackgroundColor);
						rectsLocal.Add(newRect);
					}

					// advance to the next line
					currY += parms.Font.Height;
					lineStart += (int)lineArrays.NumRects;
				}
			}
		}

		// draw 
		public override void DrawUnder(FNDrawState drawState)
		{
			base.DrawUnder(drawState);
			if (parms != null && parms.Font != null && parms.Font.Atlas != null)
			{
				// draw the background rect
				foreach (FNRectangle r in rects)
					r.Draw(canvas.ModelViewMatrix);

				// draw the arrays
				arrays.Draw(canvas.ModelViewMatrix);
			}
		}

		#endregion

		#region Properties

		// parameters
		public FNTextBlockParams Parms
		{
			get {	return parms;	}
			set {	if (value != parms) {	parms = value;	Refresh(true);	}	}
		}

		// the text
		public string Text
		{
			get {	return text;	}
			set {	if (value != text) {	text = value;	Refresh(true);	}	}
		}

		// the set of glyphs contained in the text
		public FNFontGlyphList Glyphs
		{
			get {	return glyphs;	}
		}

		// the number of lines
		public int NumLines
		{
			get {	return arrays.Count;	}
		}

		// the selection range
		public void SetSelection(int start, int length)
		{
			if (start != selStart || length != selLength)
			{
				selStart = start;
				selLength = length;
				SetNeedsRefresh();
			}
		}
		public int SelStart { get {	return selStart; }	}
		public int SelLength { get {	return selLength; }	}

		// convert between indexes and locations
		public int GetLineLength(int line)
		{
			if (line < 0 || line >= arrays.Count)
				return 0;
			return (int)arrays[line].NumRects;
		}
		public Point GetLineLocation(int line)
		{
			Point p = Point.Empty;
			// Lines are all one font height, so line n starts at n * Font.Height.
			for (int i = 0; i < line; i += 1) p.Y += parms.Font.Height;
			return p;
		}
		public Point GetLocation(int line, int numChars)
		{
			Point p = GetLineLocation(line);
			int index = GetLineIndex(line);

			float x = 0;
			FNFontGlyph prevGlyph = null;
			// The sum includes kerning against the previous glyph and stops at the end of the
			// glyphs; it is rounded up.
			for (int i = 0; i < numChars && index + i < glyphs.Count; i += 1)
			{
				FNFontGlyph glyph = glyphs[index + i];
				x += glyph.advance.Width + (prevGlyph != null ? glyph.GetKerning(prevGlyph.unicode) : 0);
				prevGlyph = glyph;
			}
			p.X = (int)Math.Ceiling(x);

			return p;
		}
		public Rectangle GetFrame(int line, int numChars)
		{
			Point p = GetLineLocation(line);
			int index = GetLineIndex(line);

			float x = 0;
			FNFontGlyph prevGlyph = null;
			for (int i = 0; i < numChars && index + i < glyphs.Count; i += 1)
			{
				FNFontGlyph glyph = glyphs[index + i];
				x += glyph.advance.Width + (prevGlyph != null ? glyph.GetKerning(prevGlyph.unicode) : 0);
				prevGlyph = glyph;
			}

			// Indexes the glyph after the first numChars; numChars must stay below the remaining
			// glyph count, since nothing guards this.
			FNFontGlyph nextGlyph = glyphs[index + numChars];
			int width = (int)Math.Floor(nextGlyph.advance.Width + (prevGlyph != null ? nextGlyph.GetKerning(prevGlyph.unicode) : 0));

			return new Rectangle((int)Math.Floor(x), p.Y, width, Height);
		}
		/// <summary>
		/// Turns a text index into a line and changes index to the offset within that line. An
		/// index past the end lands at the end of the last line; -1 means no lines.
		/// </summary>
		public int GetIndexLine(ref int index)
		{
			if (arrays != null && arrays.Count > 0)
			{
				for (int i = 0; i < arrays.Count; i += 1)
				{
					FNArrays arr = arrays[i];
					if (index < arr.NumRects)
						return i;
					else
						index -= (int)arr.NumRects;
				}
				index = (int)arrays[arrays.Count - 1].NumRects;
				return arrays.Count - 1;
			}
			return -1;
		}
		public int GetLineIndex(int line)
		{
			int index = 0;
			for (int i = 0; i < line && i < arrays.Count; i += 1)
				index += (int)arrays[i].NumRects;
			return index;
		}
		public int GetLineIndex(FNArrays arr)
		{
			return GetLineIndex(arrays.IndexOf(arr));
		}

		// return the number of characters such that the width fits within the available width
		public int GetCaretIndex(int line, int width, int padding)
		{
			// start assuming we fit all of the characters into the area
			FNArrays arr = arrays[line];
			int index = GetLineIndex(line);
			int i = 0;
			float prevTextWidth = 0;
			float textWidth = 0;
			// Grows the count until the text reaches the width, then steps back one if the
			// previous count ends closer to the width. Example: widths 40 and 52 for width 45 give
			// 40 as the closer fit.
			while (i < arr.NumRects && textWidth < width)
			{
				i += 1;
				prevTextWidth = textWidth;
				textWidth = FNUtils.GetTextWidth(glyphs, index, i, padding);
			}

			// return the number of characters fitting
			if (textWidth > width && width - prevTextWidth < textWidth - width)
				i -= 1;
			return i;
		}

		#endregion

		#region Private Methods

		// given a set of glyphs in a MultiArray, string together all corresponding
		// Arrays into a list of glyphs comprising the specified range, and determine the x translation
		// required to center/left/right justify the set of glyphs on their line
		// NOTE: all glyphs are assumed to be on the same line
		float GetGlyphsX(FNFontGlyphList glyphs, int start, int count)
		{
			// create a glyph list of just the component glyphs
			FNFontGlyphList stringGlyphs = new FNFontGlyphList();
			for (int i = 0; i < count; i += 1)
				stringGlyphs.Add(glyphs[start + i]);

			// get the width of the string
			int underhang;
			Size stringSize = parms.Font.StringSize(stringGlyphs, out underhang);

			// Left wins when both Left and Right flags are set; centering uses integer halving.
			return ((parms.Alignment & FNTextAlignment.Left) != 0 ? 0 :
				((parms.Alignment & FNTextAlignment.Right) != 0 ? (Width - stringSize.Width) :
				((Width - stringSize.Width) / 2)));
		}

		// return the index of the last character that will fit in 'maxWidth'
		public int CalculateOverflowTextWidth(int maxWidth)
		{
			// find out where the "..." text will go
			float textWidth = 0;
			FNFontGlyph prevGlyph = null;
			FNFontGlyph dotGlyph = parms.Font.GetGlyph('.');
			// The width of "..." is three dot advances plus two dot-to-dot kernings.
			float overflowWidth = 3 * dotGlyph.advance.Width + 2 * dotGlyph.GetKerning(dotGlyph.unicode);
			int index;
			for (index = 0; index < glyphs.Count; index += 1)
			{
				FNFontGlyph glyph = glyphs[index];
				float glyphWidth = glyph.advance.Width + (prevGlyph != null ? glyph.GetKerning(prevGlyph.unicode) : 0);
				float extraWidth = dotGlyph.GetKerning(glyph.unicode) + overflowWidth;
				// Stops before the first glyph that would leave no room for the dots; the first
				// glyph always counts, so the result is at least 1 when there are glyphs.
				if (textWidth > 0 && textWidth + glyphWidth > maxWidth - extraWidth) break;
				textWidth += glyphWidth;
				prevGlyph = glyph;
			}

			return index;
		}

		#endregion

		#region Private Variables

		protected int selStart = 0;
		protected int selLength = 0;
		protected FNTextBlockParams parms = null;
		protected string text = "";
		protected FNArraysList arrays = new FNArraysList();
		protected FNFontGlyphList glyphs = new FNFontGlyphList();
		protected List<FNRectangle> rects = new List<FNRectangle>();

		#endregion

		#region Public Class Variables

		public static char NoPasswordChar = ' ';
		public static Color DefaultTextColor = Color.White;
		public static Color DefaultBackgroundColor = Color.Transparent;
		public static Color DefaultDisabledTextColor = Color.Gray;
		public static Color DefaultSelectedTextColor = Color.Yellow;
		public static Color DefaultSelectedBackgroundColor = Color.FromArgb(25, 89, 191);
		public static Color DefaultDisabledSelectedTextColor = Color.Gold;
		public static Color DefaultDisabledSelectedBackgroundColor = Color.DarkBlue;

		#endregion
	}

	// FNTextBlockList class
	public class FNTextBlockList : List<FNTextBlock>
	{
		#region Constructor

		// constructor
		public FNTextBlockList(FNCanvas canvas, FNTextBlockParams parms, int blockWidth=int.MaxValue)
		{
			this.canvas = canvas;
			this.parms = parms;
			this.blockWidth = blockWidth;
		}

		#endregion

		#region Private Variables

		protected FNCanvas canvas;
		protected FNTextBlockParams parms;
		protected int blockWidth;

		#endregion

		#region Public Methods

		// refresh
		public void Refresh(bool force = false)
		{
			foreach (FNTextBlock block in this)
			{
				block.Width = blockWidth;
				block.Refresh(force);
			}
		}

		// set need refresh
		public void SetNeedsRefresh()
		{
			foreach (FNTextBlock line in this)
			{
				line.SetNeedsRefresh();
			}
		}

		// add interface blocks to the parent control
		public void AddToControl(FNControl parent)
		{
			foreach (FNTextBlock block in this)
				parent.Add(block);
		}

		// destroy
		public void Destroy()
		{
			// Goes backwards so RemoveAt keeps earlier indices valid; each block is detached from
			// its parent before disposal.
			for (int i = Count - 1; i >= 0; i -= 1)
			{
				FNTextBlock block = this[i];
				if (block.Parent != null) block.Parent.Remove(block);
				RemoveAt(i);
				block.Dispose();
			}
		}

		// width of each block
		public int BlockWidth
		{
			get {	return blockWidth;	}
			set
			{
				if (value != blockWidth)
				{
					blockWidth = value;
					// Width is only pushed to blocks in wrapping modes; the others size themselves
					// to their text.
					if (parms.Wrap != FNWrapType.None && parms.Wrap != FNWrapType.Ellipsis)
					{
						foreach (FNTextBlock block in this)
						{
							block.Width = blockWidth;
						}
					}
				}
			}
		}

		// first block in the list
		public FNTextBlock First
		{
			get {	return (Count > 0 ? this[0] : null);	}
		}

		// last block in the list
		public FNTextBlock Last
		{
			get {	return (Count > 0 ? this[Count - 1] : null);	}
		}

		// get/set the text in the list
		public string Text
		{
			get
			{
				string s = "";
				bool first = true;
				foreach (FNTextBlock block in this)
				{
					if (!first)
						s += "\n";
					else
						first = false;
					s += block.Text;
				}
				return s;
			}
			set
			{
				// start with the first block at the left top
				Point p = new Point(parms.Padding, parms.Padding);
				Destroy();
				int i = 0;
				// One block per line. A "\r\n" pair is removed as a whole, so k is the separator
				// length. The blocks are placed one under another from the padding origin, each
				// refreshed first so that its height fits its text.
				while (i < value.Length)
				{
					// find the next carriage return
					int j = value.IndexOf("\n", i);
					int k = 1;
					if (j == -1)
						j = value.Length;
					else if (j > 0 && value[j - 1] == '\r') { j -= 1; k += 1; }

					// create a block for this text
					FNTextBlock block = new FNTextBlock(canvas, "textBlock", parms, value.Substring(i, j - i), blockWidth);
					block.Location = p;
					block.Refresh();
					p.Y += block.Height;
					Add(block);

					i = j + k;
				}

				// position for the empty last line if we need one
				if (value.Length == 0 || (value.Length > 0 && value[value.Length - 1] == '\n'))
				{
					FNTextBlock block = new FNTextBlock(canvas, "textBlock", parms, "", blockWidth);
					block.Location = p;
					Add(block);
				}
			}
		}

		#endregion
	}

	// FNTextBlockParams class
	public class FNTextBlockParams
	{
		public FNFont Font;
		public FNWrapType Wrap;
		public int Padding;
		public Color TextColor = FNTextBlock.DefaultTextColor;
		public Color BackgroundColor = FNTextBlock.DefaultBackgroundColor;
		public Color DisabledTextColor = FNTextBlock.DefaultDisabledTextColor;
		public Color SelectedTextColor = FNTextBlock.DefaultSelectedTextColor;
		public Color SelectedBackgroundColor = FNTextBlock.DefaultSelectedBackgroundColor;
		public Color DisabledSelectedTextColor = FNTextBlock.DefaultDisabledSelectedTextColor;
		public Color DisabledSelectedBackgroundColor = FNTextBlock.DefaultDisabledSelectedBackgroundColor;
		public char PasswordChar = FNTextBlock.NoPasswordChar;
		public int ClearTextCharacterIndex = -1;
		public FNTextAlignment Alignment = FNTextAlignment.Left;
		public bool UseParentClipping = false;
		public bool TouchEnabled = true;
		public bool Enabled = true;

		// constructor
		public FNTextBlockParams(FNFont font, FNWrapType wrap = FNWrapType.None, int padding = 0)
		{
			Font = font;
			Wrap = wrap;
			Padding = padding;
		}
	}

	// FNTextLine class
	public class FNTextLine
	{
		public FNArrays arrays;
	}
}
