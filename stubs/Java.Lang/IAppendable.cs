// Stand-in for Mono.Android's Java.Lang.IAppendable: something characters can be added to.
namespace Java.Lang
{
	public interface IAppendable
	{
		IAppendable Append(ICharSequence csq);
	}
}
