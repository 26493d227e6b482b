/*
 * Connects the control's text to Android's editing machinery by mirroring it into an Android
 * editable buffer. A key listener and a change-watcher span cover that whole buffer, so Android
 * key listeners and the input method edit it. HandleTextChanged then validates each edit and
 * rebuilds the control's text blocks from the buffer. Edits run inside a nesting counter kept in
 * InputMethodState. When the outermost batch ends, the buffer's selection is synced and extracted
 * text and selection are reported to the InputMethodManager. SpanChange copies selection-span
 * moves back into the control's caret and selection, and the clipboard commands act directly on
 * the buffer.
 */
using System;
using System.Threading;

using Context = Android.Content.Context;
using Uri = Android.Net.Uri;
using EditorInfo = Android.Views.InputMethods.EditorInfo;
using ImeAction = Android.Views.InputMethods.ImeAction;
using Intent = Android.Content.Intent;
using View = Android.Views.View;
using Keycode = Android.Views.Keycode;
using InputMethodManager = Android.Views.InputMethods.InputMethodManager;
using CorrectionInfo = Android.Views.InputMethods.CorrectionInfo;
using CompletionInfo = Android.Views.InputMethods.CompletionInfo;
using Color = Android.Graphics.Color;
using AlertDialog = Android.App.AlertDialog;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views.InputMethods;
using Android.Views;
using Android.Util;

namespace IxlaRel.OpenGL.UI.Controls
{
	public partial class FNTextInput
	{
		#region Static constant fields

		public const string TAG_AND = "FNTextInput_AND";
		public const bool DEBUG = false;
		/// <summary>
		/// Marks that no text needs reporting; ExtractTextInternal then sends an empty text with
		/// offsets 0 and 0.
		/// </summary>
		private const int    EXTRACT_NOTHING = -2;
		/// <summary>
		/// Marks a changed range not yet known; any negative start makes ExtractTextInternal send
		/// the whole text with partial offsets -1.
		/// </summary>
		private const int    EXTRACT_UNKNOWN = -1;
		/// <summary>
		/// Shifted into the span flags' priority bits when the change watcher is attached in the
		/// Text setter.
		/// </summary>
		private const int	 CHANGE_WATCHER_PRIORITY = 100;

		internal const int ID_SELECT_ALL = Android.Resource.Id.SelectAll;
		internal const int ID_CUT = Android.Resource.Id.Cut;
		internal const int ID_COPY = Android.Resource.Id.Copy;
		internal const int ID_PASTE = Android.Resource.Id.Paste;
		internal const int ID_COPY_URL = Android.Resource.Id.CopyUrl;
		internal const int ID_SELECTION_MODE = Android.Resource.Id.SelectTextMode;

		#endregion

		#region Private fields

		private ChangeWatcher changeWatcher;
		private Android.Text.Method.IKeyListener keyListener;
		private Android.Text.IEditable editableText;
		private OnKeyListener onKeyListener;
		/// <summary>
		/// Shared by the batch-edit, extraction and span-change code and used as their lock object.
		/// </summary>
		private InputMethodState inputMethodState = new InputMethodState();

		#endregion

		#region Platform properties

		// The input type to give the soft keyboard
		public InputTypes AndroidInputType
		{
			// Number keyboards get a numeric class, signed only for SignedInt; every other
			// keyboard gets text with suggestions off. For example, a SignedInt password field
			// yields ClassNumber | NumberFlagSigned | NumberVariationPassword.
			get
			{
				InputTypes type;
				bool password = (parms != null && parms.PasswordChar != FNTextBlock.NoPasswordChar);
				switch (keyboardType)
				{
					case FNTextInputKeyboardType.Number:
						type = Android.Text.InputTypes.ClassNumber;
						if (inputType == FNTextInputType.SignedInt)
							type |= Android.Text.InputTypes.NumberFlagSigned;
						if (password)
							type |= Android.Text.InputTypes.NumberVariationPassword;
						break;
					default:
						type = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagNoSuggestions;
						if (keyboardType == FNTextInputKeyboardType.Email)
							type |= Android.Text.InputTypes.TextVariationEmailAddress;
						if (MultiLine)
							type |= Android.Text.InputTypes.TextFlagMultiLine;
						if (password)
							type |= Android.Text.InputTypes.TextVariationPassword;
						break;
				}
				return type;
			}
		}

