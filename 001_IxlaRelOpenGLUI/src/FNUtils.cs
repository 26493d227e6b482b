using System;
using System.Drawing;
using System.Runtime.InteropServices;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Helpers shared by the controls: memory clearing, text measuring, label creation and title
	/// fitting.
	/// </summary>
	public static class FNUtils
	{
		public static unsafe void ZeroMemory(IntPtr ptr, int count)
		{
			NativeMemory.Clear((void*)ptr, (nuint)count);
		}

		/// <summary>
		/// Pen width of count glyphs from start, with kerning between them, plus padding.
		/// </summary>
		public static float GetTextWidth(FNFontGlyphList glyphs, int start, int count, int padding)
		{
			float width = padding;
			FNFontGlyph prev = null;
			for (int i = start; i < start + count && i < glyphs.Count; i++)
			{
				FNFontGlyph glyph = glyphs[i];
				width += glyph.advance.Width + (prev != null ? glyph.GetKerning(prev.unicode) : 0);
				prev = glyph;
			}
			return width;
		}

		public static FNLabel CreateLabel(FNCanvas canvas, string name, FNTextAutoSize autoSize, bool bold)
		{
			return CreateLabel(canvas, name, "", FNFont.DefaultFontSize, autoSize, bold, false, false);
		}

		public static FNLabel CreateLabel(FNCanvas canvas, string name, string text, bool bold)
		{
			return CreateLabel(canvas, name, text, FNFont.DefaultFontSize, FNTextAutoSize.WidthHeight, bold, false, false);
		}

		public static FNLabel CreateLabel(FNCanvas canvas, string name, string text, float fontSize, bool bold)
		{
			return CreateLabel(canvas, name, text, fontSize, FNTextAutoSize.WidthHeight, bold, false, false);
		}

		/// <summary>
		/// A label with the canvas font of the given size and style, sized as autoSize says.
		/// </summary>
		public static FNLabel CreateLabel(FNCanvas canvas, string name, string text, float fontSize, FNTextAutoSize autoSize, bool bold, bool underline, bool strikeThrough)
		{
			FNLabel label = new FNLabel(canvas, name, text);
			label.Font = canvas.GetFont(fontSize, bold, underline, strikeThrough);
			label.AutoSize = autoSize;
			return label;
		}

		/// <summary>
		/// The title font for an area of the given size less padding on each side: the font size is
		/// lowered one pixel at a time, down to the small font size, until the title fits; if it
		/// still does not fit the title is cut and ends with an ellipsis.
		/// </summary>
		public static FNFont GetTitleFont(FNCanvas canvas, ref string title, float fontSize, Size size, int padding)
		{
			title = title ?? "";
			int maxWidth = size.Width - padding * 2;
			int maxHeight = size.Height - padding * 2;
			float minSize = Math.Min(fontSize, FNFont.DefaultSmallFontSize);
			FNFont font = canvas.GetTitleFont(fontSize);
			while (fontSize - 1 >= minSize && (font.StringSize(title).Width > maxWidth || font.Height > maxHeight))
			{
				canvas.UnloadFont(font);
				fontSize -= 1;
				font = canvas.GetTitleFont(fontSize);
			}

			if (font.StringSize(title).Width > maxWidth)
			{
				string text = title;
				while (text.Length > 1 && font.StringSize(text + FNRes.Str.Ellipsis).Width > maxWidth)
					text = text.Substring(0, text.Length - 1);
				title = text.TrimEnd() + FNRes.Str.Ellipsis;
			}
			return font;
		}
	}
}
