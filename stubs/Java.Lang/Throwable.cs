// Stand-in for Mono.Android's Java.Lang.Throwable: a Java exception as a .NET exception.
namespace Java.Lang
{
	public class Throwable : System.Exception
	{
		public Throwable(string message) : base(message)
		{
		}
	}
}
