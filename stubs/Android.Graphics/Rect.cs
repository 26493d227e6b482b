// Stand-in for Mono.Android's Android.Graphics.Rect: an integer rectangle.
namespace Android.Graphics
{
	public partial class Rect : Java.Lang.Object
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public Rect()
		{
		}

		public Rect(int left, int top, int right, int bottom)
		{
			Set(left, top, right, bottom);
		}

		public void Set(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public int Width() { return Right - Left; }
		public int Height() { return Bottom - Top; }
	}
}
