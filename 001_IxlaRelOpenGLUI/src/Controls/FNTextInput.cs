using System;

using Uri = Android.Net.Uri;
using EditorInfo = Android.Views.InputMethods.EditorInfo;
using ImeAction = Android.Views.InputMethods.ImeAction;
using View = Android.Views.View;
using Keycode = Android.Views.Keycode;
using InputMethodManager = Android.Views.InputMethods.InputMethodManager;
using CorrectionInfo = Android.Views.InputMethods.CorrectionInfo;
using CompletionInfo = Android.Views.InputMethods.CompletionInfo;
using Color = Android.Graphics.Color;
using AlertDialog = Android.App.AlertDialog;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views.InputMethods;
using Android.Views;
using Android.Util;

using IxlaRel.OpenGL.UI.Automation;
using IxlaRel.OpenGL.UI.Settings;

namespace IxlaRel.OpenGL.UI.Controls
{
	public partial class FNTextInput : FNScrollArea
	{
		#region Static constant fields

		public static int DefaultPadding = FNCanvas.Scale(2);
		public static System.Drawing.Size DefaultSize = new System.Drawing.Size(FNCanvas.Scale(100), FNCanvas.Scale(20));
		public static System.Drawing.Color DefaultHintColor = System.Drawing.Color.Gray;
		/// <summary>
		/// How long a password field shows the last typed character before masking it again. The
		/// timer takes this value, and ShowLastCharacterClearTimeoutSec changes it per control.
		/// </summary>
		public static double DefaultShowLastCharacterClearTimeoutSec = 2.0;

		#endregion

		#region Private fields

		// Properties
		protected FNTextInputType inputType;
		protected FNTextInputKeyboardType keyboardType;
		protected FNTextInput.SoftInputChangeHandler softInputChangeHandler;
		protected FNTextBlockParams parms;
		protected FNTextBlockList blocks;
		/// <summary>
		/// Remembers the caret X across repeated Up/Down presses, so the caret returns to the same
		/// column after passing a shorter line. -1 means none, and any other key resets it.
		/// </summary>
		protected int upDownX = -1;
		protected string hint = "";
		protected System.Drawing.Color cachedTextColor = FNTextBlock.DefaultTextColor;
		protected char cachedPasswordChar = FNTextBlock.NoPasswordChar;
		protected bool showLastCharacterClearText = true;
		protected FNTimer lastCharacterClearTimer;

		// "Touched" positions
		internal TextPosition caret;					// where the caret currently is
		internal TextPosition lastCaret;				// last cached caret
		/// <summary>
		/// selStart is the anchor and selEnd the moving end, so selEnd may come before selStart.
		/// Nothing is selected while the two compare equal, and GetSelectedPosition puts them in
		/// text order.
		/// </summary>
		internal TextPosition selStart;					// the start of the selected text
		internal TextPosition selEnd;					// the end of the selected text

		// Caret drawing
		protected System.Drawing.Point caretPoint1;
		protected System.Drawing.Point caretPoint2;

		// Attributes
		protected int maxLength;
		protected bool readOnly;
		protected bool multiLine;
		protected bool touchDown;
		protected bool isDisplayingHint;
		protected FNWrapType cachedWrap;
		protected bool lastLongPressed;
		protected bool lastDoubleTapped;
		protected bool editing;
		/// <summary>
		/// Starts true so the first Refresh with ellipsis wrap decides between the full blocks and
		/// the truncated overflow blocks.
		/// </summary>
		private bool focusChanged = true;
		private FNTextBlockList overflowBlocks;
		/// <summary>
		/// Set when Refresh has already put the caret at the end of an overflowing field, so the
		/// next tap release does not move it again.
		/// </summary>
		private bool ignoreSetCaretOnUp;
		/// <summary>
		/// When set, an Enter that inserts no line break and the keyboard's Done action both drop
		/// focus.
		/// </summary>
		public bool loseFocusOnEnter;

		// caret rectangle
		protected static CaretRectangle caretRect;

		#endregion

		#region Construction

		public FNTextInput(FNCanvas canvas, string name, string text=null)
			: this(canvas, name, FNTextInputType.Text, text)
		{
		}

		/// <summary>
		/// The int input types preset the number keyboard here; Initialize sets KeyboardType again
		/// from the same input type.
		/// </summary>
		protected FNTextInput(FNCanvas canvas, string name, FNTextInputType inputType, string text=null)
			: base(canvas, name, new Rectangle(Point.Empty, DefaultSize))
		{
			this.inputType = inputType;
			if (inputType == FNTextInputType.SignedInt || inputType == FNTextInputType.UnsignedInt)
				keyboardType = FNTextInputKeyboardType.Number;

			// Must run before Text is assigned below. It creates the key listener that the Text
			// setter attaches as a span to the new editable.
			Initialize();

			// set up stuff
			panRecognizer.RemoveTouchFocus = false;
			// Recognizers start empty. The pan recognizer comes back when editing starts on a
			// non-touch canvas, after a tap on a touch screen, or when the field is read-only.
			recognizers.Clear();
			InputTypes = FNInputType.Char | FNInputType.Key | FNInputType.Tab;

			// set up accessibility
			CleanupAutomationObjects();
			if (Canvas.AutomationEnabled)
				VirtualView = new FNTextInputVirtualView(this);

			// create text stuff
			parms = new FNTextBlockParams(canvas.GetFont(FNFont.DefaultFontSize, false, false, false, true), FNWrapType.None, DefaultPadding);
			// The font may be null; then no atlas resize subscription is made and Dispose skips
			// the unsubscribe.
			if (parms.Font != null)
				parms.Font.AtlasResized += HandleFontAtlasResized;
			// Blocks must exist before Text is set, because the text setter does nothing while
			// blocks is null. Its Count == 0 check forces block creation even for empty text.
			blocks = new FNTextBlockList(canvas, parms, int.MaxValue);
			Text = text ?? "";

			// set up overflow text stuff
			overflowBlocks = new FNTextBlockList(canvas, parms, int.MaxValue);
			// Gives the overflow list its starting empty text; CalculateOverflowText later writes
			// into its first block.
			overflowBlocks.Text = "";

			// set things up
			CanFocus = true;
			HorizontalScrollBarVisibility = FNScrollBarVisibility.Never;
			VerticalScrollBarVisibility = FNScrollBarVisibility.IfNecessary;
			VerticalScrollBar.PositionChanged += HandleVerticalScrollBarPositionChanged;
			contentArea.TouchEnabled = false;
			// When the reveal timeout fires, the typed character is masked again. The relayout can
			// reset the caret, so its index is saved and put back.
			lastCharacterClearTimer = new FNTimer(DefaultShowLastCharacterClearTimeoutSec, (sender, args) =>
				{
					if (parms?.ClearTextCharacterIndex != -1)
					{
						parms.ClearTextCharacterIndex = -1;
						int cachedCaretIndex = CaretIndex;
						Refresh(true);
						CaretIndex = cachedCaretIndex;
					}
				});

			// set up event handlers
			FocusChanged += HandleFocusChanged;
		}

		/// <summary>
		/// The keyboard is detached first so the soft input no longer points at this control while
		/// it is torn down. Nulling parms and the block lists afterwards turns Refresh,
		/// SetNeedsRefresh and AfterResize into no-ops.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// stop editing and drop the keyboard if we're gone
			canvas.SoftInput.DetachAndHideKeyboard(this);

			// cleanup platform specific bits
			DisposeInternal(disposing);

			if (disposing)
			{
				blocks?.Destroy();
				overflowBlocks?.Destroy();
			}

			// cleanup lastCharacterClear timer
			lastCharacterClearTimer.Stop();

			// cleanup font
			if (parms?.Font != null)
				parms.Font.AtlasResized -= HandleFontAtlasResized;

			// cleanup fields
			parms = null;
			blocks = null;
			overflowBlocks = null;

			// cleanup event handlers
			FocusChanged -= HandleFocusChanged;

			// do the base stuff
			base.Dispose(disposing);
		}

		#endregion

		#region Refresh

