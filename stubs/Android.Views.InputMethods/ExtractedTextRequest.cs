// Stand-in for Mono.Android's Android.Views.InputMethods.ExtractedTextRequest: the input method's request for extracted text.
namespace Android.Views.InputMethods
{
	public class ExtractedTextRequest : Java.Lang.Object
	{
		public GetTextFlags Flags { get; set; }
		/// <summary>Handed back with each update of the extracted text.</summary>
		public int Token { get; set; }
	}
}
