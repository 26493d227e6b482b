// Stand-in for Mono.Android's Android.Content.Res.Resources: the app's resources (drawables) and display metrics.
namespace Android.Content.Res
{
	public partial class Resources : Java.Lang.Object
	{
	}
}
