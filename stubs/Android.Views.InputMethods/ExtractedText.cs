// Stand-in for Mono.Android's Android.Views.InputMethods.ExtractedText: an editor's text (or the changed part of it) and selection as sent to the input method.
namespace Android.Views.InputMethods
{
	public class ExtractedText : Java.Lang.Object
	{
		public Java.Lang.ICharSequence Text { get; set; }
		public int StartOffset { get; set; }
		public int PartialStartOffset { get; set; }
		public int PartialEndOffset { get; set; }
		public int SelectionStart { get; set; }
		public int SelectionEnd { get; set; }
		public ExtractedTextFlags Flags { get; set; }
	}
}