		public override void Refresh(bool force=false)
		{
			if (needsRefresh || force)
			{
				if (blocks != null)
				{
					blocks.Refresh(force);
					overflowBlocks.Refresh(force);
					// With ellipsis wrap, a focus change swaps which block list is attached. The
					// full text is shown while focused, and the truncated text when unfocused and
					// too wide.
					if (Wrap == FNWrapType.Ellipsis && focusChanged)
					{
						UpdateBlocks();

						// on a touch screen, if we have focus, pretend CaretIndex was changed so the caret is drawn
						// without this, the caret will get set when the user releases the finger
						if (HasFocus && Overflow)
						{
							// Puts the caret after the last glyph of the first block, so a focused
							// overflowing field shows its end.
							SetCaret(blocks[0], 0, blocks[0].Glyphs.Count);
							// On touch screens the finger release would otherwise move the caret
							// to the touch point; this skips that one placement.
							if (canvas.IsTouchScreen)
								ignoreSetCaretOnUp = true;
						}

						focusChanged = false;
					}

					// position the text blocks
					Size contentSize;
					// An unfocused overflowing field lays out the truncated ellipsis text instead
					// of the full text.
					if (!HasFocus && Overflow)
						contentSize = PositionTextBlocks(overflowBlocks);
					else
						contentSize = PositionTextBlocks(blocks);

					// get the selection boxes for the text
					if (Enabled && (canvas.IsTouchScreen || HasFocus))
					{
						// Splits the whole-text selection into per-block ranges; blocks are joined
						// by one newline, hence the +1 below. Example: with blocks "abc" and
						// "defg" and a selection at 2 of length 4, block 0 gets (2, 1), and block
						// 1 starts at 4 and gets (0, 2).
						int selPos, selLen;
						GetSelectedPosition(out selPos, out selLen);
						int endPos = selPos + selLen;

						int index = 0;
						foreach (FNTextBlock block in blocks)
						{
							string text = block.Text;
							if (index < endPos && index + text.Length > selPos)
							{
								int start = (selPos > index? selPos - index: 0);
								int len = selLen;
								if (selPos < index)
									len -= index - selPos;
								if (start + len > text.Length)
									len = text.Length - start;
								block.SetSelection(start, len);
							}
							else
								block.SetSelection(0, 0);
							index += text.Length + 1;
						}
					}
					else
					{
						foreach (FNTextBlock block in blocks)
							block.SetSelection(0, 0);
					}

					// set the content size based on the text blocks
					ContentSize = contentSize;

					// adjust things if we have a focus, otherwise just handle scroll bars
					// base.Refresh() will invoke FNScrollArea.AfterResize()
					canvas.SoftInput.CaretAnchorController.Update(this);
					UpdatePlatformSpecific();
					base.Refresh(force);
				}
			}
		}

		public override void SetNeedsRefresh()
		{
			base.SetNeedsRefresh();
			if (blocks != null)
				blocks.SetNeedsRefresh();
			if (overflowBlocks != null)
				overflowBlocks.SetNeedsRefresh();
		}

		/// <summary>
		/// A resize changes the wrap width. The blocks are rebuilt (from the hint text while the
		/// hint shows), scrolling resets to the top left, and the caret returns to the same text
		/// index.
		/// </summary>
		public override void AfterResize()
		{
			if (blocks != null)
			{
				// recreate the blocks (which will position them) and put the caret in the right place
				int index = CaretIndex;
				CreateBlocks(isDisplayingHint? Hint: Text);
				ContentOffset = Point.Empty;
				CaretIndex = index;
				// Makes the next Refresh work out again whether the ellipsis text is needed at the
				// new width.
				if (Wrap == FNWrapType.Ellipsis)
					focusChanged = true;
			}

			// call the base
			base.AfterResize();
		}

		/// <summary>
		/// The caret is drawn over the content, only in the visible phase of its blink and never
		/// for read-only fields.
		/// </summary>
		public override void DrawOver (FNDrawState drawState)
		{
			base.DrawOver (drawState);

			// Show the caret
			if (parms != null && CaretRect.Visible && !readOnly && (HasFocus || Editing))
				CaretRect.Draw(canvas.ModelViewMatrix);
		}

		#endregion

		#region Gestures

		// Handle gestures
		public override void LongPress()
		{
			base.LongPress();

			if (HasFocus)
			{
				if (!AnySelected)
					SelectCurrentWord(CaretIndex);
				lastLongPressed = true;
			}
		}

		#endregion

		#region Touch Input

		// Handle touch input
		public override void HandleTouchInput(FNTouchInput input)
		{
			// Process the touch
			if (Enabled && !readOnly)
			{
				// Did the view get moved before?
				bool cachedTouching = touching;

				// Do the base stuff
				base.HandleTouchInput(input);

				// Check the touch
				if (input.Action == FNInputAction.Down)
				{
					// Keep track
					if (!canvas.IsTouchScreen)
						ClearSelected();
					// On touch screens a press does not move the caret while text is selected, so
					// the selection survives the press.
					if (!canvas.IsTouchScreen || !AnySelected)
					{
						// Touch locations are relative to the visible area; adding ContentOffset
						// converts them to the content coordinates the blocks use.
						SetCaret(GetTouchPosition(new Point(ContentOffset.X + input.Location.X, ContentOffset.Y + input.Location.Y)));
						if (Editing)
							canvas.SoftInput.CaretAnchorController.ShowCenterAnchor(this);
						Refresh(true);
					}
					lastLongPressed = false;
					lastDoubleTapped = false;
					touchDown = true;
					input.Handled = true;
				}

				else if (input.Action == FNInputAction.DoubleTap)
				{
					// Keep track
					if (Editing)
						SelectCurrentWord(CaretIndex);
					lastDoubleTapped = true;
					input.Handled = true;
				}

				else if (touchDown && input.Action == FNInputAction.Move)
				{
					// Keep track
					if (Editing)
					{
						// Update the selection
						if (!canvas.IsTouchScreen && !AnySelected)
							selStart = caret;
						Point loc = new Point(ContentOffset.X + input.Location.X, ContentOffset.Y + input.Location.Y);
						// Dragging above or left of the content clamps to zero, which lands on the
						// first line or the start of a line.
						if (loc.X < 0)
							loc.X = 0;
						if (loc.Y < 0)
							loc.Y = 0;
						TextPosition cursorpos = GetTouchPosition(loc);
						// On touch screens a drag only moves the caret; the selection is extended
						// only on non-touch canvases.
						if (!canvas.IsTouchScreen)
							selEnd = cursorpos;
						SetCaret(cursorpos);
						Refresh(true);
						input.Handled = true;
					}
				}

				else if (touchDown && (input.Action == FNInputAction.Up || input.Action == FNInputAction.Cancel))
				{
					// Keep track
					touchDown = false;
					// The caret is placed on release only for a single-finger tap that moved less
					// than DefaultMaxTouchDistance, and only if the view was already tracking a
					// touch before this event.
					if (canvas.IsTouchScreen && cachedTouching && input.Action == FNInputAction.Up && input.NumTouches == 1 && touchDistance < DefaultMaxTouchDistance)
					{
						if (!ignoreSetCaretOnUp)
							SetCaret(GetTouchPosition(new Point(ContentOffset.X + input.Location.X, ContentOffset.Y + input.Location.Y)));
						ignoreSetCaretOnUp = false;
						if (!lastDoubleTapped && !lastLongPressed)
							ClearSelected();
						recognizers.Add(panRecognizer);
						Refresh(true);
					}
					lastDoubleTapped = false;
					lastLongPressed = false;
					// The release counts as handled only while editing, so taps on a field that is
					// not editing reach other handlers.
					input.Handled = Editing;
				}
			}
			else
			{
				// Do the base stuff
				base.HandleTouchInput(input);
			}
		}

		// Position the text blocks
		private Size PositionTextBlocks(FNTextBlockList blocks)
		{
			// Position all the content
			Size contentSize = new Size(0, 2 * DefaultPadding);
			// Lays out the blocks top to bottom with DefaultPadding on every side; the returned
			// size includes that padding.
			Point loc = new Point(DefaultPadding, DefaultPadding);
			foreach (var block in blocks)
			{
				block.Location = loc;
				block.Width = Width - (DefaultPadding * 2);
				block.Refresh();
				loc.Y += block.Height;
				if (block.Width > contentSize.Width)
					contentSize.Width = block.Width;
				contentSize.Height += block.Height;
			}
			contentSize.Width += DefaultPadding * 2;

			// If the content height is too big, we'll need another scroll bar, ugh.
			if (VerticalScrollBarVisibility != FNScrollBarVisibility.Never && contentSize.Height > Height)
			{
				// Text taller than the control needs a vertical scroll bar. The layout is redone
				// with the blocks narrowed by its width, which can change the wrapping and the
				// height.
				contentSize = new Size(0, 2 * DefaultPadding);
				loc = new Point(DefaultPadding, DefaultPadding);
				foreach (var block in blocks)
				{
					block.Location = loc;
					block.Width = Width - VerticalScrollBarWidth - (DefaultPadding * 2);
					block.Refresh();
					loc.Y += block.Height;
					if (block.Width > contentSize.Width)
						contentSize.Width = block.Width;
					contentSize.Height += block.Height;
				}
				contentSize.Width += DefaultPadding * 2;
			}

			// Center vertically if one line
			if (!multiLine && contentSize.Height < Height)
			{
				// A single-line field shorter than the control is centred vertically, and the
				// offset is added to the content height as well. Example: a Height of 20 and
				// content of 14 give an offset of 3 and a content height of 17.
				int offset = (Height - contentSize.Height) / 2;
				foreach (FNTextBlock block in blocks)
					block.Y += offset;
				contentSize.Height += offset;
			}

			return contentSize;
		}

