// Stand-in for Mono.Android's Android.Views.InputMethods.IInputConnection: what an input method calls to edit the focused editor.
using Android.OS;

namespace Android.Views.InputMethods
{
	/// <summary>
	/// Declares only part of Android's InputConnection, which also has members such as
	/// GetCursorCapsMode and GetSelectedText.
	/// </summary>
	public interface IInputConnection
	{
		bool BeginBatchEdit();
		bool EndBatchEdit();
		bool CommitText(Java.Lang.ICharSequence text, int newCursorPosition);
		bool SetComposingText(Java.Lang.ICharSequence text, int newCursorPosition);
		bool FinishComposingText();
		bool DeleteSurroundingText(int beforeLength, int afterLength);
		bool SetSelection(int start, int end);
		Java.Lang.ICharSequence GetTextBeforeCursorFormatted(int n, GetTextFlags flags);
		Java.Lang.ICharSequence GetTextAfterCursorFormatted(int n, GetTextFlags flags);
		ExtractedText GetExtractedText(ExtractedTextRequest request, GetTextFlags flags);
		bool SendKeyEvent(KeyEvent e);
		bool ClearMetaKeyStates(MetaKeyStates states);
		bool CommitCompletion(CompletionInfo text);
		bool CommitCorrection(CorrectionInfo correctionInfo);
		bool PerformEditorAction(ImeAction actionCode);
		bool PerformContextMenuAction(int id);
		bool PerformPrivateCommand(string action, Bundle data);
	}
}
