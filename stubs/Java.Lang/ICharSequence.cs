// Stand-in for Mono.Android's Java.Lang.ICharSequence: a readable run of characters.
namespace Java.Lang
{
	public partial interface ICharSequence
	{
		int Length();
		char CharAt(int index);
		ICharSequence SubSequenceFormatted(int start, int end);
		string ToString();
	}
}
