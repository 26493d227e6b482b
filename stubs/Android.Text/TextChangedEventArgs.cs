// Stand-in for Mono.Android's Android.Text.TextChangedEventArgs: a widget's text after a change.
using System;
using System.Collections.Generic;

namespace Android.Text
{
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text)
		{
			Text = text;
		}

		public IEnumerable<char> Text { get; private set; }
	}
}
