// Stand-in for Mono.Android's Android.Views.InputMethods.CompletionInfo: a completion an editor offered the input method.
namespace Android.Views.InputMethods
{
	public class CompletionInfo : Java.Lang.Object
	{
	}
}
