// Stand-in for Mono.Android's Android.Text.IEditableExtensions: the string forms of IEditable's edits.
namespace Android.Text
{
	public static class IEditableExtensions
	{
		public static IEditable Insert(this IEditable self, int where, string text)
		{
			return self.Insert(where, new Java.Lang.String(text));
		}

		public static IEditable Replace(this IEditable self, int st, int en, string source)
		{
			return self.Replace(st, en, new Java.Lang.String(source));
		}
	}
}
