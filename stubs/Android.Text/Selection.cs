// Stand-in for Mono.Android's Android.Text.Selection: the cursor and selection of a text, kept as two zero-length spans.
namespace Android.Text
{
	public class Selection : Java.Lang.Object
	{
		private sealed class Marker : Java.Lang.Object, INoCopySpan
		{
		}

		public static Java.Lang.Object SelectionStart { get; } = new Marker();
		public static Java.Lang.Object SelectionEnd { get; } = new Marker();

		/// <summary>
		/// -1 when the text holds no selection.
		/// </summary>
		public static int GetSelectionStart(Java.Lang.ICharSequence text)
		{
			return (text is ISpanned spanned) ? spanned.GetSpanStart(SelectionStart) : -1;
		}

		public static int GetSelectionEnd(Java.Lang.ICharSequence text)
		{
			return (text is ISpanned spanned) ? spanned.GetSpanStart(SelectionEnd) : -1;
		}

		/// <summary>
		/// Moves the start first as an intermediate change, so watchers act once, on the end.
		/// </summary>
		public static void SetSelection(ISpannable text, int start, int stop)
		{
			if (GetSelectionStart(text) != start || GetSelectionEnd(text) != stop)
			{
				text.SetSpan(SelectionStart, start, start, SpanTypes.PointPoint | SpanTypes.Intermediate);
				text.SetSpan(SelectionEnd, stop, stop, SpanTypes.PointPoint);
			}
		}

		public static void SetSelection(ISpannable text, int index)
		{
			SetSelection(text, index, index);
		}

		public static void RemoveSelection(ISpannable text)
		{
			text.RemoveSpan(SelectionStart);
			text.RemoveSpan(SelectionEnd);
		}
	}
}
