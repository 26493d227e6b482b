using System;
using System.IO;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Util;
using IxlaRel.OpenGL.UI;
using OpenTK.Platform.Android;
using ES20 = OpenTK.Graphics.ES20;

namespace Example
{
	/// <summary>
	/// The launcher: the few lines that play Android's part (the device's display, the main looper, the
	/// activity's lifecycle). `--screenshot FILE` writes the canvas to a PNG once it has drawn, then quits.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			string screenshot = args.Length == 2 && args[0] == "--screenshot" ? args[1] : null;

			DisplayMetrics metrics = Application.Context.Resources.DisplayMetrics;
			metrics.WidthPixels = 640;
			metrics.HeightPixels = 480;

			Looper.PrepareMainLooper();
			AndroidGameView.WindowVisible = true;
			var activity = new MainActivity();
			if (screenshot != null)
				FNCanvas.CanvasReady += (s, e) => new Handler(Looper.MainLooper).PostDelayed(() =>
				{
					SaveScreenshot(activity.Canvas, screenshot);
					activity.Finish();
				}, 1000);
			activity.PerformCreate(null);
			activity.PerformResume();
			Looper.Loop();
			activity.PerformPause();
			activity.PerformDestroy();
		}

		/// <summary>
		/// Draws the canvas and reads the frame back from GL and writes it as a PNG.
		/// </summary>
		public static void SaveScreenshot(FNCanvas canvas, string fileName)
		{
			int width = canvas.Width, height = canvas.Height;
			byte[] pixels = new byte[width * height * 4];
			// A forced draw leaves the frame in the buffer that is read back.
			canvas.Draw(true);
			canvas.MakeCurrent();
			ES20.GL.ReadPixels(0, 0, width, height, ES20.PixelFormat.Rgba, ES20.PixelType.UnsignedByte, pixels);
			Bitmap bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
			IntPtr target = bitmap.LockPixels();
			// GL rows run bottom-up.
			for (int y = 0; y < height; y++)
				System.Runtime.InteropServices.Marshal.Copy(pixels, (height - 1 - y) * width * 4, target + y * width * 4, width * 4);
			bitmap.UnlockPixels();
			using (var stream = File.Create(fileName))
				bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
		}
	}
}
