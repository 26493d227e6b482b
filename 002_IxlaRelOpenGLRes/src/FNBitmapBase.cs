using System;
using System.Collections.Generic;
using System.Drawing;
using Bitmap = Android.Graphics.Bitmap;
using Color = System.Drawing.Color;

namespace IxlaRel.OpenGL.Res
{
	/// <summary>
	/// Platform-independent part of FNBitmap: the name and pre-multiplied flag that key the loader's
	/// image cache, the size known before the pixels are decoded, and the middle colours found per insets.
	/// </summary>
	public abstract class FNBitmapBase : IDisposable
	{
		#region Constructors

		protected FNBitmapBase()
		{
		}

		protected FNBitmapBase(Bitmap bitmap, string name = null)
		{
			// A wrapped bitmap has no resource to decode it again from, so it keeps its pixels; like a
			// painted one it gets a unique name when none is given, since textures are shared by name.
			persist = true;
			this.bitmap = bitmap;
			this.name = string.IsNullOrEmpty(name) ? Guid.NewGuid().ToString() : name;
			if (bitmap != null)
				size = new Size(bitmap.Width, bitmap.Height);
		}

		#endregion


		#region Disposing

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Subclasses free their platform bitmap here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}

		#endregion


		#region Properties

		protected string name;
		protected bool preMultiplied;
		protected bool persist;
		protected Bitmap bitmap;
		protected Size size;
		protected Dictionary<FNRectangleInsets, Color> middleColors = new Dictionary<FNRectangleInsets, Color>();

		public abstract Bitmap Bitmap { get; }

		public string Name
		{
			get { return name; }
		}

		public bool PreMultiplied
		{
			get { return preMultiplied; }
		}

		public Size Size
		{
			get { return size; }
		}

		public int Width
		{
			get { return size.Width; }
		}

		public int Height
		{
			get { return size.Height; }
		}

		#endregion


		#region Methods

		public abstract bool Save(string fileName, FNBitmapFormat format, double quality = 0.9);
		public abstract byte[] ToBytes(FNBitmapFormat format, double quality = 0.9);

		#endregion
	}
}
