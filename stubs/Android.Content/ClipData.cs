// Stand-in for Mono.Android's Android.Content.ClipData: a clip of plain-text items.
using System.Collections.Generic;

namespace Android.Content
{
	public class ClipData : Java.Lang.Object
	{
		public class Item : Java.Lang.Object
		{
			public Item(string text)
			{
				Text = text;
			}

			public string Text { get; private set; }

			/// <summary>
			/// The item as text ("" when it has none); plain text has no style to keep.
			/// </summary>
			public string CoerceToStyledText(Context context)
			{
				return Text ?? "";
			}
		}

		private readonly List<Item> items = new List<Item>();

		private ClipData(Item item)
		{
			items.Add(item);
		}

		public int ItemCount { get { return items.Count; } }

		public Item GetItemAt(int index)
		{
			return items[index];
		}

		/// <summary>
		/// A clip of one text item; the label (for showing the clip to the user) is not kept, as nothing shows it here.
		/// </summary>
		public static ClipData NewPlainText(string label, string text)
		{
			return new ClipData(new Item(text));
		}
	}
}
