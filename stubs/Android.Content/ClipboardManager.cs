// Stand-in for Mono.Android's Android.Content.ClipboardManager: the device clipboard, one clip shared by the whole app.
namespace Android.Content
{
	public partial class ClipboardManager : Android.Text.ClipboardManager
	{
		internal ClipboardManager()
		{
		}

		public virtual ClipData PrimaryClip { get; set; }
	}
}
