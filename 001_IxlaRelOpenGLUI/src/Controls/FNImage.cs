using System;
using System.Drawing;
using OpenTK.Graphics.ES20;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Shows a bitmap through a texture shared by the bitmap's name. With Insets the image is drawn
	/// as a stretchable image over the whole frame: the inset borders keep their size, the part
	/// between them stretches. Without insets it is drawn at its own size, centred in the frame
	/// (Fill zooms it to cover the frame), or stretched over the frame when made with stretch.
	/// </summary>
	public class FNImage : FNControl
	{
		protected FNBitmap image;
		protected FNRectangleInsets insets;
		protected bool stretch;
		protected FNTexture texture;
		protected FNArrays arrays = FNArrays.Create(FNShader.ImageShader);

		/// <param name="canvas">The canvas to draw on.</param>
		/// <param name="name">Name of the control.</param>
		/// <param name="image">The bitmap; the control takes its size.</param>
		/// <param name="stretch">Draw the image stretched over the frame instead of at its own size.</param>
		public FNImage(FNCanvas canvas, string name, FNBitmap image = null, bool stretch = false) : base(canvas, name)
		{
			this.image = image;
			this.stretch = stretch;
			touchEnabled = false;
			if (image != null)
				Size = image.Size;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ReleaseTexture();
				arrays?.Dispose();
			}
			arrays = null;
			image = null;
			base.Dispose(disposing);
		}

		public virtual FNBitmap Image
		{
			get { return image; }
			set
			{
				if (value != image)
				{
					ReleaseTexture();
					image = value;
					SetNeedsRefresh();
				}
			}
		}

		public virtual FNRectangleInsets Insets
		{
			get { return insets; }
			set
			{
				if (!value.Equals(insets))
				{
					insets = value;
					SetNeedsRefresh();
				}
			}
		}

		/// <summary>
		/// Zooms the image, drawn at its own size, so that it covers the whole frame.
		/// </summary>
		public virtual void Fill()
		{
			if (image != null && image.Width > 0 && image.Height > 0)
				Zoom = Math.Max((float)Width / image.Width, (float)Height / image.Height);
		}

		public override void Refresh(bool force = false)
		{
			if ((needsRefresh || force) && arrays != null)
			{
				arrays.Clear();
				if (image != null && image.Width > 0 && image.Height > 0)
				{
					Color color = Color.FromArgb((int)(alpha * 255), Color.White);
					if (!insets.IsEmpty)
						AddStretchableRects(color);
					else if (stretch)
						arrays.AddRect(0, 0, Width, Height, 0, 0, 1, 1, color);
					else
					{
						float x = (Width - image.Width) / 2, y = (Height - image.Height) / 2;
						arrays.AddRect(x, y, x + image.Width, y + image.Height, 0, 0, 1, 1, color);
					}
					// load before drawing: making a texture clears the current scissor area
					LoadTexture();
				}
				base.Refresh(force);
			}
		}

		/// <summary>
		/// Nine rects: corners at image size, edges stretched along one axis, the middle along both.
		/// The stretched part is sampled between the centres of its outer pixels, so a one-pixel
		/// middle gives a flat colour.
		/// </summary>
		void AddStretchableRects(Color color)
		{
			float[] xs = Stops(Width, insets.Left, insets.Right);
			float[] ys = Stops(Height, insets.Top, insets.Bottom);
			float[] us = TexStops(image.Width, insets.Left, insets.Right);
			float[] vs = TexStops(image.Height, insets.Top, insets.Bottom);
			for (int j = 0; j < 3; j++)
				for (int i = 0; i < 3; i++)
					if (xs[i + 1] > xs[i] && ys[j + 1] > ys[j])
						arrays.AddRect(xs[i], ys[j], xs[i + 1], ys[j + 1], us[i], vs[j], us[i + 1], vs[j + 1], color);
		}

		static float[] Stops(int length, int start, int end)
		{
			// borders that don't fit are shrunk in proportion
			if (start + end > length)
			{
				start = length * start / (start + end);
				end = length - start;
			}
			return new float[] { 0, start, length - end, length };
		}

		static float[] TexStops(int imageLength, int start, int end)
		{
			float middleStart = start, middleEnd = imageLength - end;
			if (middleEnd > middleStart)
			{
				middleStart += 0.5f;
				middleEnd -= 0.5f;
			}
			return new float[] { 0, middleStart / imageLength, middleEnd / imageLength, 1 };
		}

		public override void DrawUnder(FNDrawState drawState)
		{
			base.DrawUnder(drawState);
			if (arrays != null && LoadTexture())
			{
				GL.BindTexture(TextureTarget.Texture2D, texture.Id);
				arrays.Draw(canvas.ModelViewMatrix);
				GL.BindTexture(TextureTarget.Texture2D, 0);
			}
		}

		/// <summary>
		/// Makes sure the image's pixels are in the texture; also reloads them after the context
		/// was lost.
		/// </summary>
		protected bool LoadTexture()
		{
			if (image == null || image.Width == 0 || image.Height == 0)
				return false;
			if (texture == null)
				texture = FNTexture.Load(canvas, image.Name);
			if (!texture.Allocated)
				texture.Allocate(image.Size, 4);
			if (texture.Allocated && !texture.Loaded)
			{
				IntPtr pixels = image.LockPixels();
				if (pixels != IntPtr.Zero)
				{
					texture.LoadData(pixels, image.Size, false);
					image.UnlockPixels();
				}
			}
			return texture.Allocated && texture.Loaded;
		}

		protected void ReleaseTexture()
		{
			if (texture != null)
				FNTexture.Unload(texture);
			texture = null;
		}
	}
}
