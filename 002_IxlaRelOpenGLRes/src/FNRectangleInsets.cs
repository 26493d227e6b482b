using System;
using System.Drawing;

namespace IxlaRel.OpenGL.Res
{
	/// <summary>
	/// Insets of a stretchable image: the borders on each side keep their shape, the rest stretches.
	/// </summary>
	public struct FNRectangleInsets : IEquatable<FNRectangleInsets>
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		/// <summary>
		/// Insets that leave only the image's middle pixel to stretch, so a 9x5 image gets Left=Right=4
		/// and Top=Bottom=2; the pixel at (Left, Top) is the middle one.
		/// </summary>
		public FNRectangleInsets(Size size)
		{
			Left = (size.Width - 1) / 2;
			Top = (size.Height - 1) / 2;
			Right = size.Width - 1 - Left;
			Bottom = size.Height - 1 - Top;
		}

		public bool IsEmpty
		{
			get { return Left == 0 && Top == 0 && Right == 0 && Bottom == 0; }
		}

		public bool Equals(FNRectangleInsets other)
		{
			return Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom;
		}

		public override bool Equals(object obj)
		{
			return obj is FNRectangleInsets other && Equals(other);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(Left, Top, Right, Bottom);
		}
	}
}
