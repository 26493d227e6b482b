// Stand-in for parts of Mono.Android that the library's files import or alias but call nothing of: one type each,
// so that the namespaces exist.
namespace Android.Content
{
	public class Intent : Java.Lang.Object
	{
	}
}

namespace Android.Net
{
	public abstract class Uri : Java.Lang.Object
	{
	}
}

namespace Android.Opengl
{
	public class GLES20
	{
	}
}

namespace Java.Nio
{
	public abstract class Buffer : Java.Lang.Object
	{
	}
}

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
	}
}

namespace Javax.Microedition.Khronos.Opengles
{
	public interface IGL
	{
	}
}
