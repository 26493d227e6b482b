// Stand-in for Mono.Android's Android.Views.MotionEventActions: touch actions (real values; the pointer index sits in bits 8-15).
namespace Android.Views
{
	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
		Outside = 4,
		PointerDown = 5,
		PointerUp = 6,
		Mask = 0xff,
		PointerIndexMask = 0xff00,
		PointerIndexShift = 8
	}
}