		#endregion

		#region Mouse Input

		// Handle mouse input
		public override void HandleMouseInput(FNMouseInput input)
		{
			// Call base
			base.HandleMouseInput(input);

			// Only bother if we're running on a touch screen
			if (!canvas.IsTouchScreen)
				return;

			// Check the touch
			if (input.Action == FNInputAction.Down)
			{
				// Keep track
				ClearSelected();
				SetCaret(GetTouchPosition(new Point(ContentOffset.X + input.Location.X, ContentOffset.Y + input.Location.Y)));
				Refresh(true);
				touchDown = true;
				input.Handled = true;
			}

			else if (touchDown && input.Action == FNInputAction.Move)
			{
				// Update the selection
				if (!AnySelected)
					selStart = caret;
				Point loc = new Point(ContentOffset.X + input.Location.X, ContentOffset.Y + input.Location.Y);
				if (loc.X < 0)
					loc.X = 0;
				if (loc.Y < 0)
					loc.Y = 0;
				selEnd = GetTouchPosition(loc);
				SetCaret(selEnd);
				Refresh(true);
				input.Handled = true;
				FireSelectionChanged();
			}

			else if (touchDown && (input.Action == FNInputAction.Up || input.Action == FNInputAction.Cancel))
			{
				// Keep track
				touchDown = false;
			}
		}

		// Get the position for a touch point
		internal TextPosition GetTouchPosition(Point loc)
		{
			// Maps a content point to block, line and index. Above the first block it picks the
			// first line; below the last block or in a gap between blocks it picks the last line
			// of the last block. Needs at least one block.
			TextPosition pos = new TextPosition();

			// Find the text block
			foreach (FNTextBlock block in blocks)
			{
				if (loc.Y >= block.Y && loc.Y <= block.Bottom)
				{
					pos.Block = block;
					break;
				}
			}
			if (pos.Block == null)
			{
				if (loc.Y < blocks.First.Y)
				{
					pos.Block = blocks.First;
					pos.Line = 0;
				}
				else
				{
					pos.Block = blocks.Last;
					pos.Line = pos.Block.NumLines - 1;
				}
				pos.Index = pos.Block.GetCaretIndex(pos.Line, loc.X, DefaultPadding);
			}
			else
			{
				// Find the line
				pos.Line = -1;
				// Every line is taken as one font height tall; a point below the last line
				// resolves to the last line.
				int y = pos.Block.Y;
				for (int line = 0; line < pos.Block.NumLines; line++)
				{
					if (loc.Y <= y + parms.Font.Height)
					{
						pos.Line = line;
						break;
					}
					y += parms.Font.Height;
				}
				if (pos.Line == -1)
				{
					pos.Line = pos.Block.NumLines - 1;
					pos.Index = pos.Block.GetCaretIndex(pos.Line, loc.X, DefaultPadding);
				}
				else
					pos.Index = pos.Block.GetCaretIndex(pos.Line, loc.X, DefaultPadding);
			}

			return pos;
		}

		#endregion

		#region Character Input

		// Handle character input
		public override void HandleCharInput(FNCharInput input)
		{
			// Process the character
			if (Enabled && !readOnly)
			{
				// We're no longer doing up/down cursor
				upDownX = -1;

				// Check if it's valid
				string text = Text;
				// Characters below space are ignored. A MaxLength of 0 means no limit. With a
				// selection the character is accepted even at the limit, because the selection is
				// deleted first.
				if (input.Chr >= ' ' && (maxLength <= 0 || text.Length < maxLength || AnySelected))
				{
					// Get rid of any selection
					DeleteSelected();

					int index = CaretIndex;
					// This is the offset inside the block's text: the start of the caret's wrapped
					// line plus the index on it.
					int caretIndex = caret.Block.GetLineIndex(caret.Line) + caret.Index;
					if (caret.Index < caret.Block.Text.Length)
						caret.Block.Text = caret.Block.Text.Insert(caretIndex, input.Chr.ToString());
					else
						caret.Block.Text += input.Chr.ToString();
					// That offset is the character shown unmasked in a password field until the
					// reveal timer fires.
					SetClearTextCharacterIndex(showLastCharacterClearText ? caretIndex: -1);

					// Refresh
					Refresh(true);
					// The caret is set by whole-text index after the refresh, since the refresh
					// may rewrap the lines.
					CaretIndex = index + 1;
					FireValueChanged();
					input.Handled = true;
					if (Wrap == FNWrapType.Ellipsis)
						CalculateOverflowText();
				}
			}
		}

		#endregion

		#region Key Input

