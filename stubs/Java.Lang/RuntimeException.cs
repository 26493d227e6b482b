// Stand-in for Mono.Android's Java.Lang.RuntimeException: a Java exception type, thrown and caught as a .NET exception.
namespace Java.Lang
{
	public class RuntimeException : Exception
	{
		public RuntimeException(string message) : base(message)
		{
		}
	}
}
