// Stand-in for Mono.Android's Android.Views.InputMethods.InputMethodManager: the soft keyboard service with a played input method that takes the editor's connection, shows a keyboard over the bottom of the display and keeps what the editor reports.
using Android.Content;
using Android.OS;

namespace Android.Views.InputMethods
{
	public partial class InputMethodManager : Java.Lang.Object
	{
		// The editor the input method is bound to.
		private View servedView;

		internal InputMethodManager()
		{
		}

		public static InputMethodManager FromContext(Context context)
		{
			return (InputMethodManager)context.GetSystemService(Context.InputMethodService);
		}

		#region The played input method

		/// <summary>Whether the soft keyboard is on screen.</summary>
		public bool KeyboardShown { get; private set; }

		/// <summary>The keyboard's height in pixels while shown: 40% of the display.</summary>
		public int KeyboardHeight
		{
			get { return Android.App.Application.Context.Resources.DisplayMetrics.HeightPixels * 2 / 5; }
		}

		/// <summary>The connection the input method edits through (what the editor's OnCreateInputConnection returned), or null.</summary>
		public IInputConnection InputConnection { get; private set; }

		/// <summary>What the editor filled in when the connection started.</summary>
		public EditorInfo EditorInfo { get; private set; }

		/// <summary>The selection and composing region the editor last reported.</summary>
		public int SelectionStart { get; private set; } = -1;
		public int SelectionEnd { get; private set; } = -1;
		public int CandidatesStart { get; private set; } = -1;
		public int CandidatesEnd { get; private set; } = -1;

		/// <summary>The extracted text the editor last reported.</summary>
		public ExtractedText ExtractedText { get; private set; }

		#endregion

		/// <summary>
		/// Binds the input method to the view if it is a text editor and shows the keyboard.
		/// </summary>
		public bool ShowSoftInput(View view, ShowFlags flags)
		{
			if (!view.OnCheckIsTextEditor())
				return false;
			if (view != servedView)
			{
				servedView = view;
				StartInput();
			}
			if (!KeyboardShown)
			{
				KeyboardShown = true;
				WindowResized();
			}
			return true;
		}

		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
		{
			if (!KeyboardShown)
				return false;
			KeyboardShown = false;
			WindowResized();
			return true;
		}

		/// <summary>
		/// Drops the served view's connection and asks it for a new one.
		/// </summary>
		public void RestartInput(View view)
		{
			if (view == servedView)
				StartInput();
		}

		public void UpdateSelection(View view, int selStart, int selEnd, int candidatesStart, int candidatesEnd)
		{
			if (view == servedView)
			{
				SelectionStart = selStart;
				SelectionEnd = selEnd;
				CandidatesStart = candidatesStart;
				CandidatesEnd = candidatesEnd;
			}
		}

		public void UpdateExtractedText(View view, int token, ExtractedText text)
		{
			if (view == servedView)
				ExtractedText = text;
		}

		private void StartInput()
		{
			EditorInfo = new EditorInfo();
			InputConnection = servedView.OnCreateInputConnection(EditorInfo);
		}

		// The app's window is resized around the keyboard: its views lay out again on the main
		// looper, and then its global layout listeners run.
		private void WindowResized()
		{
			servedView.RequestLayout();
		}
	}
}