		// Handle key input
		public override void HandleKeyInput(FNKeyInput input)
		{
			// Process the event
			if (Enabled && !readOnly)
			{
				// Check if it's a key we care about
				bool selChange = false, textChange = false;
				string text = Text;
				int block = GetBlockIndex(caret.Block);
				// Any key other than Up or Down forgets the remembered column.
				if (input.Key != FNKeyCode.Up && input.Key != FNKeyCode.Down)
					upDownX = -1;
				switch (input.Key)
				{
					case FNKeyCode.Delete:
						if (input.Modifiers == FNKeyModifiers.None)
						{
							// Check if the caret is before the end
							// With the mods for the FNTextBlock, this is more difficult
							int index = CaretIndex;
							if (index < text.Length || AnySelected)
							{
								// If something is selected, remove it
								if (AnySelected)
								{
									selChange |= DeleteSelected();
									textChange = selChange;
								}

								// Otherwise remove the character that is right of the caret
								else
								{
									int lineIndex = caret.Block.GetLineIndex(caret.Line);
									// Deleting at the end of a block removes the newline that
									// separates it from the next block, so the blocks are rebuilt
									// from the whole text.
									if (lineIndex + caret.Index == caret.Block.Text.Length)
									{
										CreateBlocks(text.Remove(index, 1));
										CaretIndex = index;
									}
									else
										caret.Block.Text = caret.Block.Text.Remove(lineIndex + caret.Index, 1);

									// Always do a refresh for this change
									SetNeedsRefresh();
									SetCaret(caret);

									textChange = true;
								}
							}

							input.Handled = true;
							if (Wrap == FNWrapType.Ellipsis)
								CalculateOverflowText();
						}
						break;

					case FNKeyCode.Back:
						if (input.Modifiers == FNKeyModifiers.None)
						{
							// Remove the character to the left of the cursor
							int index = CaretIndex;
							if (AnySelected)
							{
								selChange |= DeleteSelected();
								textChange = selChange;
							}
							else if (index > 0)
							{
								// At the start of a line the character to the left is a newline or
								// sits on the previous wrapped line, so the whole text is rebuilt
								// instead of editing one block.
								if (caret.Index > 0)
									caret.Block.Text = caret.Block.Text.Remove(caret.Block.GetLineIndex(caret.Line) + caret.Index - 1, 1);
								else
									CreateBlocks(text.Remove(index - 1, 1));
								Refresh(true);
								CaretIndex = index - 1;
								textChange = true;
							}

							input.Handled = true;
							if (Wrap == FNWrapType.Ellipsis)
								CalculateOverflowText();
						}
						break;

					case FNKeyCode.Enter:
						// A line break is inserted only in multi-line fields, and it counts toward
						// MaxLength. Otherwise Enter can drop focus when loseFocusOnEnter is set.
						if (input.Modifiers == FNKeyModifiers.None && multiLine && (maxLength <= 0 || Text.Length < maxLength))
						{
							// Remove selection if any
							if (DeleteSelected())
								text = Text;

							// Insert a carriage return, recreating the blocks splits them at that point
							char c = '\n';
							int index = CaretIndex;
							// The block index is taken before the rebuild; the new line break puts
							// the caret at the start of the block after it.
							int blockIndex = blocks.IndexOf(caret.Block);
							if (index < text.Length)
								CreateBlocks(text.Insert(index, c.ToString()));
							else
								CreateBlocks(text + c);
							SetNeedsRefresh();
							SetCaret(blocks[blockIndex + 1], 0, 0);

							textChange = true;
							input.Handled = true;
						}
						else
						{
							if (loseFocusOnEnter)
							{
								HasFocus = false;
								input.Handled = true;
							}
						}
						break;

					case FNKeyCode.Left:
						if ((input.Modifiers & FNKeyModifiers.Control) != 0)
						{
							// Find the start of the word (after a space, tab or cr)
							if ((input.Modifiers & FNKeyModifiers.Shift) == 0)
								selChange |= ClearSelected();
							int index = CaretIndex;
							// Control+Left skips whitespace to the left, then the word before it.
							// Example: in "foo  bar" from index 8 it stops at 5.
							while (index > 0 && (text[index - 1] == ' ' || text[index - 1] == '\t' || text[index - 1] == '\n'))
								index--;
							while (index > 0 && text[index - 1] != ' ' && text[index - 1] != '\t' && text[index - 1] != '\n')
								index--;

							// Move the caret back to the first index
							if (index != CaretIndex)
							{
								if ((input.Modifiers & FNKeyModifiers.Shift) != 0)
								{
									if (!AnySelected)
										selStart = caret;
									selEnd = GetPosition(index);
									FireSelectionChanged();
								}
								SetCaret(GetPosition(index));
								selChange = true;
							}
							input.Handled = true;
						}
						else if (input.Modifiers == FNKeyModifiers.None || input.Modifiers == FNKeyModifiers.Shift)
						{
							// Remove the selection
							if (input.Modifiers == FNKeyModifiers.None)
								selChange |= ClearSelected();

							// Move the caret back one character
							if (!(caret.Block == blocks.First && caret.Line == 0 && caret.Index == 0))
							{
								if (input.Modifiers == FNKeyModifiers.Shift && !AnySelected)
									selStart = caret;
								if (caret.Index > 0)
									SetCaret(caret.Index - 1);
								else if (caret.Line > 0)
								{
									caret.Line--;
									SetCaret(caret.Line, caret.Block.GetLineLength(caret.Line));
								}
								else
								{
									caret.Block = blocks[blocks.IndexOf(caret.Block) - 1];
									caret.Line = caret.Block.NumLines - 1;
									SetCaret(caret.Block.GetLineLength(caret.Line));
								}
								if (input.Modifiers == FNKeyModifiers.Shift)
								{
									selEnd = caret;
									FireSelectionChanged();
								}
								selChange = true;
							}
							input.Handled = true;
						}
						break;

					case FNKeyCode.Right:
						if ((input.Modifiers & FNKeyModifiers.Control) != 0)
						{
							// Find the end of the word (after a space, tab or cr)
							if ((input.Modifiers & FNKeyModifiers.Shift) == 0)
								selChange |= ClearSelected();
							int index = CaretIndex;
							// Control+Right skips the rest of the word, then the whitespace after
							// it. Example: in "foo  bar" from index 0 it stops at 5.
							while (index < text.Length && text[index] != ' ' && text[index] != '\t' && text[index] != '\n')
								index++;
							while (index < text.Length && (text[index] == ' ' || text[index] == '\t' || text[index] == '\n'))
								index++;

							// Move the caret to the new index
							if (index != CaretIndex)
							{
								if ((input.Modifiers & FNKeyModifiers.Shift) != 0)
								{
									if (!AnySelected)
										selStart = caret;
									selEnd = GetPosition(index);
									FireSelectionChanged();
								}
								SetCaret(GetPosition(index));
								selChange = true;
							}
							input.Handled = true;
						}
						if (input.Modifiers == FNKeyModifiers.None || input.Modifiers == FNKeyModifiers.Shift)
						{
							// Remove the selection
							if (input.Modifiers == FNKeyModifiers.None)
								selChange |= ClearSelected();

							// Move the caret forward one character
							// But not past the end
							if (!(caret.Block == blocks.Last && caret.Line == caret.Block.NumLines - 1 && caret.Index == caret.Block.GetLineLength(caret.Line)))
							{
								if (input.Modifiers == FNKeyModifiers.Shift && !AnySelected)
									selStart = caret;

								if (caret.Index < caret.Block.GetLineLength(caret.Line))
									SetCaret(caret.Index + 1);
								else if (caret.Line < caret.Block.NumLines - 1)
									SetCaret(caret.Line + 1, 0);
								else
								{
									caret.Block = blocks[blocks.IndexOf(caret.Block) + 1];
									caret.Line = 0;
									SetCaret(0);
								}
								if (input.Modifiers == FNKeyModifiers.Shift)
								{
									selEnd = caret;
									FireSelectionChanged();
								}
								selChange = true;
							}
							input.Handled = true;
						}
						break;

					case FNKeyCode.Up:
						if (multiLine && (input.Modifiers == FNKeyModifiers.None || input.Modifiers == FNKeyModifiers.Shift))
						{
							if (input.Modifiers == FNKeyModifiers.Shift)
							{
								if (!AnySelected)
									selStart = caret;
							}
							else
								selChange |= ClearSelected();

							// Move the insertion point to the previous row
							if (!(caret.Block == blocks.First && caret.Line == 0))
							{
								// Find the x position
								Point loc = caret.Block.GetLocation(caret.Line, caret.Index);
								// The X position is captured only on the first Up or Down of a
								// run, so passing through shorter lines does not lose the column.
								if (upDownX == -1)
									upDownX = loc.X;

								// Try to find the previous line
								if (caret.Line > 0)
									caret.Line--;
								else
								{
									caret.Block = blocks[blocks.IndexOf(caret.Block) - 1];
									caret.Line = caret.Block.NumLines - 1;
								}

								// Set the caret index to the current x position
								SetCaret(caret.Block.GetCaretIndex(caret.Line, upDownX, 0));
								selChange = true;
							}
							if (input.Modifiers == FNKeyModifiers.Shift)
							{
								selEnd = caret;
								FireSelectionChanged();
							}
							input.Handled = true;
						}
						break;

					case FNKeyCode.Down:
						if (multiLine && (input.Modifiers == FNKeyModifiers.None || input.Modifiers == FNKeyModifiers.Shift))
						{
							if (input.Modifiers == FNKeyModifiers.Shift)
							{
								if (!AnySelected)
									selStart = caret;
							}
							else
								selChange |= ClearSelected();

							// Move the insertion point to the next row
							if (!(caret.Block == blocks.Last && caret.Line == caret.Block.NumLines - 1))
							{
								// Find the x position
								Point loc = caret.Block.GetLocation(caret.Line, caret.Index);
								if (upDownX == -1)
									upDownX = loc.X;

								// Try to find the next line
								if (caret.Line < caret.Block.NumLines - 1)
									caret.Line++;
								else
								{
									caret.Block = blocks[blocks.IndexOf(caret.Block) + 1];
									caret.Line = 0;
								}

								// Set the caret index to the current x position
								SetCaret(caret.Block.GetCaretIndex(caret.Line, upDownX, 0));
								selChange = true;
							}
							if (input.Modifiers == FNKeyModifiers.Shift)
							{
								selEnd = caret;
								FireSelectionChanged();
							}
							input.Handled = true;
						}
						break;

					case FNKeyCode.Home:
						// Control+Home and Control+End jump to the start or end of the whole text
						// only in multi-line fields; without Control they act on the current line.
						if (multiLine && (input.Modifiers & FNKeyModifiers.Control) != 0)
						{
							if ((input.Modifiers & FNKeyModifiers.Shift) == 0)
								ClearSelected();
							else
							{
								if (!AnySelected)
									selStart = caret;
								selEnd.Set(blocks.First, 0, 0);
								FireSelectionChanged();
							}
							SetCaret(blocks.First, 0, 0);
							selChange = true;
							input.Handled = true;
						}
						else if (input.Modifiers == FNKeyModifiers.None || input.Modifiers == FNKeyModifiers.Shift)
						{
							// Move the caret to the start of the current line
							if (input.Modifiers == FNKeyModifiers.Shift && !AnySelected)
								selStart = caret;
							SetCaret(0);
							if (input.Modifiers == FNKeyModifiers.Shift)
							{
								selEnd = caret;
								FireSelectionChanged();
							}
							else
								ClearSelected();
							selChange = true;
							input.Handled = true;
						}
						break;

					case FNKeyCode.End:
						if (multiLine && (input.Modifiers & FNKeyModifiers.Control) != 0)
						{
							if ((input.Modifiers & FNKeyModifiers.Shift) == 0)
								ClearSelected();
							else
							{
								if (!AnySelected)
									selStart = caret;
								selEnd = LastPosition;
								FireSelectionChanged();
							}
							SetCaret(LastPosition);
							selChange = true;
							input.Handled = true;
						}
						else if (input.Modifiers == FNKeyModifiers.None || input.Modifiers == FNKeyModifiers.Shift)
						{
							// Move the caret to the end of the current line
							if (input.Modifiers == FNKeyModifiers.Shift && !AnySelected)
								selStart = caret;
							SetCaret(caret.Block.GetLineLength(caret.Line));
							if (input.Modifiers == FNKeyModifiers.Shift)
							{
								selEnd = caret;
								FireSelectionChanged();
							}
							selChange = true;
							input.Handled = true;
						}
						break;
				}

				// If we changed something, update the display
				if (selChange)
					SetNeedsRefresh();
				// Any text change made by a key masks the revealed password character right away.
				if (textChange)
				{
					SetClearTextCharacterIndex(-1);
					FireValueChanged();
				}
			}
		}

