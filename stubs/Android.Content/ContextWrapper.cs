// Stand-in for Mono.Android's Android.Content.ContextWrapper: a context of the one app, sharing its resources and assets.
using System.Reflection;
using Android.Content.Res;

namespace Android.Content
{
	public partial class ContextWrapper : Context
	{
		// One app: every context sees the same resources, assets and package.
		private static readonly Resources resources = new Resources();
		private static readonly AssetManager assets = new AssetManager();
		private static readonly string packageName = Assembly.GetEntryAssembly()?.GetName().Name ?? "app";

		public override Resources Resources
		{
			get { return resources; }
		}

		public override AssetManager Assets
		{
			get { return assets; }
		}

		public override string PackageName
		{
			get { return packageName; }
		}
	}
}