		// The IME options to give the soft keyboard
		public int AndroidImeOptions
		{
			get
			{
				// The fullscreen and extract-UI flags are always set. Multi-line fields also
				// suppress the Enter action so Enter types a newline. The last focusable control
				// gets Done and any other gets Next; PerformEditorAction handles both.
				int options = (int)(ImeFlags.NoExtractUi | ImeFlags.NoFullscreen);
				if (multiLine)
					options |= (int)ImeFlags.NoEnterAction;
				return options | (int)(IsLastInputControl ? ImeAction.Done : ImeAction.Next);
			}
		}

		public InputMethodState InputMethodState
		{
			get { return inputMethodState; }
		}

		public InputMethodManager InputMethodManager
		{
			get { return InputMethodManager.FromContext(Canvas.Context); }
		}

		public IEditable EditableText
		{
			get
			{
				// Syncs the buffer's selection spans from the control first, so callers read the
				// current caret and selection.
				UpdatePlatformSpecific();
				return editableText;
			}
		}

		public OnKeyListener OnKeyListener
		{
			get { return onKeyListener; }
		}

		#endregion

		/// <summary>
		/// The key listener must exist before the Text setter runs, because that setter attaches it
		/// as a span. The switch overwrites any earlier keyboard type: Number for integer inputs,
		/// Default for all others.
		/// </summary>
		public void Initialize()
		{
			// Start off as empty text without editable
			keyListener = TextKeyListener.Instance;

			// Need the on key listener
			onKeyListener = new OnKeyListener(this);

			// Set
			switch (inputType)
			{
				case FNTextInputType.SignedInt:
				case FNTextInputType.UnsignedInt:
					KeyboardType = FNTextInputKeyboardType.Number;
					break;
				default:
					KeyboardType = FNTextInputKeyboardType.Default;
					break;
			}
		}

		private void DisposeInternal(bool disposing)
		{
		}

		public string Text
		{
			get { return TextInternal; }
			set
			{
				// A new buffer is also built when the text is unchanged but no buffer exists yet,
				// such as on the first assignment of an equal value.
				if (TextInternal != value || (value != null && editableText == null))
				{
					if(value != null)
						editableText = EditableFactory.Instance.NewEditable(value);
					else
						editableText = null;
					TextInternal = value;

					// Watch for changes on the text
					ISpannable spanable = editableText;
					if (spanable != null)
					{
						if (changeWatcher == null)
							changeWatcher = new ChangeWatcher(this);

						// Setup to watch for key presses
						// Turns out this doesn't receive raw key presses, it receives translated characters
						FNAndroidUtils.LogDebug(false, TAG_AND, "Text thread: " + Thread.CurrentThread.ManagedThreadId.ToString() + "");
						// Both spans use InclusiveInclusive over the whole buffer, so they widen
						// to cover text inserted at either end.
						spanable.SetSpan(keyListener as Java.Lang.Object, 0, spanable.Length(), SpanTypes.InclusiveInclusive);
						// React to text changes
						spanable.SetSpan(changeWatcher, 0, spanable.Length(), SpanTypes.InclusiveInclusive | (SpanTypes)(CHANGE_WATCHER_PRIORITY << (int)SpanTypes.PriorityShift));
					}
				}
			}
		}

		public override bool HasFocus
		{
			get { return HasFocusInternal; }
			set
			{
				HasFocusInternal = value;
				// Closes every open batch edit once focus is gone. A nesting count left above zero
				// would make SendUpdateSelection skip all later updates.
				if (!base.HasFocus)
					EnsureEndedBatchEdit();
			}
		}

		#region Platform Specific Stuff

		private void UpdatePlatformSpecific()
		{
			// Tells the input method only when the buffer's selection actually had to be changed.
			if (UpdateSelectionAndCaret())
				SendUpdateSelection();
		}

