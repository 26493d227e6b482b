// Stand-in for Mono.Android's Android.Text.ITextWatcher: told before and after the text it is attached to changes.
namespace Android.Text
{
	public interface ITextWatcher : INoCopySpan
	{
		void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
		void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
		void AfterTextChanged(IEditable s);
	}
}
