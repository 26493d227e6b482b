// Stand-in for Mono.Android's Android.Widget.Orientation: the direction a linear layout stacks its children.
namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1
	}
}