		// Manage SelectionStart and SelectionEnd and Selection.Start/end with selected text
		private bool UpdateSelectionAndCaret()
		{
			// Copies the control's selection or caret into the buffer's Selection spans and
			// returns true only when a span moved. With nothing selected, a caret past the
			// buffer's end removes the selection; otherwise the selection collapses onto
			// CaretIndex.
			int selStart, selLength;
			bool result = false;
			bool textSelected = GetSelectedPosition(out selStart, out selLength);
			if (textSelected)
			{
				int newSelStart = selStart;
				int newSelEnd = newSelStart + selLength;

				if (selStart != -1 &&
					(newSelStart != Selection.GetSelectionStart(editableText) ||
						newSelEnd != Selection.GetSelectionEnd(editableText)))
				{
					Selection.SetSelection(editableText, selStart, newSelEnd);
					result = true;
				}
			}
			else if (editableText != null)
			{
				// Deselect. Remove the selection.
				if (CaretIndex > editableText.Length())
					Selection.RemoveSelection(editableText);
				else if (CaretIndex != Selection.GetSelectionStart(editableText))
				{
					Selection.SetSelection(editableText, CaretIndex);
					result = true;
				}
			}

			return result;
		}

		/// <summary>
		/// Places the range [min, max) on the clipboard as plain text, then deletes it from the
		/// buffer.
		/// </summary>
		public void Cut(int min, int max)
		{
			SetPrimaryClip(ClipData.NewPlainText((string)null, editableText.SubSequence(min, max)));
			editableText.Delete(min, max);
		}

		public void Copy(int min, int max)
		{
			SetPrimaryClip(ClipData.NewPlainText((string)null, editableText.SubSequence(min, max)));
		}

		/// <summary>
		/// The first clipboard item replaces [min, max). Each later item is inserted at
		/// selEnd.Index followed by a newline, because both inserts go at the same index.
		/// Afterwards the clear-text index is reset to -1, so no pasted character is left shown in
		/// clear.
		/// </summary>
		public void Paste(int min, int max)
		{
			ClipData clip = (Canvas.Context.GetSystemService(Context.ClipboardService) as Android.Content.ClipboardManager).PrimaryClip;
			if (clip != null)
			{
				bool didFirst = false;

				for (int i = 0; i < clip.ItemCount; i++)
				{
					var pasteAsString = new Java.Lang.String(clip.GetItemAt(i).CoerceToStyledText(Canvas.Context));
					// Paste clip to current focus.
					if (pasteAsString != null)
					{
						if (!didFirst)
						{
							Selection.SetSelection(editableText, max);
							editableText.Replace(min, max, pasteAsString);
							didFirst = true;
						}
						else
						{
							editableText.Insert(selEnd.Index, "\n");
							editableText.Insert(selEnd.Index, pasteAsString);
						}
					}
				}
			}
			SetClearTextCharacterIndex(-1);
		}

		public bool HasPaste
		{
			get
			{
				ClipData clip = (Canvas.Context.GetSystemService(Context.ClipboardService) as Android.Content.ClipboardManager).PrimaryClip;
				return (clip != null && clip.ItemCount > 0);
			}
		}

		void SetPrimaryClip(ClipData clip)
		{
			(Canvas.Context.GetSystemService(Context.ClipboardService) as Android.Content.ClipboardManager).PrimaryClip = clip;
		}

		/// <summary>
		/// For example, a selection running from 7 back to 3 gives min 3 and max 7. With no
		/// selection and the caret at 5, min and max are both 5, so Paste inserts there and Cut or
		/// Copy act on an empty range. SelectAll sets only the buffer's selection spans.
		/// </summary>
		public void OnTextContextMenuItem(int id)
		{
			int min = 0;
			int max = editableText.Length();

			// Without focus the commands act on the whole text; with focus they act on the
			// selection in text order, or at the caret when nothing is selected.
			if(HasFocus)
			{
				min = Math.Max(0, Math.Min(SelectStartIndex, SelectEndIndex));
				max = Math.Max(0, Math.Max(SelectStartIndex, SelectEndIndex));
				if (min == max)
					min = max = CaretIndex;
			}

			switch (id)
			{
				case ID_SELECT_ALL:
					Selection.SetSelection(editableText, 0, editableText.Length());
					break;
				case ID_PASTE:
					Paste(min, max);
					break;
				case ID_CUT:
					Cut(min, max);
					break;
				case ID_COPY:
					Copy(min, max);
					break;
			}
		}

