/*
 * Android resource loader that records the device's display density when built, names the density
 * bucket, and reads images and files from drawable resources and from the Images and Files asset
 * folders. Image loads return FNBitmap wrappers that the base class caches by name.
 */
using Android.App;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using System;
using System.IO;
using System.Reflection;
using Path = System.IO.Path;

namespace IxlaRel.OpenGL.Res
{
	public class FNResLoader : FNResLoaderBase
	{
		#region Constructor

		public FNResLoader(string dllRoot, Assembly assembly, string prefix = null) : base(assembly, prefix)
		{
			Initialize();
		}

		public FNResLoader(Assembly assembly, string name, string prefix = null) : base(name, assembly, prefix)
		{
			Initialize();
		}

		/// <summary>
		/// Density is read once at construction, and dpi and scale start out equal to the real
		/// values.
		/// </summary>
		private void Initialize()
		{
			DisplayMetrics metrics = Application.Context.Resources.DisplayMetrics;
			realDpi = (int)metrics.DensityDpi;
			realScale = metrics.Density;
			dpi = realDpi;
			scale = realScale;
		}

		#endregion


		#region Properties

		/// <summary>
		/// Reads the current metrics rather than the stored dpi; a density outside the listed
		/// buckets yields the number itself, e.g. 420 gives "420".
		/// </summary>
		public override string DpiName
		{
			get
			{
				string name;
				DisplayMetrics metrics = Application.Context.Resources.DisplayMetrics;
				switch (metrics.DensityDpi)
				{
					case DisplayMetricsDensity.Low:			// 120
						name = "LDPI";
						break;
					case DisplayMetricsDensity.Medium:		// 160
						name = "MDPI";
						break;
					case DisplayMetricsDensity.High:		// 240
						name = "HDPI";
						break;
					case DisplayMetricsDensity.Xhigh:		// 320
						name = "XHDPI";
						break;
					case DisplayMetricsDensity.Xxhigh:		// 480
						name = "XXHDPI";
						break;
					case DisplayMetricsDensity.Xxxhigh:		// 640
						name = "XXXHDPI";
						break;
					case DisplayMetricsDensity.Tv:			// 213
						name = "TVDPI";
						break;
					case DisplayMetricsDensity.D400:		// 400
						name = "D400";
						break;
					case DisplayMetricsDensity.D560:		// 560
						name = "D560";
						break;
					default:
						name = ((int)metrics.DensityDpi).ToString();
						break;
				}
				return name;
			}
		}

		#endregion


		#region Methods

		public override FNBitmap GetImageInternal(string fileName, bool preMultiplied = false)
		{
			return new FNBitmap(fileName, preMultiplied);
		}

		/// <summary>
		/// Uses the same constructor as GetImageInternal, which already decodes with InScaled off,
		/// so both return the unscaled image.
		/// </summary>
		public override FNBitmap GetUnscaledImageInternal(string fileName)
		{
			return new FNBitmap(fileName);
		}

		private Stream OpenAsset(string fileName)
		{
			return Application.Context.Assets.Open(fileName);
		}

		/// <summary>
		/// The asset is copied into a MemoryStream rewound to position 0, so the caller gets a
		/// seekable stream that outlives the disposed asset stream.
		/// </summary>
		public override Stream GetAssetStream(string fileName)
		{
			using (Stream stream = OpenAsset(Path.Combine("Files", fileName)))
			{
				MemoryStream memStream = new MemoryStream();
				stream.CopyTo(memStream);
				memStream.Seek(0, SeekOrigin.Begin);
				return memStream;
			}
		}

		/// <summary>
		/// Reads the whole asset from the Files folder as text.
		/// </summary>
		public override string GetAssetFile(string fileName)
		{
			using (Stream stream = OpenAsset(Path.Combine("Files", fileName)))
			{
				using (StreamReader reader = new StreamReader(stream))
				{
					return reader.ReadToEnd();
				}
			}
		}

		public override FNBitmap GetAssetImageInternal(string fileName)
		{
			// Names without an extension default to PNG; the bitmap keeps the requested name,
			// the key its cache entry is found by.
			string path = Path.HasExtension(fileName) ? fileName : Path.ChangeExtension(fileName, "png");
			// Decoding finishes before the asset stream is closed, so the wrapper holds a fully
			// decoded bitmap.
			using (Stream stream = OpenAsset(Path.Combine("Images", path)))
				return new FNBitmap(BitmapFactory.DecodeStream(stream), fileName);
		}

		#endregion
	}
}