		#endregion

		#region Focus

		// Does this control have the focus?
		// This is the base version that just updates everything
		protected bool HasFocusInternal
		{
			get { return base.HasFocus; }
			set
			{
				// Read-only fields only pass focus through, with no hint, editing or caret
				// handling.
				if (readOnly)
				{
					base.HasFocus = value;
				}
				else
				{
					// Look for the hint string
					bool anchorOrMenuTouched = false;
					// When an empty field with a hint loses focus, the hint is shown unless an
					// anchor or the copy/paste menu is being touched.
					if (base.HasFocus && !value)
					{
						if (String.IsNullOrEmpty(Text) && !String.IsNullOrEmpty(hint))
							anchorOrMenuTouched = canvas.SoftInput.CaretAnchorController.UpdateCopyPasteVisibility();
					}

					// Keep track
					if (!base.HasFocus && value)
					{
						if (isDisplayingHint)
							HideHint();
						CaretRect.Color = TextColor;
						AdjustCaret();
					}
					else if (base.HasFocus && !value && !String.IsNullOrEmpty(hint) && (String.IsNullOrEmpty(Text) != anchorOrMenuTouched))
						ShowHint();
					if (!value)
						SetClearTextCharacterIndex(-1);

					// True when focus actually changes; it must be read before base.HasFocus is
					// assigned.
					bool focusChanging = (value != HasFocus);
					base.HasFocus = value;
					// On touch screens losing focus leaves Editing as it is; gaining focus always
					// starts editing.
					if (!canvas.IsTouchScreen || value)
						Editing = value;
					CaretRect.Blink = Editing;
					if (focusChanging && AnySelected)
					{
						SetNeedsRefresh();
					}
				}
			}
		}

		#endregion

		#region Delegates

		// SoftInput change handler
		public SoftInputChangeHandler SoftInputChange
		{
			get { return softInputChangeHandler; }
			set { softInputChangeHandler = value; }
		}

		#endregion

		#region State handling

		// Properties
		public override bool Enabled
		{
			get { return base.Enabled; }
			set
			{
				if (value != Enabled)
				{
					base.Enabled = value;
					// parms.Enabled makes the blocks draw with the disabled colours.
					parms.Enabled = value;
					SetNeedsRefresh();
				}
			}
		}

		#endregion

		#region Event handling

		// Handle focus change
		protected void HandleFocusChanged(object sender, EventArgs e)
		{
			if (Wrap == FNWrapType.Ellipsis)
				focusChanged = true;
		}

		// Handle font atlas being resized
		private void HandleFontAtlasResized(object sender, EventArgs e)
		{
			SetNeedsRefresh();
		}

		// Handle vertical scroll bar position change
		private void HandleVerticalScrollBarPositionChanged(object sender, EventArgs e)
		{
			// Position the caret
			AdjustCaret();
		}

		#endregion

		#region Utility routines

		// Get the block width (for multi-line)
		private int BlockWidth
		{
			get { return VisibleContentSize.Width - (DefaultPadding * 2); }
		}

		// Get the index in the text of the start of the block
		private int GetBlockIndex(int block)
		{
			// Each earlier block adds its length plus one for the newline that joins blocks.
			// Example: with blocks "ab" and "cde", block 1 starts at index 3.
			int index = 0;
			for (int i = 0; i < block; i++)
			{
				FNTextBlock b = blocks[i];
				index += b.Text.Length + 1;
			}
			return index;
		}

		// Get the index in the text of the start of the block
		internal int GetBlockIndex(FNTextBlock block)
		{
			return GetBlockIndex(blocks.IndexOf(block));
		}

		// Compare two positions
		// -1  pos1 < pos2
		//  0  pos1 == pos2
		//  1  pos1 > pos2
		private int ComparePositions(TextPosition pos1, TextPosition pos2)
		{
			// A position without a block sorts before any position in a block, and two such
			// positions compare equal.
			int block1 = (pos1.Block != null? blocks.IndexOf(pos1.Block): -1);
			int block2 = (pos2.Block != null? blocks.IndexOf(pos2.Block): -1);
			if (block1 < block2)
				return -1;
			if (block1 > block2)
				return 1;
			if (block1 == -1 && block2 == -1)
				return 0;
			if (pos1.Line < pos2.Line)
				return -1;
			if (pos1.Line > pos2.Line)
				return 1;
			if (pos1.Index < pos2.Index)
				return -1;
			if (pos1.Index > pos2.Index)
				return 1;
			return 0;
		}

		// Get the index in the whole text for a position
		internal int GetIndex(TextPosition pos)
		{
			// A position without a block counts as index 0.
			if (pos.Block == null)
				return 0;
			return GetBlockIndex(pos.Block) + pos.Block.GetLineIndex(pos.Line) + pos.Index;
		}

		// Get the index in the whole text for a location
		public int GetIndex(Point location)
		{
			return GetIndex(GetTouchPosition(location));
		}

		// Get the text position for an index in the full text
		internal TextPosition GetPosition(int index)
		{
			// An index equal to a block's length resolves to the end of that block, not the start
			// of the next. Example: with "ab" and "cd", index 2 is the end of block 0 and 3 is the
			// start of block 1. An index past the end leaves Block null.
			TextPosition pos = new TextPosition();
			foreach (FNTextBlock block in blocks)
			{
				// If the index is completely within this block, we're done
				int blockLength = block.Text.Length;
				if (index <= blockLength)
				{
					pos.Block = block;
					break;
				}

				// Otherwise subtract the index accounting for a new line
				index -= blockLength + 1;
			}

			// If we didn't find it, it's at the end
			if (pos.Block != null)
			{
				pos.Line = pos.Block.GetIndexLine(ref index);
				pos.Index = index;
			}

			return pos;
		}

		// Get the location in the control for an index in the text
		private Point GetLocation(int index)
		{
			return GetLocation(GetPosition(index));
		}

		// Get the location in the control for a text position
		private Point GetLocation(TextPosition pos)
		{
			Point loc = Point.Empty;
			if (pos.Block != null)
			{
				loc = pos.Block.GetLocation(pos.Line, pos.Index);
				loc.X += pos.Block.X;
				loc.Y += pos.Block.Y;
			}

			return loc;
		}

		// Get the last position in the text
		private TextPosition LastPosition
		{
			get
			{
				// Requires at least one block.
				TextPosition pos = new TextPosition();
				pos.Block = blocks.Last;
				pos.Line = pos.Block.NumLines - 1;
				pos.Index = pos.Block.GetLineLength(pos.Line);
				return pos;
			}
		}

		#endregion

		#region Caret

		// Caret position points
		public Point CaretPoint1
		{
			get { return caretPoint1; }
		}

		public Point CaretPoint2
		{
			get { return caretPoint2; }
		}

		// Caret rectangle
		private CaretRectangle CaretRect
		{
			get
			{
				// The caret rectangle is static and shared by every text input. It is created with
				// the text colour of the first control that needs it; focus and editing changes
				// recolour it.
				if (caretRect == null)
				{
					caretRect = new CaretRectangle(canvas, parms.TextColor);
					caretRect.Blink = true;
				}

				return caretRect;
			}
		}

		// Get where the caret is
		public int CaretIndex
		{
			get { return GetIndex(caret); }

			// Set the caret index
			set
			{
				// An index past the end is clamped to the end of the last block.
				FNTextBlock block = null;
				int index = value;
				int lineIndex;
				foreach (FNTextBlock b in blocks)
				{
					int blockLength = b.Text.Length;
					if (index <= blockLength)
					{
						block = b;
						break;
					}
					index -= blockLength + 1;
				}
				if (block == null)
				{
					block = blocks.Last;
					index = block.Text.Length;
				}
				lineIndex = block.GetIndexLine(ref index);
				SetCaret(block, lineIndex, index);
			}
		}

		// Set the caret points
		private void SetCaretPoints()
		{
			if (caret.Block != null)
			{
				caretPoint1 = caret.Block.GetLocation(caret.Line, caret.Index);
				caretPoint1.X += caret.Block.X;
				caretPoint1.Y += caret.Block.Y;
				caretPoint2.X = caretPoint1.X + CaretRect.Width;
				// The caret is one caret width wide and spans one font height, bottom row
				// inclusive.
				caretPoint2.Y = caretPoint1.Y + parms.Font.Height - 1;
			}
		}

