// Stand-in for Mono.Android's Java.Lang.Exception: a Java exception type, thrown and caught as a .NET exception.
namespace Java.Lang
{
	public class Exception : Throwable
	{
		public Exception(string message) : base(message)
		{
		}
	}
}
