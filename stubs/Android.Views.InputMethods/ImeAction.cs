// Stand-in for Mono.Android's Android.Views.InputMethods.ImeAction: the action an editor's Enter key performs.
namespace Android.Views.InputMethods
{
	public enum ImeAction
	{
		Next = 5,
		Done = 6
	}
}
