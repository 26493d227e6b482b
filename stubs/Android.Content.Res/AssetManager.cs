// Stand-in for Mono.Android's Android.Content.Res.AssetManager: the app's Assets folder.
using System;
using System.IO;

namespace Android.Content.Res
{
	public partial class AssetManager : Java.Lang.Object
	{
		/// <summary>
		/// Opens Assets/&lt;fileName&gt; in the app's folder; throws FileNotFoundException when it is missing.
		/// </summary>
		public Stream Open(string fileName)
		{
			return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
		}
	}
}
