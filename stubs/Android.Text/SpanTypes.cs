// Stand-in for Mono.Android's Android.Text.SpanTypes: how a span's ends move when text is inserted at them, plus its priority and flags.
using System;

namespace Android.Text
{
	[Flags]
	public enum SpanTypes
	{
		// Start bits (0x30) and end bits (0x03), 1 for a mark and 2 for a point: text inserted at a
		// mark goes after it, text inserted at a point before it.
		InclusiveInclusive = 0x12,
		ExclusiveExclusive = 0x21,
		PointPoint = 0x22,
		Composing = 0x100,
		Intermediate = 0x200,
		PriorityShift = 16,
		Priority = 0xFF << PriorityShift
	}
}
