using System.Drawing;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Label on a FNMenuItem.  Allows the string to have an underlined character indicating a quick access key on a menu item.
	/// </summary>
	public class FNMenuLabel : FNLabel
	{
		protected string fullText;
		protected char quickAccessChar;
		protected FNRectangle underline;
		protected int quickAccessCharIndex = -1;

		public static int DefaultUnderlineWidth = FNCanvas.Scale(1);

		/// <summary>
		/// Initializes an instance of FNMenuLabel.
		/// </summary>
		/// <param name="canvas">OpenGL canvas on which to draw FNMenuLabel.</param>
		/// <param name="name">Name for this FNMenuLabel instance.</param>
		/// <param name="text">Text to display.</param>
		public FNMenuLabel(FNCanvas canvas, string name, string text = null)
			: base(canvas, name, text)
		{
			// Configure the label
			Font = canvas.GetFont(FNFont.DefaultFontSize, false, false, false, true);
			// Starts with the popup text color; menu bars override it through
			// FNMenuItem.TextColor.
			TextColor = FNMenu.DefaultPopupTextColor;
			AutoSize = FNTextAutoSize.WidthHeight;
		}

		/// <summary>
		/// Refreshes the FNMenuLabel.
		/// </summary>
		public override void Refresh(bool force = false)
		{
			if (needsRefresh || force)
			{
				// Layout the underline if it exists
				if (underline != null && Width > 0)
				{
					// Refresh blocks
					blocks.Refresh(force);

					// Set the underline color
					underline.Color = Enabled ? TextColor : DisabledTextColor;

					// Layout the underline
					int charIndex = quickAccessCharIndex;
					int lineIndex;
					foreach (FNTextBlock block in blocks)
					{
						// quickAccessCharIndex is an index into the whole text, so it is reduced
						// by each block's length until it falls inside one.
						if (charIndex < block.Text.Length)
						{
							// GetIndexLine turns charIndex into a position within the returned
							// line.
							lineIndex = block.GetIndexLine(ref charIndex);
							Rectangle frame = block.GetFrame(lineIndex, charIndex);
							underline.Frame = new Rectangle(frame.X, frame.Bottom - DefaultUnderlineWidth, frame.Width, DefaultUnderlineWidth);
							break;
						}
						charIndex -= block.Text.Length;
					}
				}

				base.Refresh(force);
			}
		}

		/// <summary>
		/// Draws the FNMenuLabel.
		/// </summary>
		/// <param name="drawState">State of the drawing.</param>
		public override void DrawOver(FNDrawState drawState)
		{
			base.DrawOver(drawState);
			if (underline != null)
				underline.Draw(canvas.ModelViewMatrix);
		}

		/// <summary>
		/// Gets and sets the menu's text.
		/// </summary>
		/// <value>Text for the menu item' label.</value>
		public override string Text
		{
			set
			{
				string newFullText = value ?? "";
				if (newFullText != fullText)
				{
					fullText = newFullText;
					// Only the first '&' marks the quick access letter; "&File" shows "File" with
					// index 0.
					quickAccessCharIndex = fullText.IndexOf("&");
					quickAccessChar = (char)0;
					if (underline != null)
					{
						underline.Dispose();
						underline = null;
					}
					if (quickAccessCharIndex != -1 && quickAccessCharIndex + 1 < fullText.Length)
					{
						quickAccessChar = char.ToUpper(fullText[quickAccessCharIndex + 1]);
						underline = new FNRectangle(0, TextColor);
					}
					// The '&' is dropped from the shown text, so the index now points at the
					// letter that followed it.
					base.Text = (quickAccessCharIndex != -1) ? fullText.Substring(0, quickAccessCharIndex) + fullText.Substring(quickAccessCharIndex+1) : fullText;
					SetNeedsRefresh();
				}
			}

			get { return base.Text; }
		}

		/// <summary>
		/// Gets the quick access character (if there is one in the label).
		/// </summary>
		public char QuickAccessChar
		{
			get { return quickAccessChar; }
		}
	}
}
