// Stand-in for Mono.Android's Android.App.Application: the running app, whose context the library reads.
namespace Android.App
{
	public partial class Application : Android.Content.ContextWrapper
	{
		// Made when the type is first used, like the app object Android makes before any activity.
		private static readonly Application instance = new Application();

		public static Android.Content.Context Context
		{
			get { return instance; }
		}
	}
}
