// Stand-in for Mono.Android's Android.Graphics.Color: an ARGB colour value.
namespace Android.Graphics
{
	public partial struct Color
	{
		private readonly int argb;

		public Color(int argb)
		{
			this.argb = argb;
		}

		public static Color Transparent
		{
			get { return new Color(0); }
		}

		public int ToArgb()
		{
			return argb;
		}
	}
}
