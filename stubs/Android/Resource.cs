// Stand-in for Mono.Android's Android.Resource (android.R): the platform ids of the text context-menu commands.
namespace Android
{
	public partial class Resource
	{
		public partial class Id
		{
			public const int SelectAll = 16908319;
			public const int Cut = 16908320;
			public const int Copy = 16908321;
			public const int Paste = 16908322;
			public const int CopyUrl = 16908323;
			public const int SelectTextMode = 16908332;
		}
	}
}
