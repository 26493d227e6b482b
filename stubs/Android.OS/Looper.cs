// Stand-in for Mono.Android's Android.OS.Looper: a real per-thread message queue; the main looper runs the UI and GL work.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
	public sealed class Looper : Java.Lang.Object
	{
		private sealed class Message
		{
			public Handler Target;
			public object Token;
			public Action Callback;
			public long When;
		}

		[ThreadStatic]
		private static Looper myLooper;
		private static Looper mainLooper;
		private static readonly object mainLock = new object();

		// Kept in order of due time; messages due at the same time keep their posting order.
		private readonly List<Message> queue = new List<Message>();
		private bool quitting;

		private Looper()
		{
			Thread = Java.Lang.Thread.CurrentThread();
		}

		public Java.Lang.Thread Thread { get; private set; }

		public static void Prepare()
		{
			if (myLooper != null)
				throw new Java.Lang.RuntimeException("Only one Looper may be created per thread");
			myLooper = new Looper();
		}

		public static void PrepareMainLooper()
		{
			lock (mainLock)
			{
				if (mainLooper != null)
					throw new InvalidOperationException("The main Looper has already been prepared.");
				Prepare();
				mainLooper = myLooper;
			}
		}

		/// <summary>The app's main looper; the first thread that asks for it becomes the main thread unless PrepareMainLooper ran.</summary>
		public static Looper MainLooper
		{
			get
			{
				lock (mainLock)
				{
					if (mainLooper == null)
						mainLooper = myLooper ?? (myLooper = new Looper());
					return mainLooper;
				}
			}
		}

		public static Looper MyLooper()
		{
			return myLooper;
		}

		/// <summary>Runs this thread's messages until Quit.</summary>
		public static void Loop()
		{
			var looper = myLooper;
			if (looper == null)
				throw new Java.Lang.RuntimeException("No Looper; Looper.Prepare() wasn't called on this thread.");
			looper.RunUntil(() => looper.quitting, -1);
			looper.quitting = false;
		}

		public void Quit()
		{
			lock (queue)
			{
				quitting = true;
				Monitor.PulseAll(queue);
			}
		}

		/// <summary>
		/// Stand-in helper (not Android API) for tests and launchers: runs this looper's due messages on
		/// its own thread until done() is true or timeoutMs passed (-1: no limit); returns done().
		/// </summary>
		public bool RunUntil(Func<bool> done, int timeoutMs)
		{
			if (Thread != Java.Lang.Thread.CurrentThread())
				throw new InvalidOperationException("A looper runs only on its own thread.");
			long end = (timeoutMs < 0) ? long.MaxValue : SystemClock.UptimeMillis() + timeoutMs;
			while (done == null || !done())
			{
				Message next = null;
				lock (queue)
				{
					long now = SystemClock.UptimeMillis();
					if (now >= end)
						return done != null && done();
					if (queue.Count > 0 && queue[0].When <= now)
					{
						next = queue[0];
						queue.RemoveAt(0);
					}
					else
					{
						long wait = Math.Min(end - now, (queue.Count > 0) ? queue[0].When - now : long.MaxValue);
						Monitor.Wait(queue, (int)Math.Min(wait, int.MaxValue));
					}
				}
				next?.Callback();
			}
			return true;
		}

		internal void Enqueue(Handler target, object token, Action callback, long when)
		{
			lock (queue)
			{
				int i = queue.Count;
				while (i > 0 && queue[i - 1].When > when)
					i--;
				queue.Insert(i, new Message { Target = target, Token = token, Callback = callback, When = when });
				Monitor.PulseAll(queue);
			}
		}

		internal bool Has(Handler target, object token)
		{
			lock (queue)
				return queue.Exists(m => m.Target == target && Equals(m.Token, token));
		}

		internal void Remove(Handler target, object token)
		{
			lock (queue)
				queue.RemoveAll(m => m.Target == target && Equals(m.Token, token));
		}
	}
}
