// Stand-in for Mono.Android's Android.Views.IViewParent: what holds a view (a ViewGroup here).
using Android.Runtime;

namespace Android.Views
{
	public interface IViewParent : IJavaObject
	{
	}
}
