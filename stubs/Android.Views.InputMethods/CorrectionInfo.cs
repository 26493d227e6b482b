// Stand-in for Mono.Android's Android.Views.InputMethods.CorrectionInfo: an autocorrection the input method made.
namespace Android.Views.InputMethods
{
	public class CorrectionInfo : Java.Lang.Object
	{
	}
}