		// Set where the caret is
		private void SetCaret(FNTextBlock block, int line, int index)
		{
			// A missing block or a negative line leaves the caret unchanged; a negative index
			// means the end of the line.
			if (block != null && line >= 0)
			{
				if (index < 0)
					index = (block != null ? block.GetLineLength(line) : 0);

				// Invalidate the display
				caret.Set(block, line, index);
				lastCaret.Set(block, line, index);
				if (caret.Block != null)
					SetCaretPoints();
				// Caret drawing points and the redraw only matter while this control has focus or
				// owns the caret anchor.
				if (HasFocus || canvas.SoftInput.CaretAnchorController.TextInput == this)
				{
					AdjustCaret();
					canvas.IsDirty = true;
				}

				// Scroll if necessary
				ScrollToCaret();

				// Update the caret anchor
				canvas.SoftInput.CaretAnchorController.Update(this);
				UpdatePlatformSpecific();
			}
		}

		// Move the caret to a specific block and position
		private void SetCaret(TextPosition pos)
		{
			SetCaret(pos.Block, pos.Line, pos.Index);
		}

		// Move the caret to a line on the current block
		private void SetCaret(int line, int index)
		{
			SetCaret(caret.Block, line, index);
		}

		// Move the caret in the current block and line
		private void SetCaret(int index)
		{
			SetCaret(caret.Block, caret.Line, index);
		}

		// Scroll the display so the insertion point is always visible
		internal void ScrollToCaret()
		{
			// Does nothing before the first layout, while ContentSize.Width is 0. Offsets within
			// DefaultPadding of the start snap to 0.
			if (ContentSize.Width != 0)
			{
				Point loc = ContentOffset;

				// Horizontal
				if (caretPoint1.X < ContentOffset.X)
					loc.X = caretPoint1.X;
				else if (caretPoint1.X > ContentOffset.X + BlockWidth)
					loc.X = caretPoint1.X - BlockWidth - DefaultPadding;
				if (loc.X <= DefaultPadding)
					loc.X = 0;

				// Vertical
				if (caretPoint1.Y < ContentOffset.Y)
					loc.Y -= ContentOffset.Y - caretPoint1.Y;
				else if (caretPoint2.Y > ContentOffset.Y + VisibleContentSize.Height)
					loc.Y += caretPoint2.Y - (ContentOffset.Y + VisibleContentSize.Height);
				if (loc.Y <= DefaultPadding)
					loc.Y = 0;

				// Scroll as necessary
				ContentOffset = loc;
				AdjustCaret();
			}
		}

		// Adjust caret points based on content offset
		private void AdjustCaret()
		{
			// Relocate the caret points
			if (HasFocus || canvas.SoftInput.CaretAnchorController.TextInput == this)
			{
				// Caret points are in content coordinates and the drawn rectangle is in view
				// coordinates, so the scroll offset is subtracted. MakeVisible restarts the blink
				// in its visible phase, so the caret shows right after it moves.
				Point loc1 = CaretPoint1, loc2 = CaretPoint2;
				loc1.X -= ContentOffset.X;
				loc1.Y -= ContentOffset.Y;
				loc2.X -= ContentOffset.X;
				loc2.Y -= ContentOffset.Y;
				CaretRect.SetPoints(loc1, loc2);
				CaretRect.MakeVisible();
			}
		}

		#endregion

		#region Event firers

		// Fire the ValueChanged
		protected void FireValueChanged()
		{
			ValueChanged?.Invoke(this, EventArgs.Empty);
			VirtualView?.TextChanged?.Invoke(this, EventArgs.Empty);
		}

		// Fire the SelectionChanged event
		protected void FireSelectionChanged()
		{
		}

		#endregion

		#region Hints

		// Show the hint
		protected void ShowHint()
		{
			// The real wrap, password character and colour are saved, and the hint is shown with
			// word wrap, no masking and the hint colour. isDisplayingHint is set last: while it is
			// true those setters write only to the cached values, and the getters return them.
			if (!isDisplayingHint)
			{
				cachedWrap = Wrap;
				cachedPasswordChar = PasswordChar;
				cachedTextColor = TextColor;
				TextColor = DefaultHintColor;
				Wrap = FNWrapType.Word;
				PasswordChar = FNTextBlock.NoPasswordChar;
				Text = Hint;
				isDisplayingHint = true;
			}
		}

		// Hide the hint
		protected void HideHint(bool clearText = true)
		{
			if (isDisplayingHint)
			{
				// The flag is cleared first so the setters below restore parms instead of writing
				// to the cache.
				isDisplayingHint = false;
				if (clearText)
					Text = "";
				Wrap = cachedWrap;
				PasswordChar = cachedPasswordChar;
				TextColor = cachedTextColor;
			}
		}

		// The hint
		public string Hint
		{
			get { return hint; }
			set
			{
				if (value != hint)
				{
					hint = value;
					// An empty hint hides any hint on show. A new hint appears right away only on
					// an unfocused empty field.
					if (String.IsNullOrEmpty(hint))
						HideHint();
					else if (!HasFocus && String.IsNullOrEmpty(Text))
						ShowHint();
				}
			}
		}

		#endregion

		#region Text handling

