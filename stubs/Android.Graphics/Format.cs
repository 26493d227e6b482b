// Stand-in for Mono.Android's Android.Graphics.Format: pixel formats of a GL surface.
namespace Android.Graphics
{
	public enum Format
	{
		Rgba8888 = 1
	}
}
