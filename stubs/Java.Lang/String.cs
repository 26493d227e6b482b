// Stand-in for Mono.Android's Java.Lang.String: a .NET string as a character sequence.
namespace Java.Lang
{
	public sealed class String : Object, ICharSequence
	{
		private readonly string value;

		public String(string s)
		{
			value = s;
		}

		public int Length() { return value.Length; }
		public char CharAt(int index) { return value[index]; }
		public ICharSequence SubSequenceFormatted(int start, int end) { return new String(value.Substring(start, end - start)); }
		public override string ToString() { return value; }
	}
}
