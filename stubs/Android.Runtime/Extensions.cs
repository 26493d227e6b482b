// Stand-in for Mono.Android's Android.Runtime.Extensions: JavaCast, which here is a plain .NET cast.
namespace Android.Runtime
{
	public static class Extensions
	{
		public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
		{
			// Throws InvalidCastException when the object does not implement the interface, as a Java cast would.
			return instance == null ? null : (TResult)instance;
		}
	}
}
