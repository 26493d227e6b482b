// Stand-in for Mono.Android's Android.App.Activity: one screen of the app with its window; the launcher drives its lifecycle.
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Activity : ContextThemeWrapper
	{
		private Window window;

		public virtual Window Window
		{
			get { return window ?? (window = new Window(this)); }
		}

		public virtual void SetContentView(View view)
		{
			Window.SetContentView(view);
		}

		/// <summary>Ends the activity: the main looper's Loop returns, so the launcher goes on to pause and destroy it.</summary>
		public virtual void Finish()
		{
			Looper.MainLooper.Quit();
		}

		/// <summary>Gives a key to the window's views; a Back key that none of them takes goes to OnBackPressed.</summary>
		public virtual bool DispatchKeyEvent(KeyEvent e)
		{
			if (Window.DecorView.DispatchKeyEvent(e))
				return true;
			if (e.KeyCode != Keycode.Back)
				return false;
			if (e.Action == KeyEventActions.Up)
				OnBackPressed();
			return true;
		}

		/// <summary>The back button: ends the activity unless the app takes it.</summary>
		public virtual void OnBackPressed()
		{
			Finish();
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		// Stand-in launcher hooks (what Android's activity thread does), called on the main thread:
		// PerformCreate, PerformResume, then Looper.Loop() until Finish, then PerformPause, PerformDestroy.
		public void PerformCreate(Bundle savedInstanceState)
		{
			OnCreate(savedInstanceState);
		}

		public void PerformResume()
		{
			OnResume();
		}

		public void PerformPause()
		{
			OnPause();
		}

		/// <summary>Calls OnDestroy and removes the window, which detaches its views (a game view loses its surface).</summary>
		public void PerformDestroy()
		{
			OnDestroy();
			window?.Destroy();
		}
	}
}
