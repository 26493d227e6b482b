// Stand-in for Mono.Android's Android.Views.ViewTreeObserver: tells listeners that a window's layout pass ran.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Views
{
	public sealed class ViewTreeObserver : Java.Lang.Object
	{
		private readonly List<IOnGlobalLayoutListener> globalLayoutListeners = new List<IOnGlobalLayoutListener>();

		internal ViewTreeObserver()
		{
		}

		/// <summary>
		/// No alive check in this stub, unlike Android, which throws IllegalStateException once the
		/// observer is dead.
		/// </summary>
		public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener victim)
		{
			globalLayoutListeners.Add(victim);
		}

		public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener victim)
		{
			globalLayoutListeners.Remove(victim);
		}

		public void DispatchOnGlobalLayout()
		{
			foreach (var listener in globalLayoutListeners.ToArray())
				listener.OnGlobalLayout();
		}

		public interface IOnGlobalLayoutListener : IJavaObject
		{
			void OnGlobalLayout();
		}
	}
}
