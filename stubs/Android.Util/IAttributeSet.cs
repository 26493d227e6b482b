// Stand-in for Mono.Android's Android.Util.IAttributeSet: layout XML attributes (no layout inflation here).
using Android.Runtime;

namespace Android.Util
{
	public interface IAttributeSet : IJavaObject
	{
	}
}