		// Getter/Setter for the text
		private string TextInternal
		{
			get
			{
				// Blocks are joined with one newline each. While the hint is shown the text is
				// empty, so the hint never counts as the value.
				string text = "";
				if (!isDisplayingHint && blocks != null)
				{
					for (int i = 0; i < blocks.Count; i++)
					{
						if (i > 0)
							text += '\n';
						text += blocks[i].Text;
					}
				}
				return text;
			}
			set
			{
				if (blocks != null)
				{
					string cachedText = Text;
					// Text longer than MaxLength is cut to it. Any change rebuilds the blocks,
					// resets scrolling and moves the caret to the end.
					string newText = value ?? "";

					// Limit to max length
					if (maxLength != 0 && newText.Length > maxLength)
						newText = newText.Remove(maxLength);

					// Did the value change?
					if (newText != Text || blocks.Count == 0)
					{
						// Set the text
						if (newText != "")
							HideHint(false);
						CreateBlocks(newText);
						ContentOffset = Point.Empty;
						SetCaret(LastPosition);
						SetNeedsRefresh();
					}

					// Fire value changed event it it actually changed
					if (!cachedText.Equals(newText))
					{
						// ValueChanged is raised only when the text differs from before; the
						// automation TextChanged below is raised on every set.
						if (Wrap == FNWrapType.Ellipsis)
							UpdateBlocks();
						FireValueChanged();
					}
					VirtualView?.TextChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		// Create the text blocks from the text
		private Size CreateBlocks(string text)
		{
			// Create the blocks
			if (multiLine || blocks.Count != 1)
			{
				// Multi-line fields, and lists without exactly one block, are rebuilt from
				// scratch, which clears the selection and the caret; callers set the caret again
				// afterwards. A single-line field reuses its one block.
				blocks.Text = text;
				blocks.AddToControl(this);
				ClearSelected();
				caret.Clear();
			}
			else
			{
				blocks[0].Text = text;
				if (Wrap == FNWrapType.Ellipsis)
					CalculateOverflowText();
			}
			blocks.BlockWidth = BlockWidth;

			// Layout the blocks
			Size contentSize = PositionTextBlocks(blocks);
			blocks.Refresh();
			return contentSize;
		}

		// Update the blocks based on the state of things
		public void UpdateBlocks()
		{
			// Remove existing blocks from control
			if (blocks != null)
			{
				// Every block of both lists is detached. Then only one list is attached: the
				// overflow list for an unfocused overflowing field, otherwise the full text.
				for (int i = blocks.Count - 1; i >= 0; i--)
				{
					FNTextBlock block = blocks[i];
					if (block.Parent != null)
						block.Parent.Remove(block);
				}
			}
			if (overflowBlocks != null)
			{
				for (int i = overflowBlocks.Count - 1; i >= 0; i--)
				{
					FNTextBlock block = overflowBlocks[i];
					if (block.Parent != null)
						block.Parent.Remove(block);
				}
			}

			// Add block(s) to control
			if (Overflow && !HasFocus)
			{
				overflowBlocks.AddToControl(this);
				ContentOffset = Point.Empty;
			}
			else
				blocks.AddToControl(this);
		}

		// Figure out what to put in the overflow block
		private void CalculateOverflowText()
		{
			if (blocks != null && overflowBlocks != null)
			{
				// Only the first block is used. The overflow text is the prefix that fits
				// BlockWidth followed by the ellipsis string.
				int fitLength = blocks[0].CalculateOverflowTextWidth(BlockWidth);
				overflowBlocks[0].Text = blocks[0].Text.Substring(0, fitLength) + FNRes.Str.Ellipsis;
			}
		}

		// Do we have to show overflow text?
		private bool Overflow
		{
			get
			{
				bool overflow = false;
				// The text overflows when ellipsis wrap is on and the first block's glyphs, with
				// padding, are wider than BlockWidth.
				if (Wrap == FNWrapType.Ellipsis && blocks != null)
					overflow = FNUtils.GetTextWidth(blocks[0].Glyphs, 0, blocks[0].Glyphs.Count, DefaultPadding) > BlockWidth;
				return overflow;
			}
		}

		// Font
		public FNFont Font
		{
			get { return parms.Font; }
			set
			{
				// A null font is ignored. The atlas resize subscription moves to the new font, so
				// only the font in use triggers refreshes.
				if (value != null)
				{
					if (parms.Font != null)
						parms.Font.AtlasResized -= HandleFontAtlasResized;
					parms.Font = value;
					parms.Font.AtlasResized += HandleFontAtlasResized;
					SetNeedsRefresh();
				}
			}
		}

		// Text color
		public System.Drawing.Color TextColor
		{
			get { return (isDisplayingHint? cachedTextColor: parms.TextColor); }
			set
			{
				// While the hint is shown the colour is only stored; it is applied when the hint
				// is hidden.
				if (isDisplayingHint)
					cachedTextColor = value;
				else if (value != parms.TextColor)
				{
					parms.TextColor = value;
					if (CaretRect != null)
						CaretRect.Color = value;
					if (enabled)
						SetNeedsRefresh();
				}
			}
		}

		// Background color
		public override System.Drawing.Color BackgroundColor
		{
			get { return base.BackgroundColor; }
			set
			{
				base.BackgroundColor = value;
				SetNeedsRefresh();
			}
		}

		// Disabled text color
		public System.Drawing.Color DisabledTextColor
		{
			get { return parms.DisabledTextColor; }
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

		// Selected text color
		public System.Drawing.Color SelectedTextColor
		{
			get { return parms.SelectedTextColor; }
			set
			{
				parms.SelectedTextColor = value;
				if (enabled)
					SetNeedsRefresh();
			}
		}

		// Disabled selected text color
		public System.Drawing.Color DisabledSelectedTextColor
		{
			get { return parms.DisabledSelectedTextColor; }
			set
			{
				parms.DisabledSelectedTextColor = value;
				if (!enabled)
					SetNeedsRefresh();
			}
		}

		// Selected background color
		public System.Drawing.Color SelectedBackgroundColor
		{
			get { return parms.SelectedBackgroundColor; }
			set
			{
				parms.SelectedBackgroundColor = value;
				if (enabled)
					SetNeedsRefresh();
			}
		}

		// Disabled selected backgorund color
		public System.Drawing.Color DisabledSelectedBackgroundColor
		{
			get { return parms.DisabledSelectedBackgroundColor; }
			set
			{
				parms.DisabledSelectedBackgroundColor = value;
				if (!enabled)
					SetNeedsRefresh();
			}
		}

		// Length
		public int MaxLength
		{
			get { return maxLength; }
			set
			{
				if (value != maxLength)
				{
					// Negative values are stored as 0, which means no limit. A smaller limit cuts
					// the current text and keeps the caret inside it.
					maxLength = (value > 0 ? value : 0);
					string text = Text;
					if (maxLength != 0 && text.Length > maxLength)
					{
						Text = text.Remove(maxLength);
						if (CaretIndex > maxLength)
							CaretIndex = maxLength;
					}
					SetNeedsRefresh();
				}
			}
		}

		// Password char
		public char PasswordChar
		{
			get { return (isDisplayingHint? cachedPasswordChar: parms.PasswordChar); }
			set
			{
				if (isDisplayingHint)
					cachedPasswordChar = value;
				else if (value != parms.PasswordChar)
				{
					// Masking changes glyph widths, so the layout is redone before the caret
					// points are recomputed.
					parms.PasswordChar = value;
					Refresh(true);
					SetCaretPoints();
				}
			}
		}

		// Show last character clear text
		public bool ShowLastCharacterClearText
		{
			get { return showLastCharacterClearText; }
			set { showLastCharacterClearText = value; }
		}

		// Show last character clear timeout
		public double ShowLastCharacterClearTimeoutSec
		{
			get { return lastCharacterClearTimer.Interval; }
			set { lastCharacterClearTimer.Interval = value; }
		}

		// Set the cleartext character index
		protected void SetClearTextCharacterIndex(int clearCharacterIndex)
		{
			if (parms != null && blocks != null)
			{
				// The reveal timer is always stopped first, so each new character restarts the
				// timeout. It only runs for a masked field with an index of 0 or more and a
				// positive interval; -1 masks everything.
				bool changed = (parms.ClearTextCharacterIndex != clearCharacterIndex);
				parms.ClearTextCharacterIndex = clearCharacterIndex;
				lastCharacterClearTimer.Stop();
				if (changed)
					blocks.SetNeedsRefresh();
				if (PasswordChar != FNTextBlock.NoPasswordChar)
				{
					// Start the lastCharacterClearTimer once now that we've set ClearTextCharacterIndex = 0;
					if (!String.IsNullOrEmpty(Text) || (parms.ClearTextCharacterIndex == 0) )
					{
						// Start the timeout if needed
						if (clearCharacterIndex > -1 && lastCharacterClearTimer.Interval > 0)
							lastCharacterClearTimer.Start();
					}
				}
			}
		}

		// Read only
		public bool ReadOnly
		{
			get { return readOnly; }
			set
			{
				// Read-only fields keep only the pan recognizer; editable fields start without
				// recognizers.
				readOnly = value;
				panRecognizer.RemoveTouchFocus = readOnly;
				recognizers.Clear();
				if (readOnly)
					recognizers.Add(panRecognizer);
			}
		}

		// Get the blocks
		internal FNTextBlockList Blocks
		{
			get { return blocks; }
		}

		// Get the input type
		public FNTextInputType InputType
		{
			get { return inputType; }
		}

		// The keyboard to use
		public FNTextInputKeyboardType KeyboardType
		{
			get { return keyboardType; }
			set { keyboardType = value; }
		}

		// Multiple lines
		public bool MultiLine
		{
			get { return multiLine; }
			set
			{
				if (value != multiLine)
				{
					// Keep track
					int index = CaretIndex;
					// Leaving multi-line mode turns wrapping off unless it is ellipsis wrap. The
					// caret keeps its text index across the rebuild.
					if (!value && parms.Wrap != FNWrapType.None && parms.Wrap != FNWrapType.Ellipsis)
						parms.Wrap = FNWrapType.None;
					multiLine = value;
					CreateBlocks(Text);
					SetNeedsRefresh();
					CaretIndex = index;
				}
			}
		}

		// Wrap type
		public FNWrapType Wrap
		{
			get { return (isDisplayingHint? cachedWrap: parms.Wrap); }
			set
			{
				if (isDisplayingHint)
					cachedWrap = value;
				else if (value != parms.Wrap)
				{
					// Keep track
					int index = CaretIndex;
					// Changing wrap rebuilds the blocks; the caret keeps its text index.
					parms.Wrap = value;
					CreateBlocks(Text);
					SetNeedsRefresh();
					CaretIndex = index;
				}
			}
		}

		#endregion

		#region Selection

		// Get the selected text
		public string SelectedText
		{
			get
			{
				int start, length;
				if (!GetSelectedPosition(out start, out length))
					return "";
				return Text.Substring(start, length);
			}
		}

		// Set the selected text
		public void SetSelected(int start, int length)
		{
			int end = start + length;
			// Ranges outside the text are ignored, and an unchanged selection causes no refresh.
			if (start >= 0 && end <= Text.Length)
			{
				var startPos = GetPosition(start);
				var endPos = GetPosition(end);
				if (ComparePositions(selStart, startPos) != 0 || ComparePositions(selEnd, endPos) != 0)
				{
					selStart = startPos;
					selEnd = endPos;
					SetNeedsRefresh();
					FireSelectionChanged();
				}
			}
		}

		// Get the selection start
		public int SelectStartIndex
		{
			get { return GetIndex(selStart); }
		}

		// Get the selection end
		public int SelectEndIndex
		{
			get { return GetIndex(selEnd); }
		}

		// Get the selection start location in the control
		public Point SelectStartLocation
		{
			get { return GetLocation(selStart); }
		}

		// Get the selection end location in the control
		public Point SelectEndLocation
		{
			get { return GetLocation(selEnd); }
		}

		// Select the current word
		public void SelectCurrentWord(int index)
		{
			// Password fields select everything instead of one word.
			if (PasswordChar == FNTextBlock.NoPasswordChar)
			{
				// Find the start of the word
				int index1 = index;
				int index2 = index1;
				string text = Text;
				// Walks left to the whitespace before the word and steps past it, then walks right
				// to the next whitespace or the end, where the caret goes. Example: in "ab cd"
				// from index 4 the selection runs from 3 to 5, "cd".
				while (index1 > 0 && (index1 >= Text.Length || !Char.IsWhiteSpace(text[index1])))
					index1--;
				if (index1 > 0 && index1 != index)
					index1++;

				// Find the end of the word
				while (index2 < Text.Length && !Char.IsWhiteSpace(text[index2]))
					index2++;
				CaretIndex = index2;
				SetSelected(index1, index2 - index1);
			}

			else
			{
				// Select all the text
				SelectAll();
			}
		}

		// Select all the text
		public void SelectAll(bool moveCaretToEnd=false)
		{
			// Does nothing when everything is already selected.
			if (!AllSelected)
			{
				string text = Text;
				selStart = GetPosition(0);
				selEnd = GetPosition(text.Length);
                if (moveCaretToEnd)
                    caret = selEnd;
				SetNeedsRefresh();
				FireSelectionChanged();
			}
		}

		// Is all the text selected?
		public bool AllSelected
		{
			get
			{
				int start, length;
				string text = Text;
				return (text.Length != 0 && GetSelectedPosition(out start, out length) && length == text.Length);
			}
		}

		// Is any of the text selected?
		public bool AnySelected
		{
			// Empty text never has a selection, whatever the stored positions.
			get { return (Text.Length != 0 && ComparePositions(selStart, selEnd) != 0); }
		}

		#endregion

		#region Editing

		// Get/set whether we are editing
		public virtual bool Editing
		{
			get { return editing; }
			set
			{
				if (editing != value)
				{
					// On touch screens any change of editing state clears the selection.
					if (canvas.IsTouchScreen)
						ClearSelected();
					editing = value;
					EditingChanged?.Invoke(this, EventArgs.Empty);
				}
				// Every set to true attaches the soft input and shows the keyboard again, even
				// when already editing. The caret blinks only when nothing is selected.
				if (editing)
				{
					if (!canvas.IsTouchScreen)
						recognizers.Add(panRecognizer);
					CaretRect.Color = TextColor;
					AdjustCaret();
					canvas.SoftInput.Attach(this);
					canvas.SoftInput.ShowKeyboard(this);
					canvas.SoftInput.CaretAnchorController.ShowCenterAnchor(this);
					CaretRect.Blink = !AnySelected;
				}
				else
					recognizers.Clear();
			}
		}

        public event EventHandler UpdateVisibilityOfContextMenu;

        private bool IsLastInputControl
		{
			get
			{
				int index;
				// The field is last when it holds the last index among the canvas's input focus
				// controls; this picks Done over Next on the keyboard.
				FNControlList controls = canvas.GetInputFocusControls(out index);
				return index == controls.Count - 1;
			}
		}

		private void FocusNextTextInputControl()
		{
			int index;
			FNControlList controls = canvas.GetInputFocusControls(out index);
			FNTextInput control = null;
			// Wrapper items are unwrapped to their inner input. When the next control is not a
			// text input, or there is none, the keyboard is hidden instead.
			if (++index < controls.Count)
			{
				control = controls[index] as FNTextInput;
				if (control == null && controls[index] is FNTextInputItem)
					control = (controls[index] as FNTextInputItem).TextInput;
				else if (control == null && controls[index] is FNIntInputItem)
					control = (controls[index] as FNIntInputItem).IntInput;
				else if (control == null && controls[index] is FNUIntInputItem)
					control = (controls[index] as FNUIntInputItem).UIntInput;
			}
			if (control != null)
			{
				control.HasFocus = true;
				control.Editing = true;
				canvas.SoftInput.Attach(control);
				canvas.SoftInput.ShowKeyboard(control);
			}
			else
			{
				canvas.SoftInput.DetachAndHideKeyboard(this);
			}
		}

		#endregion

		#region Selection

		public bool GetSelectedPosition(out int start, out int length)
		{
			// Returns the start and length in text order, whichever end is the anchor. Returns
			// false with length 0 when nothing is selected.
			int compare = ComparePositions(selStart, selEnd);
			if (compare < 0)
			{
				start = GetIndex(selStart);
				length = GetIndex(selEnd) - start;
				return true;
			}
			if (compare > 0)
			{
				start = GetIndex(selEnd);
				length = GetIndex(selStart) - start;
				return true;
			}
			start = GetIndex(selStart);
			length = GetIndex(selEnd) - start;
			return false;
		}

		public bool ClearSelected()
		{
			// Returns whether anything was selected before clearing.
			bool changed = AnySelected;
			selStart.Clear();
			selEnd.Clear();
			foreach (FNTextBlock b in blocks)
				b.SetSelection(0, 0);
			if (changed)
				FireSelectionChanged();
			return changed;
		}

		private bool DeleteSelected()
		{
			int start, length;
			bool result = GetSelectedPosition(out start, out length);
			if (result)
			{
				string text = Text;
				string newText = "";
				if (start > 0)
					newText += text.Substring(0, start);
				int end = start + length;
				if (end < text.Length)
					newText += text.Substring(end);
				// The caret goes to the earlier end of the removed range. The rebuild can create
				// new block objects, so the block is looked up again by its index; the line and
				// index are kept.
				TextPosition caretPos = (ComparePositions(selStart, selEnd) < 0 ? selStart : selEnd);
				int blockIndex = blocks.IndexOf(caretPos.Block);
				CreateBlocks(newText);
				ClearSelected();
				caret = caretPos;
				caret.Block = blocks[blockIndex];
				SetCaret(caret.Index);
			}
			return result;
		}

		#endregion

		#region Object structs

		// TextPosition struct
		internal struct TextPosition
		{
			/// <summary>
			/// This is a value type, so assigning a position copies it and caret, selStart and
			/// selEnd never share state.
			/// </summary>
			public FNTextBlock Block;
			public int Line, Index;

			public TextPosition(FNTextBlock block, int line, int index)
			{
				Block = block;
				Line = line;
				Index = index;
			}

			public void Set(FNTextBlock block, int line, int index)
			{
				Block = block;
				Line = line;
				Index = index;
			}

			public void Clear()
			{
				Set(null, 0, 0);
			}

			public override string ToString()
			{
				if (Block != null)
					return string.Format("[{0} {1} {2} {3} {4} {5}]", Block.Text, Block.SelStart, Block.SelLength, Block.NumLines, Line, Index);
				else
					return string.Format("[null 0 0 0 {0} {1}]", Line, Index);
			}
		}

		// Caret Rectangle class
		protected class CaretRectangle
		{
			/// <summary>
			/// The caret blinks 0.7 s visible and 0.3 s hidden; MakeVisible holds it visible for
			/// twice the visible time.
			/// </summary>
			public static double DefaultCaretVisibleTime = 0.7;
			public static double DefaultCaretHiddenTime = 0.3;

			private FNCanvas canvas;
			private FNRectangle rect;
			private FNTimer timer;
			private bool visible;

			public CaretRectangle(FNCanvas canvas, System.Drawing.Color color)
			{
				this.canvas = canvas;
				rect = new FNRectangle(new Rectangle(0, 0, FNCanvas.Scale(1), 1), 0, color);
				timer = new FNTimer(DefaultCaretHiddenTime, HandleCaretTimer);
			}

			public bool Visible
			{
				// Reports hidden while the blink timer is stopped.
				get { return (visible && timer.Enabled); }
			}

			// Whether to blink or not
			public bool Blink
			{
				get { return timer.Enabled; }
				set
				{
					if (value)
						timer.Start();
					else
						timer.Stop();
				}
			}

			// The color to draw with
			public System.Drawing.Color Color
			{
				get { return rect.Color; }
				set { rect.Color = value; }
			}

			// Get the width of the caret
			public int Width
			{
				get { return rect.Frame.Width; }
			}

			// Draw the rectangle
			public void Draw(OpenTK.Matrix4 modelView)
			{
				rect.Draw(modelView);
			}

			// Set the points of the rectangle
			public void SetPoints(Point top, Point bottom)
			{
				rect.Frame = new Rectangle(top, new Size(bottom.X - top.X, bottom.Y - top.Y));
			}

			// Handle the caret timer
			private void HandleCaretTimer(object sender, EventArgs e)
			{
				// Keep track
				visible = !visible;
				// A redraw is requested only while a text input, a caret anchor or the context
				// menu has focus.
				if (canvas != null && (canvas.FocusControl is FNTextInput || canvas.SoftInput.CaretAnchorController.AnchorHasFocus || canvas.SoftInput.CaretAnchorController.ContextMenuHasFocus))
					canvas.IsDirty = true;

				// Restart the timer
				timer.Interval = (visible ? DefaultCaretVisibleTime : DefaultCaretHiddenTime);
				timer.Start();
			}

			// Make visible
			public void MakeVisible()
			{
				timer.Stop();
				visible = true;
				timer.Interval = DefaultCaretVisibleTime * 2.0;
				timer.Start();
			}
		}

		#endregion

		#region Events

		public event EventHandler ValueChanged;
		public event EventHandler EditingChanged;

		#endregion

		#region Delegates

		public delegate void SoftInputChangeHandler(int usableAreaHeight, int softInputOffset, out int topPad, out int bottomPad);

		#endregion
	}
}