		#endregion

		#region Platform key handling

		public bool OnKeyUp(Keycode keyCode, KeyEvent e)
		{
			return keyListener.OnKeyUp(Canvas, editableText, keyCode, e);
		}

		/// <summary>
		/// Returns 0 when unhandled, 1 when OnKeyDown handled the key, and -1 when OnKeyOther
		/// handled a multiple-key event. When an other event is given, OnKeyDown is never tried.
		/// Each listener call is wrapped in a batch edit, so the input method hears one update per
		/// call.
		/// </summary>
		private int DoKeyDown(Keycode keyCode, KeyEvent e, KeyEvent otherEvent)
		{
			int result = 0;
			bool doDown = true;
			// As in a TextView, a single-line input types no Enter or Tab: they go on to the canvas.
			if ((keyCode == Keycode.Enter || keyCode == Keycode.Tab) && !MultiLine)
				return result;
			if (otherEvent != null)
			{
				BeginBatchEdit();
				bool handled = keyListener.OnKeyOther(Canvas, editableText, otherEvent);
				doDown = false;
				this.EndBatchEdit();
				if (handled)
					return -1;
			}

			if (doDown)
			{
				BeginBatchEdit();
				bool handled = keyListener.OnKeyDown(Canvas, editableText, keyCode, e);
				this.EndBatchEdit();
				if (handled)
					return 1;
			}

			return result;
		}

		/// <summary>
		/// Both 1 and -1 count as handled.
		/// </summary>
		public bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			int which = DoKeyDown(keyCode, e, null);
			if (which == 0)
			{
				return false;
			}

			return true;
		}

		public bool OnKeyMultiple(KeyEvent e)
		{
			// The down copy of the multiple event goes to DoKeyDown together with the original,
			// which is passed on to OnKeyOther.
			KeyEvent down = KeyEvent.ChangeAction(e, KeyEventActions.Down);
			int which = this.DoKeyDown(e.KeyCode, down, e);
			if (which == 0)
			{
				return false;
			}

			if (which == -1)
			{
				return true;
			}

			// repeat the down (which we didn't do before)
			int count = e.RepeatCount - 1;
			KeyEvent up = KeyEvent.ChangeAction(e, KeyEventActions.Up);

			if (which == 1)
			{
				keyListener.OnKeyUp(Canvas, editableText, e.KeyCode, up);
				while (--count > 0)
				{
					keyListener.OnKeyDown(Canvas, editableText, e.KeyCode, down);
					keyListener.OnKeyUp(Canvas, editableText, e.KeyCode, up);
				}
			}

			return true;
		}

		#endregion

		#region Platform specific batch edits

		/// <summary>
		/// Only the outermost call (nesting reaches 1) resets the tracking state. If content
		/// changed since the last report, the whole text 0..length is marked changed; otherwise the
		/// range stays unknown until HandleTextChanged records it.
		/// </summary>
		public void BeginBatchEdit()
		{
			if (inputMethodState != null)
			{
				lock (inputMethodState)
				{
					FNAndroidUtils.LogDebug(false, TAG_AND, "BeginBatchEdit " + inputMethodState.BatchEditNesting.ToString() + " thread: " + Thread.CurrentThread.ManagedThreadId.ToString ());
					int nesting = ++inputMethodState.BatchEditNesting;
					if(nesting == 1)
					{
						inputMethodState.CursorChanged = false;
						inputMethodState.ChangedDelta = 0;
						if(inputMethodState.ContentChanged)
						{
							//If we ContextChanged we don't tell the diff
							inputMethodState.ChangedStart = 0;
							inputMethodState.ChangedEnd = editableText.Length();
						}
						else
						{
							//Otherwise wait to see if we change
							inputMethodState.ChangedStart = EXTRACT_UNKNOWN;
							inputMethodState.ChangedEnd = EXTRACT_UNKNOWN;
							inputMethodState.ContentChanged = false;
						}
					}
				}
			}
		}


