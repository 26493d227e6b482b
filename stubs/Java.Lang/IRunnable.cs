// Stand-in for Mono.Android's Java.Lang.IRunnable: a piece of work to run, e.g. on a looper.
using Android.Runtime;

namespace Java.Lang
{
	public interface IRunnable : IJavaObject
	{
		void Run();
	}
}
