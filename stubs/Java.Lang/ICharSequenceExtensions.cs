// Stand-in for Mono.Android's Java.Lang.ICharSequenceExtensions: the string-returning form of SubSequence.
namespace Java.Lang
{
	public static class ICharSequenceExtensions
	{
		public static string SubSequence(this ICharSequence self, int start, int end)
		{
			return self.ToString().Substring(start, end - start);
		}
	}
}
