// Stand-in for Xamarin OpenTK-1.0's OpenTK.Graphics.GLVersion: the GL ES version a game view asks for.
namespace OpenTK.Graphics
{
	public enum GLVersion
	{
		ES1 = 1,
		ES2 = 2,
		ES3 = 3
	}
}
