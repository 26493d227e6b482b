// Stand-in for Mono.Android's Android.Graphics.BitmapFactory: decodes PNG/JPEG files, bytes, streams and the app's drawables with SkiaSharp.
using System.IO;
using Android.Content.Res;
using SkiaSharp;

namespace Android.Graphics
{
	public partial class BitmapFactory : Java.Lang.Object
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			// Drawables here have no density folders, so they are always decoded at their own size.
			public bool InScaled { get; set; } = true;
			public int InDensity { get; set; }
			public int InTargetDensity { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		public static Bitmap DecodeResource(Resources res, int id, Options opts)
		{
			string path = res.GetPath(id);
			return path == null ? null : DecodeFile(path, opts);
		}

		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			if (!File.Exists(pathName))
				return null;
			using (SKData data = SKData.Create(pathName))
				return Decode(data, opts);
		}

		public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
		{
			using (SKData skData = SKData.CreateCopy(new System.ReadOnlySpan<byte>(data, offset, length)))
				return Decode(skData, opts);
		}

		public static Bitmap DecodeStream(Stream stream)
		{
			using (SKData data = SKData.Create(stream))
				return Decode(data, null);
		}

		/// <summary>
		/// Null when the data is no image, and always for a bounds-only decode, which just fills OutWidth/OutHeight.
		/// </summary>
		private static Bitmap Decode(SKData data, Options opts)
		{
			using (SKCodec codec = data == null ? null : SKCodec.Create(data))
			{
				if (codec == null)
					return null;
				if (opts != null)
				{
					opts.OutWidth = codec.Info.Width;
					opts.OutHeight = codec.Info.Height;
					if (opts.InJustDecodeBounds)
						return null;
				}
				SKBitmap bmp = SKBitmap.Decode(codec, Bitmap.Info(codec.Info.Width, codec.Info.Height));
				return bmp == null ? null : new Bitmap(bmp);
			}
		}
	}
}
