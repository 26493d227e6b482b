// Stand-in for Mono.Android's Android.Content.Res.AssetManager: the app's Assets folder.
namespace Android.Content.Res
{
	public partial class AssetManager : Java.Lang.Object
	{
	}
}
