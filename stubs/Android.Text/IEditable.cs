// Stand-in for Mono.Android's Android.Text.IEditable: text with spans whose characters can be changed.
namespace Android.Text
{
	public interface IEditable : IGetChars, ISpannable, Java.Lang.IAppendable
	{
		IEditable Replace(int st, int en, Java.Lang.ICharSequence text);
		IEditable Insert(int where, Java.Lang.ICharSequence text);
		IEditable Delete(int st, int en);
		new IEditable Append(Java.Lang.ICharSequence text);
		void Clear();
	}
}
