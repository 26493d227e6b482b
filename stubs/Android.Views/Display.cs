// Stand-in for Mono.Android's Android.Views.Display: the device's screen, refreshed at 60 Hz.
namespace Android.Views
{
	public class Display : Java.Lang.Object
	{
		internal Display()
		{
		}

		public float RefreshRate
		{
			get { return 60f; }
		}
	}
}
