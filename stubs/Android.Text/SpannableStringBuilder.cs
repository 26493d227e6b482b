// Stand-in for Mono.Android's Android.Text.SpannableStringBuilder: editable text holding spans (selection, watchers, styles) that follow its edits.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Java.Lang;

namespace Android.Text
{
	public class SpannableStringBuilder : Java.Lang.Object, IEditable
	{
		private sealed class Span
		{
			public Java.Lang.Object What;
			public int Start, End;
			public SpanTypes Flags;
		}

		private readonly StringBuilder text;
		// In the order they were first set; Find sorts by priority.
		private readonly List<Span> spans = new List<Span>();

		public SpannableStringBuilder(string text)
		{
			this.text = new StringBuilder(text);
		}

		#region Characters

		public int Length() { return text.Length; }
		public char CharAt(int index) { return text[index]; }
		public void GetChars(int start, int end, char[] dest, int destoff) { text.CopyTo(start, dest, destoff, end - start); }
		public override string ToString() { return text.ToString(); }

		/// <summary>
		/// A copy of the range with the spans that reach into it cut to it; no-copy spans (watchers, selection) stay behind.
		/// </summary>
		public ICharSequence SubSequenceFormatted(int start, int end)
		{
			var copy = new SpannableStringBuilder(text.ToString(start, end - start));
			foreach (Span s in Find(start, end).Where(s => !(s.What is INoCopySpan)))
				copy.spans.Add(new Span { What = s.What, Start = System.Math.Max(s.Start, start) - start, End = System.Math.Min(s.End, end) - start, Flags = s.Flags });
			return copy;
		}

		#endregion

		#region Edits

		public IEditable Replace(int st, int en, ICharSequence tb)
		{
			string insert = tb.ToString();
			int before = en - st, after = insert.Length;
			List<ITextWatcher> watchers = Find(st, en).Select(s => s.What).OfType<ITextWatcher>().ToList();
			foreach (ITextWatcher w in watchers)
				w.BeforeTextChanged(this, st, before, after);

			text.Remove(st, before).Insert(st, insert);
			var moved = new List<(Span span, int start, int end)>();
			foreach (Span s in spans)
			{
				int os = s.Start, oe = s.End;
				s.Start = Move(s.Start, st, en, after, (s.Flags & (SpanTypes)0x30) == (SpanTypes)0x20);
				s.End = Move(s.End, st, en, after, (s.Flags & (SpanTypes)0x03) == (SpanTypes)0x02);
				if (s.Start != os || s.End != oe)
					moved.Add((s, os, oe));
			}

			foreach (ITextWatcher w in watchers)
				w.OnTextChanged(this, st, before, after);
			foreach (ITextWatcher w in watchers)
				w.AfterTextChanged(this);
			foreach (var m in moved)
				SendSpanChanged(m.span.What, m.start, m.end, m.span.Start, m.span.End);
			return this;
		}

		// Where a span end at p goes when st..en is replaced by len characters: the replaced range
		// collapses to st, and the new text then goes before a point and after a mark.
		private static int Move(int p, int st, int en, int len, bool point)
		{
			if (p < st)
				return p;
			if (p > en)
				return p + len - (en - st);
			return point ? st + len : st;
		}

		public IEditable Insert(int where, ICharSequence text) { return Replace(where, where, text); }
		public IEditable Delete(int st, int en) { return Replace(st, en, new Java.Lang.String("")); }
		public IEditable Append(ICharSequence text) { return Replace(Length(), Length(), text); }
		IAppendable IAppendable.Append(ICharSequence csq) { return Append(csq); }
		public void Clear() { Replace(0, Length(), new Java.Lang.String("")); }

		#endregion

		#region Spans

		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			Span s = spans.Find(x => x.What == what);
			if (s != null)
			{
				int os = s.Start, oe = s.End;
				s.Start = start;
				s.End = end;
				s.Flags = flags;
				SendSpanChanged(what, os, oe, start, end);
				return;
			}
			spans.Add(new Span { What = what, Start = start, End = end, Flags = flags });
			foreach (ISpanWatcher w in Watchers(start, end))
				w.OnSpanAdded(this, what, start, end);
		}

		public void RemoveSpan(Java.Lang.Object what)
		{
			Span s = spans.Find(x => x.What == what);
			if (s != null)
			{
				spans.Remove(s);
				foreach (ISpanWatcher w in Watchers(s.Start, s.End))
					w.OnSpanRemoved(this, what, s.Start, s.End);
			}
		}

		public Java.Lang.Object[] GetSpans(int start, int end, Class type)
		{
			return Find(start, end).Where(s => type.IsInstance(s.What)).Select(s => s.What).ToArray();
		}

		public int GetSpanStart(Java.Lang.Object tag) { return spans.Find(x => x.What == tag)?.Start ?? -1; }
		public int GetSpanEnd(Java.Lang.Object tag) { return spans.Find(x => x.What == tag)?.End ?? -1; }
		public SpanTypes GetSpanFlags(Java.Lang.Object tag) { return spans.Find(x => x.What == tag)?.Flags ?? 0; }

		// Spans touching start..end, highest priority first. A span that only touches an end of the
		// range counts only if it or the range is empty.
		private List<Span> Find(int start, int end)
		{
			return spans.Where(s => s.Start <= end && s.End >= start &&
					(s.Start == s.End || start == end || (s.Start != end && s.End != start)))
				.OrderByDescending(s => (int)(s.Flags & SpanTypes.Priority)).ToList();
		}

		private List<ISpanWatcher> Watchers(int start, int end)
		{
			return Find(start, System.Math.Min(end, Length())).Select(s => s.What).OfType<ISpanWatcher>().ToList();
		}

		private void SendSpanChanged(Java.Lang.Object what, int ostart, int oend, int nstart, int nend)
		{
			foreach (ISpanWatcher w in Watchers(System.Math.Min(ostart, nstart), System.Math.Max(oend, nend)))
				w.OnSpanChanged(this, what, ostart, oend, nstart, nend);
		}

		#endregion
	}
}
