using System;
using System.Drawing;
using OpenTK;
using OpenTK.Graphics.ES20;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// A filled rectangle, optionally with rounded corners (each its own radius) and a vertical
	/// gradient from the top color to the bottom color, drawn with the color shader. The geometry
	/// is rebuilt lazily after a change.
	/// </summary>
	public class FNRectangle : IDisposable
	{
		protected Rectangle frame;
		protected int topLeftRadius;
		protected int topRightRadius;
		protected int bottomRightRadius;
		protected int bottomLeftRadius;
		protected Color topColor;
		protected Color bottomColor;

		protected FNArrays rectArrays = FNArrays.Create(FNShader.ColorShader, BeginMode.Triangles, FNArrays.DefaultAllocationIncrement);

		protected bool needsRefresh = true;

		public FNRectangle(Rectangle frame, int cornerRadius, Color topColor, Color bottomColor)
		{
			this.frame = frame;
			topLeftRadius = topRightRadius = bottomRightRadius = bottomLeftRadius = cornerRadius;
			this.topColor = topColor;
			this.bottomColor = bottomColor;
		}

		public FNRectangle(Rectangle frame, int cornerRadius, Color color) : this(frame, cornerRadius, color, color)
		{
		}

		public FNRectangle(int cornerRadius, Color color) : this(Rectangle.Empty, cornerRadius, color, color)
		{
		}

		public void Dispose()
		{
			if (rectArrays != null)
				rectArrays.Dispose();
			rectArrays = null;
		}

		#region Properties

		public Rectangle Frame
		{
			get { return frame; }
			set { Set(ref frame, value); }
		}

		/// <summary>
		/// Reads the top-left radius; setting it rounds all four corners alike.
		/// </summary>
		public int CornerRadius
		{
			get { return topLeftRadius; }
			set { SetCornerRadii(value, value, value, value); }
		}

		public int TopLeftCornerRadius
		{
			get { return topLeftRadius; }
			set { Set(ref topLeftRadius, value); }
		}

		public int TopRightCornerRadius
		{
			get { return topRightRadius; }
			set { Set(ref topRightRadius, value); }
		}

		public int BottomRightCornerRadius
		{
			get { return bottomRightRadius; }
			set { Set(ref bottomRightRadius, value); }
		}

		public int BottomLeftCornerRadius
		{
			get { return bottomLeftRadius; }
			set { Set(ref bottomLeftRadius, value); }
		}

		public Color TopColor
		{
			get { return topColor; }
			set { Set(ref topColor, value); }
		}

		public Color BottomColor
		{
			get { return bottomColor; }
			set { Set(ref bottomColor, value); }
		}

		/// <summary>
		/// Reads the top color; setting it makes the rectangle one solid color.
		/// </summary>
		public Color Color
		{
			get { return topColor; }
			set
			{
				Set(ref topColor, value);
				Set(ref bottomColor, value);
			}
		}

		#endregion

		#region Methods

		public void SetCornerRadii(int topLeft, int topRight, int bottomRight, int bottomLeft)
		{
			Set(ref topLeftRadius, topLeft);
			Set(ref topRightRadius, topRight);
			Set(ref bottomRightRadius, bottomRight);
			Set(ref bottomLeftRadius, bottomLeft);
		}

		public void SetNeedsRefresh()
		{
			needsRefresh = true;
		}

		public void Refresh(bool force = false)
		{
			if ((needsRefresh || force) && rectArrays != null)
			{
				rectArrays.Clear();
				// Nothing is built for an empty or fully transparent rectangle.
				if (frame.Width > 0 && frame.Height > 0 && (topColor.A != 0 || bottomColor.A != 0))
				{
					// Radii larger than half the shorter side would overlap; they are capped there.
					int max = Math.Min(frame.Width, frame.Height) / 2;
					int[] radii = { Math.Min(topLeftRadius, max), Math.Min(topRightRadius, max), Math.Min(bottomRightRadius, max), Math.Min(bottomLeftRadius, max) };
					if (radii[0] <= 0 && radii[1] <= 0 && radii[2] <= 0 && radii[3] <= 0)
						rectArrays.AddRect(frame.Left, frame.Top, frame.Right, frame.Bottom, topColor, bottomColor);
					else
						AddRoundedRect(radii);
				}
				needsRefresh = false;
			}
		}

		public void Draw(Matrix4 modelViewMatrix)
		{
			Refresh();
			if (rectArrays != null && rectArrays.NumIndices > 0)
				rectArrays.Draw(modelViewMatrix);
		}

		/// <summary>
		/// A triangle fan from the center to the outline, which runs clockwise through the corner
		/// arcs from the top-left one. Vertex colors follow the gradient by height, so the
		/// interpolation across each triangle reproduces it exactly.
		/// </summary>
		private void AddRoundedRect(int[] radii)
		{
			uint center = AddPoint(frame.X + frame.Width / 2f, frame.Y + frame.Height / 2f);
			uint count = 0;
			for (int corner = 0; corner < 4; corner++)
			{
				int r = Math.Max(radii[corner], 0);
				float cx = (corner == 0 || corner == 3) ? frame.Left + r : frame.Right - r;
				float cy = (corner < 2) ? frame.Top + r : frame.Bottom - r;
				// about one segment per 2 pixels of radius, so the arcs stay smooth
				int segments = r == 0 ? 0 : Math.Min(Math.Max(r / 2, 2), 32);
				double start = Math.PI * (2 + corner) / 2;
				for (int i = 0; i <= segments; i++)
				{
					double angle = start + (Math.PI / 2) * (segments == 0 ? 0 : (double)i / segments);
					AddPoint(cx + r * (float)Math.Cos(angle), cy + r * (float)Math.Sin(angle));
					count++;
				}
			}
			for (uint i = 0; i < count; i++)
			{
				rectArrays.AddIndex(center);
				rectArrays.AddIndex(center + 1 + i);
				rectArrays.AddIndex(center + 1 + (i + 1) % count);
			}
		}

		private uint AddPoint(float x, float y)
		{
			float t = (y - frame.Y) / frame.Height;
			return rectArrays.AddVertex(x, y, Color.FromArgb(
				Mix(topColor.A, bottomColor.A, t), Mix(topColor.R, bottomColor.R, t), Mix(topColor.G, bottomColor.G, t), Mix(topColor.B, bottomColor.B, t)));
		}

		private static int Mix(byte from, byte to, float t)
		{
			return (int)Math.Round(from + (to - from) * t);
		}

		private void Set<T>(ref T field, T value)
		{
			if (!field.Equals(value))
			{
				field = value;
				needsRefresh = true;
			}
		}

		#endregion
	}
}
