// Stand-in for Mono.Android's Android.Views.InputMethods.BaseInputConnection: the default editing of an editor's Editable by the input method (commit, composing region, deletes, selection, keys).
using Android.OS;
using Android.Text;
using ICharSequence = Java.Lang.ICharSequence;
using Math = System.Math;

namespace Android.Views.InputMethods
{
	public class BaseInputConnection : Java.Lang.Object, IInputConnection
	{
		// The span that marks the composing region (the word the input method is still changing).
		private sealed class ComposingMarker : Java.Lang.Object, INoCopySpan
		{
		}

		private static readonly Java.Lang.Object Composing = new ComposingMarker();

		private readonly View targetView;
		private IEditable defaultEditable;

		public BaseInputConnection(View targetView, bool fullEditor)
		{
			this.targetView = targetView;
		}

		/// <summary>
		/// The text edited; without an override, an empty one of the connection's own.
		/// </summary>
		public virtual IEditable Editable
		{
			get
			{
				if (defaultEditable == null)
				{
					defaultEditable = EditableFactory.Instance.NewEditable("");
					Selection.SetSelection(defaultEditable, 0);
				}
				return defaultEditable;
			}
		}

		public static int GetComposingSpanStart(ISpannable text)
		{
			return text.GetSpanStart(Composing);
		}

		public static int GetComposingSpanEnd(ISpannable text)
		{
			return text.GetSpanEnd(Composing);
		}

		#region Editing

		public virtual bool BeginBatchEdit() { return false; }
		public virtual bool EndBatchEdit() { return false; }

		/// <summary>
		/// Replaces the composing region, or else the selection, with the text and ends composing.
		/// </summary>
		public virtual bool CommitText(ICharSequence text, int newCursorPosition)
		{
			ReplaceText(text, newCursorPosition, false);
			return true;
		}

		/// <summary>
		/// Replaces the composing region, or else the selection, with the text, which becomes the composing region.
		/// </summary>
		public virtual bool SetComposingText(ICharSequence text, int newCursorPosition)
		{
			ReplaceText(text, newCursorPosition, true);
			return true;
		}

		public virtual bool FinishComposingText()
		{
			IEditable content = Editable;
			if (content != null)
			{
				BeginBatchEdit();
				content.RemoveSpan(Composing);
				EndBatchEdit();
			}
			return true;
		}

		/// <summary>
		/// Deletes characters before and after the selection, leaving the composing region alone.
		/// </summary>
		public virtual bool DeleteSurroundingText(int beforeLength, int afterLength)
		{
			IEditable content = Editable;
			if (content == null)
				return false;
			BeginBatchEdit();
			int a, b;
			GetSelection(content, out a, out b);
			if (GetComposingSpanStart(content) >= 0)
			{
				a = Math.Min(a, GetComposingSpanStart(content));
				b = Math.Max(b, GetComposingSpanEnd(content));
			}
			int end = Math.Min(content.Length(), b + Math.Max(0, afterLength));
			if (end > b)
				content.Delete(b, end);
			int start = Math.Max(0, a - Math.Max(0, beforeLength));
			if (start < a)
				content.Delete(start, a);
			EndBatchEdit();
			return true;
		}

		/// <summary>
		/// Positions outside the text are ignored.
		/// </summary>
		public virtual bool SetSelection(int start, int end)
		{
			IEditable content = Editable;
			if (content == null)
				return false;
			int length = content.Length();
			if (start >= 0 && end >= 0 && start <= length && end <= length)
				Selection.SetSelection(content, start, end);
			return true;
		}

		public virtual ICharSequence GetTextBeforeCursorFormatted(int n, GetTextFlags flags)
		{
			IEditable content = Editable;
			if (content == null)
				return null;
			int a, b;
			GetSelection(content, out a, out b);
			return Sub(content, Math.Max(0, a - n), a, flags);
		}

		public virtual ICharSequence GetTextAfterCursorFormatted(int n, GetTextFlags flags)
		{
			IEditable content = Editable;
			if (content == null)
				return null;
			int a, b;
			GetSelection(content, out a, out b);
			return Sub(content, b, Math.Min(content.Length(), b + n), flags);
		}

		public virtual ExtractedText GetExtractedText(ExtractedTextRequest request, GetTextFlags flags)
		{
			return null;
		}

		/// <summary>
		/// Hands the key to the editor view as if it came from a keyboard.
		/// </summary>
		public virtual bool SendKeyEvent(KeyEvent e)
		{
			targetView.DispatchKeyEvent(e);
			return false;
		}

		/// <summary>
		/// No meta keys are ever latched in this host's texts, so there is nothing to clear.
		/// </summary>
		public virtual bool ClearMetaKeyStates(MetaKeyStates states)
		{
			return Editable != null;
		}

		public virtual bool CommitCompletion(CompletionInfo text) { return false; }
		public virtual bool CommitCorrection(CorrectionInfo correctionInfo) { return false; }

		/// <summary>
		/// Performs the action by sending the Enter key.
		/// </summary>
		public virtual bool PerformEditorAction(ImeAction actionCode)
		{
			SendKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Enter));
			SendKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Enter));
			return true;
		}

		public virtual bool PerformContextMenuAction(int id) { return false; }
		public virtual bool PerformPrivateCommand(string action, Bundle data) { return false; }

		#endregion

		private void ReplaceText(ICharSequence text, int newCursorPosition, bool composing)
		{
			IEditable content = Editable;
			if (content == null)
				return;
			BeginBatchEdit();
			int a = GetComposingSpanStart(content), b = GetComposingSpanEnd(content);
			if (a >= 0)
				content.RemoveSpan(Composing);
			else
				GetSelection(content, out a, out b);
			content.Replace(a, b, text);
			if (composing)
				content.SetSpan(Composing, a, a + text.Length(), SpanTypes.ExclusiveExclusive | SpanTypes.Composing);
			// A position above 0 counts from the end of the new text (1 is just after it), others from its start.
			int cursor = (newCursorPosition > 0) ? a + text.Length() + newCursorPosition - 1 : a + newCursorPosition;
			Selection.SetSelection(content, Math.Max(0, Math.Min(cursor, content.Length())));
			EndBatchEdit();
		}

		// The selection in text order; the start of the text when there is none.
		private static void GetSelection(IEditable content, out int a, out int b)
		{
			int start = Math.Max(0, Selection.GetSelectionStart(content)), end = Math.Max(0, Selection.GetSelectionEnd(content));
			a = Math.Min(start, end);
			b = Math.Max(start, end);
		}

		private static ICharSequence Sub(IEditable content, int start, int end, GetTextFlags flags)
		{
			return ((flags & GetTextFlags.WithStyles) != 0) ? content.SubSequenceFormatted(start, end) : new Java.Lang.String(TextUtils.Substring(content, start, end));
		}
	}
}
