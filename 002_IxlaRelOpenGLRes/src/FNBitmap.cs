/*
 * Wraps an Android bitmap that is loaded from a drawable resource, filled with one colour, or
 * taken from an existing Bitmap. Resource-backed instances read only the image size when built and
 * decode pixels lazily through the Bitmap property. UnlockPixels and Dispose recycle
 * non-persistent pixels, so the next Bitmap access decodes the resource again. Save and ToBytes
 * encode as JPEG or PNG, FindMiddleColor samples and caches one pixel per inset value, and static
 * helpers read an image's size without decoding its pixels.
 */
using System;
using Android.Graphics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Bitmap = Android.Graphics.Bitmap;
using Color = System.Drawing.Color;

namespace IxlaRel.OpenGL.Res
{
	public class FNBitmap : FNBitmapBase
	{
		#region Constructors

		public FNBitmap(string id, bool preMultiplied = false)
		{
			name = id;
			// GetIdentifier looks up the lower-cased id among the app's drawable resources.
			resourceId = Android.App.Application.Context.Resources.GetIdentifier(id.ToLowerInvariant(), "drawable", Android.App.Application.Context.PackageName);
			this.preMultiplied = preMultiplied;

			BitmapFactory.Options opts = new BitmapFactory.Options();
			opts.InJustDecodeBounds = true;
			opts.InScaled = false;  // this prevents it from scaling our image based on the dpi of the device!
			// With InJustDecodeBounds set, DecodeResource only fills OutWidth and OutHeight and
			// returns null, so bitmap stays null until the Bitmap getter decodes it.
			bitmap = BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, resourceId, opts);
			size = new Size(opts.OutWidth, opts.OutHeight);
		}

		public FNBitmap(Size size, Color color, string name = null)
		{
			// persist stops Dispose and UnlockPixels from recycling this generated bitmap, which
			// has no resource to rebuild it from.
			persist = true;
			this.size = size;
			this.name = string.IsNullOrEmpty(name) ? Guid.NewGuid().ToString() : name;
			bitmap = Bitmap.CreateBitmap(size.Width, size.Height, Bitmap.Config.Argb8888);
			bitmap.EraseColor(color.ToArgb());
		}

		public FNBitmap(Bitmap bitmap, string name = null) : base(bitmap, name) { }

		#endregion


		#region Disposing

		protected override void Dispose(bool disposing)
		{
			// Only non-persistent bitmaps are recycled, and only on an explicit dispose, not from
			// a finalizer.
			if (disposing && !persist && bitmap != null)
				bitmap.Recycle();
			base.Dispose(disposing);
		}

		#endregion


		#region Properties

		/// <summary>
		/// -1 marks a bitmap with no drawable resource behind it, so the Bitmap getter never tries
		/// to decode one for it.
		/// </summary>
		protected int resourceId = -1;