		/// <summary>
		/// FinishBatchEdit runs while the lock is still held, and only when the count falls back to
		/// 0.
		/// </summary>
		private void EndBatchEditInternal()
		{
			if (inputMethodState != null)
			{
				lock (inputMethodState)
				{
					int nesting = --inputMethodState.BatchEditNesting;
					FNAndroidUtils.LogDebug(false, TAG_AND, "EndBatchEdit " + nesting.ToString());
					if (nesting == 0)
					{
						FinishBatchEdit(inputMethodState);
					}
				}
			}
		}

		/// <summary>
		/// Refuses to decrement past zero, so a surplus call is ignored. Taking the same lock again
		/// inside EndBatchEditInternal works because C# locks are reentrant.
		/// </summary>
		public void EndBatchEdit()
		{
			// This code is an absolute safety catch for any potential bugs that cause the EndBatchEdit count to become imbalanced
			if (inputMethodState != null)
			{
				lock (inputMethodState)
				{
					if (inputMethodState.BatchEditNesting > 0)
					{
						EndBatchEditInternal();
					}
				}
			}
		}

		/// <summary>
		/// Each pass ends one level, so FinishBatchEdit runs exactly once, when the count reaches
		/// zero.
		/// </summary>
		private void EnsureEndedBatchEdit()
		{
			lock (inputMethodState)
			{
				while (inputMethodState.BatchEditNesting > 0)
					EndBatchEdit();
			}
		}

		/// <summary>
		/// The selection is synced first so the reported text and selection agree with the control.
		/// Selection is sent last; nesting is already 0 here, so it is not skipped.
		/// </summary>
		private void FinishBatchEdit(InputMethodState ims)
		{
			UpdateSelectionAndCaret();

			FNAndroidUtils.LogDebug(false, TAG_AND, "FinishBatchEdit " + FNAndroidUtils.DumpCharSeq(editableText));

			if (ims.ContentChanged || ims.SelectionModeChanged)
			{
				ReportExtractedText();
			}

			SendUpdateSelection();
		}

		#endregion

		#region Platform text extraction

		/// <summary>
		/// Passing unknown offsets asks for the full text.
		/// </summary>
		public bool ExtractText(ExtractedTextRequest request, ExtractedText outText)
		{
			return ExtractTextInternal(request, EXTRACT_UNKNOWN, EXTRACT_UNKNOWN, -1, outText);
		}

