// Stand-in for Mono.Android's Android.Text.EditableFactory: makes the editable text objects.
namespace Android.Text
{
	public class EditableFactory : Java.Lang.Object
	{
		public static EditableFactory Instance { get; } = new EditableFactory();

		public virtual IEditable NewEditable(string source)
		{
			return new SpannableStringBuilder(source);
		}
	}
}
