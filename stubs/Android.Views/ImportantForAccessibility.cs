// Stand-in for Mono.Android's Android.Views.ImportantForAccessibility (real values).
namespace Android.Views
{
	public enum ImportantForAccessibility
	{
		Auto = 0,
		Yes = 1,
		No = 2,
		NoHideDescendants = 4
	}
}
