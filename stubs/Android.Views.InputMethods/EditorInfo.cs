// Stand-in for Mono.Android's Android.Views.InputMethods.EditorInfo: what an editor tells the input method when a connection starts.
using Android.OS;
using Android.Text;

namespace Android.Views.InputMethods
{
	public class EditorInfo : Java.Lang.Object
	{
		public InputTypes InputType { get; set; }
		public ImeFlags ImeOptions { get; set; }
		public ImeAction ActionId { get; set; }
		public Java.Lang.ICharSequence Label { get; set; }
		public Java.Lang.ICharSequence HintText { get; set; }
		public int InitialSelStart { get; set; } = -1;
		public int InitialSelEnd { get; set; } = -1;
		public CapitalizationMode InitialCapsMode { get; set; }
		public Bundle Extras { get; set; }
	}
}
