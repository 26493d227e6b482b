// Stand-in for Mono.Android's Android.Graphics.Bitmap: an ARGB_8888 bitmap held by a SkiaSharp SKBitmap (RGBA bytes, pre-multiplied as on Android).
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
	public partial class Bitmap : Java.Lang.Object
	{
		private SKBitmap skBitmap;

		internal Bitmap(SKBitmap skBitmap)
		{
			this.skBitmap = skBitmap;
		}

		internal static SKImageInfo Info(int width, int height)
		{
			return new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
		}

		public int Width
		{
			// After Recycle skBitmap is null, so this throws, whereas Android's getWidth still
			// returns the width.
			get { return skBitmap.Width; }
		}

		public int Height
		{
			get { return skBitmap.Height; }
		}

		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			// The config argument is ignored, so every bitmap is premultiplied RGBA, whereas
			// Android allocates the requested config.
			SKBitmap bmp = new SKBitmap(Info(width, height));
			bmp.Erase(SKColors.Transparent);
			return new Bitmap(bmp);
		}

		public void EraseColor(int c)
		{
			skBitmap.Erase(new SKColor((uint)c));
		}

		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			if (quality < 0 || quality > 100)
				throw new ArgumentOutOfRangeException(nameof(quality), "quality must be 0..100");
			return skBitmap.Encode(stream, format.Format, quality);
		}

		/// <summary>
		/// The pixels as rows of R,G,B,A bytes; they stay put until Recycle.
		/// </summary>
		public IntPtr LockPixels()
		{
			return skBitmap.GetPixels();
		}

		public void UnlockPixels()
		{
		}

		public void Recycle()
		{
			skBitmap?.Dispose();
			skBitmap = null;
		}

		public sealed class Config : Java.Lang.Object
		{
			public static Config Argb8888 { get; } = new Config();

			private Config()
			{
			}
		}

		public sealed class CompressFormat : Java.Lang.Object
		{
			public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
			public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);

			internal readonly SKEncodedImageFormat Format;

			private CompressFormat(SKEncodedImageFormat format)
			{
				Format = format;
			}
		}
	}
}
