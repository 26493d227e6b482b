// Stand-in for Mono.Android's Java.Lang.IllegalStateException: a Java exception type, thrown and caught as a .NET exception.
namespace Java.Lang
{
	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException(string message) : base(message)
		{
		}
	}
}
