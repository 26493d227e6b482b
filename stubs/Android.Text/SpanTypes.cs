// Stand-in for Mono.Android's Android.Text.SpanTypes: how a span's ends move when text is inserted at them, plus its priority and flags.
using System;

namespace Android.Text
{
	[Flags]
	public enum SpanTypes
	{
		// Start bits (0x30) and end bits (0x03): a mark stays before text inserted at it, a point moves after it.
		MarkMark = 0x11,
		MarkPoint = 0x12,
		PointMark = 0x21,
		PointPoint = 0x22,
		PointMarkMask = 0x33,
		InclusiveExclusive = MarkMark,
		InclusiveInclusive = MarkPoint,
		ExclusiveExclusive = PointMark,
		ExclusiveInclusive = PointPoint,
		Composing = 0x100,
		Intermediate = 0x200,
		PriorityShift = 16,
		Priority = 0xFF << PriorityShift
	}
}
