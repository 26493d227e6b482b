// Stand-in for Mono.Android's Android.Text.IGetChars: a character sequence that copies ranges out.
namespace Android.Text
{
	public interface IGetChars : Java.Lang.ICharSequence
	{
		void GetChars(int start, int end, char[] dest, int destoff);
	}
}