		public override Bitmap Bitmap
		{
			get
			{
				if (bitmap == null && resourceId != -1)
				{
					BitmapFactory.Options opts = new BitmapFactory.Options();
					opts.InScaled = false;  // this prevents it from scaling our image based on the dpi of the device!
					bitmap = BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, resourceId, opts);
				}
				return bitmap;
			}
		}

		#endregion


		#region Methods

		public override bool Save(string fileName, FNBitmapFormat format, double quality = 0.9)
		{
			// Quality is clamped to 0..1 and scaled to Android's 0..100 range, so 0.9 becomes 90;
			// PNG output is lossless and ignores it.
			if (quality < 0.0)
				quality = 0.0;
			else if (quality > 1.0)
				quality = 1.0;
			FileStream stream = new FileStream(fileName, FileMode.Create);
			try
			{
				Bitmap.CompressFormat fmt = (format == FNBitmapFormat.Jpeg) ? Bitmap.CompressFormat.Jpeg : Bitmap.CompressFormat.Png;
				return Bitmap.Compress(fmt, (int)(quality * 100.0), stream);
			}
			finally
			{
				stream.Close();
			}
		}

		public override byte[] ToBytes(FNBitmapFormat format, double quality = 0.9)
		{
			if (quality < 0.0)
				quality = 0.0;
			else if (quality > 1.0)
				quality = 1.0;
			MemoryStream stream = new MemoryStream();
			Bitmap.CompressFormat fmt = (format == FNBitmapFormat.Jpeg) ? Bitmap.CompressFormat.Jpeg : Bitmap.CompressFormat.Png;
			// A failed compress returns null instead of a partial byte array.
			if (Bitmap.Compress(fmt, (int)(quality * 100.0), stream))
			{
				byte[] result = stream.ToArray();
				stream.Close();
				return result;
			}
			stream.Close();
			return null;
		}

		public IntPtr LockPixels()
		{
			// Goes through the property, so a recycled resource bitmap is decoded again before it
			// is locked.
			Bitmap bmp = Bitmap;
			if (bmp == null)
				return IntPtr.Zero;
			return bmp.LockPixels();
		}

		/// <summary>
		/// Besides unlocking, this frees the pixels of a non-persistent bitmap and clears the
		/// field, so the next Bitmap access decodes from the resource again.
		/// </summary>
		public void UnlockPixels()
		{
			if (bitmap != null)
			{
				bitmap.UnlockPixels();
				if (!persist)
				{
					bitmap.Recycle();
					bitmap.Dispose();
					bitmap = null;
				}
			}
		}

		public Color FindMiddleColor(FNRectangleInsets insets)
		{
			Color color = Color.Empty;
			if (middleColors.ContainsKey(insets))
				color = middleColors[insets];
			else
			{
				IntPtr pixels = LockPixels();
				if (IntPtr.Zero != pixels)
				{
					// Four bytes per pixel are read in memory order as R, G, B, A; e.g. Top 2,
					// Left 3 and Width 10 give offset (2*10+3)*4 = 92.
					int i = (insets.Top * Width + insets.Left) * 4;
					color = Color.FromArgb(Marshal.ReadByte(pixels, i + 3), Marshal.ReadByte(pixels, i), Marshal.ReadByte(pixels, i + 1), Marshal.ReadByte(pixels, i + 2));
					UnlockPixels();
				}
				// Color.Empty is cached too when no pixels could be locked, so that inset is not
				// sampled again.
				middleColors[insets] = color;
			}
			return color;
		}

		/// <summary>
		/// This overload is for callers that already hold locked pixels, and it avoids a lock and
		/// unlock on every call; unlike the other overload, a zero pointer returns Color.Empty
		/// without caching it.
		/// </summary>
		public Color FindMiddleColor(FNRectangleInsets insets, IntPtr pixels)
		{
			Color color = Color.Empty;
			if (middleColors.ContainsKey(insets))
				color = middleColors[insets];
			else if (IntPtr.Zero != pixels)
			{
				int i = (insets.Top * Width + insets.Left) * 4;
				color = Color.FromArgb(Marshal.ReadByte(pixels, i + 3), Marshal.ReadByte(pixels, i), Marshal.ReadByte(pixels, i + 1), Marshal.ReadByte(pixels, i + 2));
				middleColors[insets] = color;
			}
			return color;
		}

		public static implicit operator Bitmap(FNBitmap fnBmp)
		{
			if (null == fnBmp)
				return null;
			return fnBmp.Bitmap;
		}

		public static implicit operator FNBitmap(Bitmap bmp)
		{
			if (bmp == null)
				return null;
			return new FNBitmap(bmp);
		}

		public static Size GetDimensions(string fileName)
		{
			BitmapFactory.Options opts = new BitmapFactory.Options();
			opts.InJustDecodeBounds = true;
			BitmapFactory.DecodeFile(fileName, opts);
			// When both densities are zero the division gives NaN and the raw size is kept;
			// otherwise, e.g. 100 px at 480/160 density becomes (int)(3*100+0.5) = 300.
			float scale = (float)opts.InTargetDensity / opts.InDensity;
			return new Size(
				float.IsNaN(scale) ? opts.OutWidth : (int)(scale * opts.OutWidth + 0.5),
				float.IsNaN(scale) ? opts.OutHeight : (int)(scale * opts.OutHeight + 0.5));
		}

		public static Size GetDimensions(byte[] image)
		{
			BitmapFactory.Options opts = new BitmapFactory.Options();
			opts.InJustDecodeBounds = true;
			BitmapFactory.DecodeByteArray(image, 0, image.Length, opts);
			float scale = (float)opts.InTargetDensity / opts.InDensity;
			return new Size(
				float.IsNaN(scale) ? opts.OutWidth : (int)(scale * opts.OutWidth + 0.5),
				float.IsNaN(scale) ? opts.OutHeight : (int)(scale * opts.OutHeight + 0.5));
		}

		#endregion
	}
}
