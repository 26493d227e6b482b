using System.Drawing;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// A rectangle of an atlas texture. The texture coordinates are worked out from the atlas's
	/// current size, so they follow the atlas when it grows.
	/// </summary>
	public class FNImageAtlasRegion
	{
		public FNImageAtlasRegion(IFNImageAtlas atlas, Rectangle frame)
		{
			Atlas = atlas;
			Frame = frame;
		}

		public IFNImageAtlas Atlas { get; }

		/// <summary>
		/// The region in atlas pixels.
		/// </summary>
		public Rectangle Frame { get; }

		public int Width { get { return Frame.Width; } }
		public int Height { get { return Frame.Height; } }

		/// <summary>
		/// Texture coordinate of the top-left corner (0..1).
		/// </summary>
		public PointF TopLeft
		{
			get { return TexCoord(Frame.Left, Frame.Top); }
		}

		/// <summary>
		/// Texture coordinate of the bottom-right corner (0..1).
		/// </summary>
		public PointF BottomRight
		{
			get { return TexCoord(Frame.Right, Frame.Bottom); }
		}

		PointF TexCoord(int x, int y)
		{
			Size size = Atlas.Size;
			return (size.Width == 0 || size.Height == 0) ? PointF.Empty : new PointF((float)x / size.Width, (float)y / size.Height);
		}
	}
}
