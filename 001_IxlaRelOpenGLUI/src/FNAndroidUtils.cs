using Android.Text;
using Android.Util;
using Android.Views.InputMethods;
using Java.Lang;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// A general grouping of Android utilities.
	/// </summary>
	public class FNAndroidUtils
	{
		/// <summary>
		/// Generates a message in the debug log.
		/// </summary>
		/// <param name="enabled">If set to <c>true</c>, enabled.</param>
		/// <param name="tag">The message tag.</param>
		/// <param name="msg">The message text.</param>
		public static void LogDebug(bool enabled, string tag, string msg)
		{
			// Callers pass a per-area flag, so turned-off logging costs only this test, though the
			// message string is still built.
			if (enabled)
				Log.Debug(tag, msg);
		}

		/// <summary>
		/// Dumps an Android input connection EditorInfo structure.
		/// </summary>
		/// <returns>A debug string.</returns>
		/// <param name="ei">The EditorInfo structure.</param>
		public static string DumpEditInfo(EditorInfo ei)
		{
			// Extras can be null, so the null-conditional operator keeps it out of the string
			// rather than throwing.
			return "DumpEditInfo: ImeOptions: " + ei.ImeOptions.ToString() + " ActionId: " + ei.ActionId.ToString() +
					" InputType: " + ei.InputType.ToString() + " Extras: " + ei.Extras?.ToString() +
					" InitialSelStart: " + ei.InitialSelStart.ToString() + " InitialSelEnd: " + ei.InitialSelEnd.ToString() +
					" InitialCapsMode: " + ei.InitialCapsMode.ToString();
		}

		/// <summary>
		/// Dumps a char sequence.
		/// </summary>
		/// <returns>A debug string.</returns>
		/// <param name="e">The character sequence.</param>
		public static string DumpCharSeq(ICharSequence e)
		{
			string str = "";
			// Composing span offsets exist only on spannable text, so plain sequences skip that
			// part.
			if (e is ISpannable)
				str = " GetComposingSpanStart: " + BaseInputConnection.GetComposingSpanStart(e as ISpannable).ToString() +
						" GetComposingSpanEnd: " + BaseInputConnection.GetComposingSpanEnd(e as ISpannable).ToString();
			// For text with no selection these Android calls return -1, which is printed as it is.
			return "DumpCharSeq: '" + e + "' GetSelectionStart: " + Selection.GetSelectionStart(e).ToString()
						+ " GetSelectionEnd: " + Selection.GetSelectionEnd(e).ToString() + str;
		}

		/// <summary>
		/// Dumps an extracted text structure.
		/// </summary>
		/// <returns>A debug string.</returns>
		/// <param name="et">The extracted text structure.</param>
		public static string DumpExtractedText(ExtractedText et)
		{
			// The nested dump already adds its own label and quotes, so the outer quotes wrap the
			// whole inner string.
			return "DumpExtractedText: Text: '" + DumpCharSeq(et.Text) +
						"' StartOffset: " + et.StartOffset.ToString() +
						" PartialStartOffset: " + et.PartialStartOffset.ToString() +
						" PartialEndOffset: " + et.PartialEndOffset.ToString() +
						" SelectionStart: " + et.SelectionStart.ToString() +
						" SelectionEnd: " + et.SelectionEnd.ToString();
		}
	}
}
