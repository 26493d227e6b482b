using System;
using System.Drawing;
using System.IO;
using IxlaRel.OpenGL.Res;
using Xunit;

namespace Tests.Res
{
	public class FNBitmapTests
	{
		// Shows whether a drawable's pixels are decoded at the moment.
		private class DrawableBitmap : FNBitmap
		{
			public DrawableBitmap(string id) : base(id) { }
			public bool Decoded { get { return bitmap != null; } }
		}

		[Fact]
		public void MiddleColorIsThePixelAtTheInsetsCorner()
		{
			// fn_test.png is 5x3, blue with a red pixel at (2, 1).
			DrawableBitmap image = new DrawableBitmap("fn_test");
			Assert.Equal((new Size(5, 3), false), (image.Size, image.Decoded));
			Assert.Equal(Color.FromArgb(255, 255, 0, 0), image.FindMiddleColor(new FNRectangleInsets(image.Size)));
			// A drawable's pixels are freed after use and decoded again when needed.
			Assert.False(image.Decoded);
			Assert.Equal(Color.FromArgb(255, 0, 0, 255), image.FindMiddleColor(new FNRectangleInsets(new Size(1, 1))));
		}

		[Fact]
		public void PaintedBitmapIsSavedAsPngAndJpeg()
		{
			Color color = Color.FromArgb(255, 10, 200, 30);
			FNBitmap image = new FNBitmap(new Size(6, 4), color);
			// Painted pixels survive the unlock in FindMiddleColor, so they can still be saved.
			Assert.Equal(color, image.FindMiddleColor(new FNRectangleInsets(image.Size)));

			string file = Path.GetTempFileName();
			try
			{
				Assert.True(image.Save(file, FNBitmapFormat.Png));
				Assert.Equal(image.Size, FNBitmap.GetDimensions(file));
				FNBitmap saved = new FNBitmap(Android.Graphics.BitmapFactory.DecodeFile(file, null));
				Assert.Equal(color, saved.FindMiddleColor(new FNRectangleInsets(saved.Size)));
			}
			finally
			{
				File.Delete(file);
			}

			byte[] jpeg = image.ToBytes(FNBitmapFormat.Jpeg, 2.0);
			Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg[..2]);
			Assert.Equal(image.Size, FNBitmap.GetDimensions(jpeg));
			// Quality is clamped to 0..1.
			Assert.Equal(jpeg, image.ToBytes(FNBitmapFormat.Jpeg, 1.0));
			Assert.Equal(image.ToBytes(FNBitmapFormat.Jpeg, -1.0), image.ToBytes(FNBitmapFormat.Jpeg, 0.0));
			Assert.NotEqual(jpeg, image.ToBytes(FNBitmapFormat.Jpeg, 0.0));
		}
	}
}