		/// <summary>
		/// Widens a partial range to cover any parcelable span crossing it. The end is shifted by
		/// delta because ChangedEnd is kept in pre-edit positions. For example, start 2, end 4 and
		/// delta +3 give end 7, so text 2..7 is sent with PartialEndOffset reported as 4. Offsets
		/// are clamped to 0..N only after they are reported. Returns false when there is no buffer.
		/// </summary>
		private bool ExtractTextInternal(ExtractedTextRequest request, int partialStartOffset, int partialEndOffset, int delta, ExtractedText outText)
		{
			Java.Lang.ICharSequence content = editableText;
			FNAndroidUtils.LogDebug(false, TAG_AND, "ExtractTextInternal: " + FNAndroidUtils.DumpCharSeq(content));
			if (content != null)
			{
				if (partialStartOffset != EXTRACT_NOTHING)
				{
					int N = content.Length();
					if (partialStartOffset < 0)
					{
						outText.PartialStartOffset = outText.PartialEndOffset = -1;
						partialStartOffset = 0;
						partialEndOffset = N;

					}
					else
					{
						partialEndOffset += delta;
						ISpanned spanned = content as ISpanned;
						if (spanned != null)
						{
							Java.Lang.Object[] spans = spanned.GetSpans(partialStartOffset, partialEndOffset, Java.Lang.Class.FromType(typeof(IParcelableSpan)));
							int i = spans.Length;
							while (i > 0)
							{
								i--;
								int j = spanned.GetSpanStart(spans[i]);
								if (j < partialStartOffset)
									partialStartOffset = j;
								j = spanned.GetSpanEnd(spans[i]);
								if (j > partialEndOffset)
									partialEndOffset = j;
							}
						}

						outText.PartialStartOffset = partialStartOffset;
						outText.PartialEndOffset = partialEndOffset - delta;

						if (partialStartOffset > N)
							partialStartOffset = N;
						else if (partialStartOffset < 0)
							partialStartOffset = 0;
						if (partialEndOffset > N)
							partialEndOffset = N;
						else if (partialEndOffset < 0)
							partialEndOffset = 0;
					}
					if ((request.Flags & GetTextFlags.WithStyles) != 0)
					{
						outText.Text = content.SubSequenceFormatted(partialStartOffset, partialEndOffset);
					}
					else
					{
						outText.Text = EditableFactory.Instance.NewEditable(TextUtils.Substring(content, partialStartOffset, partialEndOffset));
					}
				}
				else
				{
					outText.PartialStartOffset = 0;
					outText.PartialEndOffset = 0;
					outText.Text = EditableFactory.Instance.NewEditable("");
				}


				// Selection always comes from the buffer's spans, and StartOffset is 0 because the
				// whole buffer is extractable.
				outText.Flags = 0;
				if (!MultiLine)
					outText.Flags |= ExtractedTextFlags.SingleLine;
				outText.StartOffset = 0;
				outText.SelectionStart = Selection.GetSelectionStart(editableText);
				outText.SelectionEnd = Selection.GetSelectionEnd(editableText);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Sends nothing unless SetExtracting stored a request and an InputMethodManager is
		/// available. The change flags are cleared even when nothing is sent.
		/// </summary>
		private bool ReportExtractedText()
		{
			if (inputMethodState != null)
			{
				bool changed = inputMethodState.ContentChanged;
				if (changed || inputMethodState.SelectionModeChanged)
				{
					inputMethodState.ContentChanged = false;
					inputMethodState.SelectionModeChanged = false;
					ExtractedTextRequest req = inputMethodState.ExtractedTextRequest;
					if (req != null)
					{
						InputMethodManager imm = InputMethodManager.FromContext(Canvas.Context);
						if (imm != null)
						{
							// Change the start/end if they are not known.
							if (inputMethodState.ChangedStart < 0 && !changed)
							{
								inputMethodState.ChangedStart = EXTRACT_NOTHING;
							}

							if (ExtractTextInternal(req, 
								                    inputMethodState.ChangedStart, 
								                    inputMethodState.ChangedEnd,
								                    inputMethodState.ChangedDelta, 
								                    inputMethodState.ExtractedText))
							{
								FNAndroidUtils.LogDebug(false, TAG_AND, "ReportExtractedText: '" + FNAndroidUtils.DumpExtractedText(inputMethodState.ExtractedText));
								imm.UpdateExtractedText(Canvas, req.Token, inputMethodState.ExtractedText);
								// After a successful report the range returns to unknown, ready
								// for the next batch.
								inputMethodState.ChangedStart = EXTRACT_UNKNOWN;
								inputMethodState.ChangedEnd = EXTRACT_UNKNOWN;
								inputMethodState.ChangedDelta = 0;
								inputMethodState.ContentChanged = false;
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		public void SetExtracting(ExtractedTextRequest req)
		{
			inputMethodState.ExtractedTextRequest = req;
		}

		#endregion

		#region Platform selection handling

		/// <summary>
		/// Suppressed while any batch edit is open; FinishBatchEdit sends it once nesting is back
		/// to zero.
		/// </summary>
		void SendUpdateSelection()
		{
			if(inputMethodState.BatchEditNesting <= 0)
			{
				InputMethodManager imm = InputMethodManager.FromContext (Canvas.Context);
				if(imm != null)
				{
					int selectionStart = Selection.GetSelectionStart(editableText);
					int selectionEnd = Selection.GetSelectionEnd(editableText);
					int candidatesStart = BaseInputConnection.GetComposingSpanStart(editableText);
					int candidatesEnd = BaseInputConnection.GetComposingSpanEnd(editableText); 
					FNAndroidUtils.LogDebug(false, TAG_AND, "SendUpdateSelection: selStart " + selectionStart.ToString() + " selEnd " + selectionEnd.ToString() + " candStart " + candidatesStart.ToString() + " candEnd " + candidatesEnd.ToString());
					imm.UpdateSelection(Canvas, selectionStart, selectionEnd, candidatesStart, candidatesEnd);
				}
			}
		}

		/// <summary>
		/// Removes spans of the given type found in [start, end], walking them in order. It stops
		/// at the first span that ends exactly at start or begins exactly at end.
		/// </summary>
		public void RemoveIntersectingSpans(int start, int end, Type type)
		{
			IEditable text = editableText;

			Java.Lang.Object[] spans = text.GetSpans(start, end, Java.Lang.Class.FromType(type));
			var N = spans.Length;
			for (int i = 0; i < N; i++)
			{
				Java.Lang.Object span = spans[i];
				int spanStart = text.GetSpanStart(span);
				if (text.GetSpanEnd(span) == start || spanStart == end)
					break;
				text.RemoveSpan(span);
			}
		}

		#endregion

		#region Input change handling

		/// <summary>
		/// Merges each change into one range in pre-edit positions. For example, inserting 2
		/// characters at 5 gives start 5, end 5, delta 2. Deleting 1 character at 3 then gives
		/// start 3, end max(5, 3+1-2) = 5, delta 1.
		/// </summary>
		public void HandleTextChanged(Java.Lang.ICharSequence buffer, int start, int before, int after)
		{
			FNAndroidUtils.LogDebug(false, TAG_AND, "HandleTextChanged " + FNAndroidUtils.DumpCharSeq(editableText));

			if(inputMethodState != null )
			{
				inputMethodState.ContentChanged = true;
				if(inputMethodState.ChangedStart < 0)
				{
					inputMethodState.ChangedStart = start;
					inputMethodState.ChangedEnd = start + before;
				}
				else
				{
					inputMethodState.ChangedStart = Math.Min(inputMethodState.ChangedStart, start);
					inputMethodState.ChangedEnd = Math.Max(inputMethodState.ChangedEnd, start + before - inputMethodState.ChangedDelta);
				}
				inputMethodState.ChangedDelta += after - before;
			}

			//Android specific
			String editableTextString = ((editableText.ToString () != null) && (editableText.ToString().Length > 0)) ? editableText.ToString(): "";
			// SignedInt accepts a lone "-" while typing; any other text must parse as Int32.
			// UnsignedInt text must parse as UInt32. Values out of range fail to parse and are
			// rejected.
			bool resetText = false;
			if(editableTextString.Length > 0)
			{
				if(((editableTextString.Length > 1) || (editableTextString != "-"))
				   && (inputType == FNTextInputType.SignedInt))
				{
					int intValue;
					resetText = Int32.TryParse(editableTextString, out intValue) == false;
				}
			}

			if(((editableTextString.Length > 0) && (inputType == FNTextInputType.UnsignedInt)))
			{
				uint uintValue;
				resetText = UInt32.TryParse(editableTextString, out uintValue) == false;
			}

			if(resetText == false)
			{
				// A maxLength of 0 means no limit. The excess is cut from both the string and the
				// buffer.
				if ((maxLength != 0) && (editableTextString.Length > maxLength))
				{
					editableTextString = editableTextString.Remove(maxLength);
					editableText.Delete(maxLength, editableText.Length());
				}

				// Did the value change?
				if (editableTextString != Text || blocks.Count == 0)
				{
					CreateBlocks(editableTextString);
					CalulateContentOffset();
					SetClearTextCharacterIndex(showLastCharacterClearText && (after > 0) ? (start + after - 1) : -1);
					FireValueChanged();
				}

				// Deal with the cursor
				int selEnd = Selection.GetSelectionEnd(editableText);
				int selStart = Selection.GetSelectionStart(editableText);

				if(selEnd == selStart)
					SetSelected(selStart, 0);
				else
					SetSelected(selStart, selEnd - selStart);
				
				CaretIndex = selEnd;

				// Refresh
				Refresh(true);
			}
			else
			{
				//Non number put in the the way of our input - revert to old value and remove offending chars
				Text = Text;
				editableText.Replace(0, editableTextString.Length, Text);
			}

            UpdateVisibilityOfContextMenu?.Invoke(this, EventArgs.Empty);

			FNAndroidUtils.LogDebug(false, TAG_AND, "HandleTextChanged " + FNAndroidUtils.DumpCharSeq(editableText));
			FNAndroidUtils.LogDebug(false, TAG_AND, "HandleTextChanged " + TextInternal + " " + inputMethodState.ChangedStart.ToString() + " " + inputMethodState.ChangedEnd.ToString() + " " + inputMethodState.ChangedDelta.ToString() + " thread: " + Thread.CurrentThread.ManagedThreadId.ToString());
		}

		/// <summary>
		/// Takes the new start of whichever selection span moved and reads the other span's current
		/// position. Intermediate moves and negative lengths are ignored. A collapsed span is not
		/// copied while the control also has nothing selected.
		/// </summary>
		public void SpanChange(ISpanned buf, Java.Lang.Object what, int oldStart, int newStart, int oldEnd, int newEnd)
		{
			int selEnd = -1, selStart = -1;
			if (what == Selection.SelectionStart)
			{
				selStart = newStart;
			}
			if (selStart < 0)
			{
				selStart = Selection.GetSelectionStart(buf);
			}

			if (what == Selection.SelectionEnd)
			{
				selEnd = newStart;
			}
			if (selEnd < 0)
			{
				selEnd = Selection.GetSelectionEnd(buf);
			}
			int selLength = selEnd - selStart;

			int curselStart, curselLength;
			GetSelectedPosition(out curselStart, out curselLength);

			if (selLength >= 0 && (selLength != curselLength || selLength != 0) &&
				(buf.GetSpanFlags(what) & SpanTypes.Intermediate) == 0)
			{
				CaretIndex = selEnd;
				SetSelected(selStart, selLength);
			}

			// During a batch, parcelable span moves only pull ChangedStart lower. Outside a batch
			// they mark the content changed, so the next report includes them.
			if (what is IParcelableSpan)
			{
				InputMethodState imms = inputMethodState;
				if (imms != null && imms.ExtractedTextRequest != null)
				{
					// First check if we have not been updating the selection span already.
					if (imms.BatchEditNesting != 0)
					{
						if (oldStart >= 0)
						{
							if (imms.ChangedStart > oldStart)
							{
								imms.ChangedStart = oldStart;
							}
							if (imms.ChangedStart > oldEnd)
							{
								imms.ChangedStart = oldEnd;
							}
						}
						if (newStart >= 0)
						{
							if (imms.ChangedStart > newStart)
							{
								imms.ChangedStart = newStart;
							}
							if (imms.ChangedStart > newEnd)
							{
								imms.ChangedStart = newEnd;
							}
						}
					}
					else
					{
						imms.ContentChanged = true;
					}
				}
			}

			if (Selection.SelectionStart == what ||
				Selection.SelectionEnd == what)
			{
				if ((editableText.GetSpanFlags(what) & SpanTypes.Intermediate) == 0)
				{
					SendUpdateSelection();
				}
			}
		}
		#endregion

		#region Input action handling

		/// <summary>
		/// Done clears focus on the soft input's current text input when its loseFocusOnEnter flag
		/// is set, then hides the keyboard. Next moves to the following input control. Any other
		/// action returns false.
		/// </summary>
		public bool PerformEditorAction(ImeAction actionCode)
		{
			switch (actionCode)
			{
				case ImeAction.Done:
					if (canvas.SoftInput.TextInput.loseFocusOnEnter)
						canvas.SoftInput.TextInput.HasFocus = false;
					canvas.SoftInput.DetachAndHideKeyboard(this);
					return true;
				case ImeAction.Next:
					FocusNextTextInputControl();
					return true;
			}

			return false;
		}

		#endregion
	}
}
