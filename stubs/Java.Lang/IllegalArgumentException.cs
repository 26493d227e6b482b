// Stand-in for Mono.Android's Java.Lang.IllegalArgumentException: a Java exception type, thrown and caught as a .NET exception.
namespace Java.Lang
{
	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException(string message) : base(message)
		{
		}
	}
}
