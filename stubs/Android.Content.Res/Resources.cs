// Stand-in for Mono.Android's Android.Content.Res.Resources: the app's resources (drawables) and display metrics.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Util;

namespace Android.Content.Res
{
	public partial class Resources : Java.Lang.Object
	{
		// Ids are handed out in lookup order from the range Android's build gives app resources.
		private const int FirstId = 0x7f020000;
		private readonly List<string> paths = new List<string>();
		private readonly DisplayMetrics displayMetrics = new DisplayMetrics();

		public virtual DisplayMetrics DisplayMetrics
		{
			get { return displayMetrics; }
		}

		/// <summary>
		/// Finds Resources/&lt;defType&gt;/&lt;name&gt;.png or .jpg in the app's folder; 0 when there is none.
		/// </summary>
		public virtual int GetIdentifier(string name, string defType, string defPackage)
		{
			foreach (string ext in new[] { ".png", ".jpg" })
			{
				string path = Path.Combine(AppContext.BaseDirectory, "Resources", defType, name + ext);
				if (File.Exists(path))
				{
					lock (paths)
					{
						int index = paths.IndexOf(path);
						if (index < 0)
						{
							index = paths.Count;
							paths.Add(path);
						}
						return FirstId + index;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// The file behind an id from GetIdentifier, or null.
		/// </summary>
		internal string GetPath(int id)
		{
			lock (paths)
				return id >= FirstId && id - FirstId < paths.Count ? paths[id - FirstId] : null;
		}
	}
}
