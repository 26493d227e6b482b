// Stand-in for Mono.Android's Java.Lang.Thread: one object per managed thread, so threads compare by reference.
namespace Java.Lang
{
	public class Thread : Object, IRunnable
	{
		[System.ThreadStatic]
		private static Thread current;

		private readonly System.Threading.Thread thread;

		private Thread(System.Threading.Thread thread)
		{
			this.thread = thread;
		}

		public static Thread CurrentThread()
		{
			return current ?? (current = new Thread(System.Threading.Thread.CurrentThread));
		}

		public virtual void Run()
		{
		}
	}
}
