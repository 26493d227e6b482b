using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using IxlaRel.OpenGL.UI;
using IxlaRel.OpenGL.UI.Controls;
using Xunit;
using ES20 = OpenTK.Graphics.ES20;

namespace Tests.UI
{
	public class TextTests
	{
		[Fact]
		public void FontsMeasureKernAndGrowTheirAtlas()
		{
			App.Run(canvas =>
			{
				FNFont font = canvas.GetFont(30);
				Assert.Equal("Roboto-Regular", font.FaceName);
				Assert.InRange(font.Height, 25, 45);
				int i = font.StringSize("i").Width, iw = font.StringSize("iW").Width;
				Assert.True(i > 0 && iw > i && font.StringSize("iWW").Width > iw);
				// The same face with a 'kern' table kerning A-V by -256 units: -4 px at 32 px (2048 units a em).
				string kernedFace = KernedRoboto(-256);
				FNFont kerned = FNFont.Load(canvas, kernedFace, 32);
				File.Delete(kernedFace + ".ttf");
				FNFontGlyph a = kerned.GetGlyph('A'), v = kerned.GetGlyph('V');
				Assert.Equal(-4f, v.GetKerning('A'));
				Assert.Equal(0f, a.GetKerning('V'));
				Assert.Equal((int)Math.Ceiling(a.advance.Width + v.advance.Width - 4), kerned.StringSize("AV").Width);
				Assert.Equal((int)Math.Ceiling(a.advance.Width + v.advance.Width), kerned.StringSize("VA").Width);

				// A large font that is not preloaded starts on a small atlas page, which grows as glyphs come.
				FNFont big = canvas.GetFont(77, false, false, false, false);
				int resized = 0;
				big.AtlasResized += (s, e) => resized++;
				Assert.Equal(new Size(128, 128), big.Atlas.Size);
				var label = App.Add(new FNLabel(canvas, "big", "W") { Font = big, TextColor = Color.Black, BackgroundColor = Color.White }, new Rectangle(20, 60, 100, 90));
				Rectangle ink = Ink(label);
				Assert.InRange(ink.Width, 50, 80);
				big.StringSize("ABCDEFGHIJKLMNOPQRSTUVXYZabcdefghijklmnopqrstuvwxyz");
				Assert.True(resized > 0);
				Assert.Equal(512, big.Atlas.Size.Width);
				Assert.Equal(big.Atlas.Size, big.GetGlyph('z').region.Atlas.Size);
				// The label lays out again and its glyph is uploaded again into the grown page.
				Assert.Equal(ink, Ink(label));
				canvas.UnloadFont(big);
				canvas.UnloadFont(kerned);
			});
		}

		[Fact]
		public void LabelsAlignWrapAutoSizeAndShortenText()
		{
			App.Run(canvas =>
			{
				FNFont font = canvas.GetFont(30);
				var label = App.Add(new FNLabel(canvas, "label", "Hi") { Font = font, TextColor = Color.Black, BackgroundColor = Color.White }, new Rectangle(20, 60, 300, 60));
				Size hi = font.StringSize("Hi");
				var place = new Dictionary<FNTextAlignment, Point> { { FNTextAlignment.TopLeft, new Point(0, 0) },
					{ FNTextAlignment.MiddleCenter, new Point((300 - hi.Width) / 2, (60 - font.Height) / 2) }, { FNTextAlignment.BottomRight, new Point(300 - hi.Width, 60 - font.Height) } };
				foreach (var p in place)
				{
					label.Alignment = p.Key;
					Rectangle ink = Ink(label), block = label.Controls[0].Frame;
					Assert.Equal(new Rectangle(p.Value, new Size(hi.Width, font.Height)), block);
					Assert.True(block.Contains(ink) && ink.Width > hi.Width / 2, p.Key + ": " + ink);
				}

				// Word wrap in a label that takes the height of its lines.
				label.Alignment = FNTextAlignment.TopLeft;
				label.Wrap = FNWrapType.Word;
				label.AutoSize = FNTextAutoSize.Height;
				label.Text = "one two three four five six seven";
				var lines = (FNTextBlock)label.Controls[0];
				Assert.Equal(2, lines.NumLines);
				Assert.Equal("one two three four ", label.Text.Substring(0, lines.GetLineLength(0)));
				Assert.Equal(2 * font.Height, label.Height);
				Assert.True(Ink(label).Bottom > font.Height);

				// Lines split at line breaks into blocks one under another; the label fits them.
				label.Wrap = FNWrapType.None;
				label.AutoSize = FNTextAutoSize.WidthHeight;
				label.Text = "a\nbb\nccc";
				Assert.Equal("a\nbb\nccc", label.Text);
				Assert.Equal(3, label.Controls.Count);
				Assert.Equal(new Point(0, 2 * font.Height), label.Controls[2].Location);
				Assert.Equal(new Size(font.StringSize("ccc").Width, 3 * font.Height), label.Size);
				// A block list on its own stacks its blocks by their text's height.
				var list = new FNTextBlockList(canvas, new FNTextBlockParams(font)) { Text = "a\nbb" };
				Assert.Equal(new Point(0, font.Height), list[1].Location);
				list.Destroy();

				label.Text = "The quick brown fox jumps";
				Assert.Equal(font.StringSize(label.Text).Width, label.Width);
				label.ShortenTextWithEllipses(150);
				Assert.EndsWith("…", label.Text);
				Assert.StartsWith(label.Text.TrimEnd('…'), "The quick brown fox jumps");
				Assert.InRange(label.Width, 100, 150);
			});
		}

		[Fact]
		public void TextInputTakesImeTypingKeysAndClipboard()
		{
			RunTyping(canvas =>
			{
				var imm = InputMethodManager.FromContext(canvas.Context);
				var clipboard = (Android.Content.ClipboardManager)canvas.Context.GetSystemService(Context.ClipboardService);
				// Near the bottom of the display, where the keyboard would cover it.
				var input = App.Add(new FNTextInput(canvas, "input"), new Rectangle(20, 380, 300, 40));
				int changes = 0;
				input.ValueChanged += (s, e) => changes++;
				App.Tap(App.Center(input));
				Assert.True(input.HasFocus && input.Editing);
				Assert.Same(input, canvas.SoftInput.TextInput);
				Assert.True(imm.KeyboardShown);
				Assert.True(App.WaitFor(() => !canvas.Animating && canvas.RootControl.Y < 0));
				Assert.True(canvas.CanvasLocation(input).Y + input.Height <= App.Height - imm.KeyboardHeight);

				IInputConnection ic = canvas.OnCreateInputConnection(new EditorInfo());
				ic.CommitText(Str("Hello"), 1);
				Assert.Equal(("Hello", 1, 5), (input.Text, changes, input.CaretIndex));
				// The input method is told the selection after its edit.
				Assert.Equal((5, 5), (imm.SelectionStart, imm.SelectionEnd));
				ic.SetComposingText(Str("wo"), 1);
				ic.SetComposingText(Str(" world"), 1);
				Assert.Equal(("Hello world", 3), (input.Text, changes));
				Assert.Equal((11, 5, 11), (imm.SelectionEnd, imm.CandidatesStart, imm.CandidatesEnd));
				ic.FinishComposingText();
				Assert.Equal(-1, imm.CandidatesStart);
				ic.DeleteSurroundingText(1, 0);
				ic.SendKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Del));
				ic.SendKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Del));
				App.Key(Keycode.K);
				Assert.Equal(("Hello work", 6, 10), (input.Text, changes, input.CaretIndex));

				App.Key(Keycode.DpadLeft);
				App.Key(Keycode.DpadLeft);
				App.Key(Keycode.DpadRight);
				Assert.Equal((9, 9, 9), (input.CaretIndex, imm.SelectionStart, imm.SelectionEnd));

				ic.PerformContextMenuAction(Android.Resource.Id.SelectAll);
				Assert.Equal((0, 10, "Hello work"), (input.SelectStartIndex, input.SelectEndIndex, input.SelectedText));
				ic.PerformContextMenuAction(Android.Resource.Id.Copy);
				Assert.Equal("Hello work", clipboard.PrimaryClip.GetItemAt(0).Text);
				ic.SetSelection(6, 10);
				Assert.Equal("work", input.SelectedText);
				ic.PerformContextMenuAction(Android.Resource.Id.Cut);
				Assert.Equal(("Hello ", 7, "work"), (input.Text, changes, clipboard.PrimaryClip.GetItemAt(0).Text));
				ic.SetSelection(0, 5);
				ic.PerformContextMenuAction(Android.Resource.Id.Paste);
				Assert.Equal(("work ", 8), (input.Text, changes));
				// with only a caret, paste goes in at the caret
				input.CaretIndex = 2;
				ic.PerformContextMenuAction(Android.Resource.Id.Paste);
				Assert.Equal("woworkrk ", input.Text);

				// caret anchors: a tap shows the centre anchor under the caret, and dragging it moves the caret
				input.Text = "alpha beta gamma";
				Point TextPoint(int index)
				{
					input.CaretIndex = index;
					Point p = canvas.CanvasLocation(input);
					return new Point(p.X + input.CaretPoint1.X - input.ContentOffset.X, p.Y + input.CaretPoint1.Y - input.ContentOffset.Y + input.Font.Height / 2);
				}
				FNControl Named(FNControl parent, string name) => parent.Controls.Find(x => x.Name == name);
				App.Tap(TextPoint(8));
				Assert.Equal(8, input.CaretIndex);
				var center = Named(canvas.RootControl, "centerAnchor");
				Assert.True(center.Visible);
				Point from = App.Center(center);
				App.Drag(from, new Point(from.X - 40, from.Y));
				App.Pump(400);
				Assert.True(input.HasFocus && center.Visible);
				Assert.InRange(input.CaretIndex, 2, 6);
				// a tap on it brings up the menu, whose Paste inserts at the caret
				int at = input.CaretIndex;
				App.Tap(App.Center(center));
				App.Tap(App.Center(Named(Named(canvas.RootControl, "contextMenu"), "contextMenu" + Android.Resource.Id.Paste)));
				Assert.Equal("alpha beta gamma".Insert(at, "work"), input.Text);
				// a double-tapped word is selected, and its left anchor drags the selection's start
				input.Text = "alpha beta gamma";
				from = TextPoint(13);
				App.Touch(MotionEventActions.Down, from.X, from.Y, 50);
				App.Touch(MotionEventActions.Up, from.X, from.Y, 100);
				App.Touch(MotionEventActions.Down, from.X, from.Y, 50);
				App.Touch(MotionEventActions.Up, from.X, from.Y, 1000);
				App.Pump(400);
				Assert.Equal("gamma", input.SelectedText);
				var left = Named(canvas.RootControl, "leftAnchor");
				from = App.Center(left);
				App.Drag(from, new Point(from.X - 40, from.Y));
				App.Pump(400);
				Assert.True(input.HasFocus && left.Visible);
				Assert.EndsWith(" gamma", input.SelectedText);

				// Done hides the keyboard and the canvas comes back down.
				ic.PerformEditorAction(ImeAction.Done);
				Assert.False(imm.KeyboardShown);
				Assert.True(App.WaitFor(() => canvas.RootControl.Y == 0 && !canvas.SoftInput.Visible));
			});
		}

		[Fact]
		public void TextInputsMaskRejectLimitAndSurviveDeletesPastTheStart()
		{
			RunTyping(canvas =>
			{
				var password = App.Add(new FNTextInput(canvas, "password") { PasswordChar = '*', ShowLastCharacterClearTimeoutSec = 0.1 }, new Rectangle(20, 60, 300, 40));
				App.Tap(App.Center(password));
				var info = new EditorInfo();
				IInputConnection ic = canvas.OnCreateInputConnection(info);
				Assert.True((info.InputType & InputTypes.TextVariationPassword) != 0);
				ic.CommitText(Str("ab"), 1);
				Assert.Equal(("ab", "*b"), (password.Text, Shown(password)));
				Assert.True(App.WaitFor(() => Shown(password) == "**", 1000));

				var number = App.Add(new FNUIntInput(canvas, "number", 4), new Rectangle(20, 110, 300, 40));
				App.Tap(App.Center(number));
				ic = canvas.OnCreateInputConnection(new EditorInfo());
				App.Key(Keycode.Num2);
				App.Key(Keycode.A);
				ic.CommitText(Str("-1"), 1);
				ic.CommitText(Str("x"), 1);
				Assert.Equal(("42", 42u), (number.Text, number.Value));

				var empty = App.Add(new FNTextInput(canvas, "empty"), new Rectangle(20, 160, 300, 40));
				int changes = 0;
				empty.ValueChanged += (s, e) => changes++;
				App.Tap(App.Center(empty));
				ic = canvas.OnCreateInputConnection(new EditorInfo());
				ic.DeleteSurroundingText(3, 3);
				App.Key(Keycode.Del);
				App.Key(Keycode.DpadLeft);
				App.Key(Keycode.ForwardDel);
				Assert.Equal(("", 0, 0), (empty.Text, changes, empty.CaretIndex));
				// Backspace at the start takes nothing, not the character after the caret.
				ic.CommitText(Str("ab"), 1);
				App.Key(Keycode.Del);
				App.Key(Keycode.DpadLeft);
				App.Key(Keycode.Del);
				Assert.Equal(("a", 2, 0), (empty.Text, changes, empty.CaretIndex));
				// A MaxLength cuts the text; 0 or a negative one means no limit and keeps it.
				empty.Text = "abc";
				empty.MaxLength = 2;
				empty.MaxLength = 0;
				Assert.Equal("ab", empty.Text);
				empty.MaxLength = -1;
				Assert.Equal("ab", empty.Text);
			});
		}

		/// <summary>Runs a test's steps, then lets the keyboard go, so that a failed step leaves no shifted canvas behind.</summary>
		private static void RunTyping(Action<FNCanvas> steps)
		{
			App.Run(canvas =>
			{
				try
				{
					steps(canvas);
				}
				finally
				{
					canvas.SoftInput.DetachAndHideKeyboard(canvas.SoftInput.TextInput);
				}
			});
		}

		private static Java.Lang.String Str(string s) => new Java.Lang.String(s);

		/// <summary>The characters an input's first text block draws.</summary>
		private static string Shown(FNControl control)
		{
			foreach (FNControl child in control.Controls)
			{
				string shown = child is FNTextBlock block ? new string(block.Glyphs.ConvertAll(g => g.unicode).ToArray()) : Shown(child);
				if (shown != null)
					return shown;
			}
			return null;
		}

		/// <summary>Draws a frame and returns the box of dark pixels in a control, in its coordinates.</summary>
		private static Rectangle Ink(FNControl c)
		{
			App.Canvas.Draw(true);
			App.Canvas.MakeCurrent();
			Point p = App.Canvas.CanvasLocation(c);
			var px = new byte[c.Width * c.Height * 4];
			ES20.GL.ReadPixels(p.X, App.Canvas.Height - p.Y - c.Height, c.Width, c.Height, ES20.PixelFormat.Rgba, ES20.PixelType.UnsignedByte, px);
			int l = c.Width, t = c.Height, r = 0, b = 0;
			for (int y = 0; y < c.Height; y++)
				for (int x = 0; x < c.Width; x++)
					if (px[((c.Height - 1 - y) * c.Width + x) * 4] < 128)
					{
						l = Math.Min(l, x); t = Math.Min(t, y); r = Math.Max(r, x + 1); b = Math.Max(b, y + 1);
					}
			return r == 0 ? Rectangle.Empty : Rectangle.FromLTRB(l, t, r, b);
		}

		/// <summary>
		/// Writes a copy of Roboto-Regular with a 'kern' table (format 0) holding one pair, A then V,
		/// and returns its face name (the path without extension) for FNFont.Load.
		/// </summary>
		private static string KernedRoboto(short kern)
		{
			byte[] f = File.ReadAllBytes("/system/fonts/Roboto-Regular.ttf");
			uint a, v;
			using (var face = new FreeType.Face(f))
			{
				face.SelectCharmap(FreeType.FTEncoding.UNICODE);
				a = face.GetCharIndex('A');
				v = face.GetCharIndex('V');
			}
			// The table directory gets one entry more (tags in order), so every table moves 16 bytes on.
			int n = f[4] << 8 | f[5], at = (f.Length + 16 + 3) & ~3;
			var dir = new SortedList<string, byte[]>(StringComparer.Ordinal);
			for (int i = 0; i < n; i++)
			{
				byte[] e = f.AsSpan(12 + 16 * i, 16).ToArray();
				int off = (e[8] << 24 | e[9] << 16 | e[10] << 8 | e[11]) + 16;
				e[8] = (byte)(off >> 24); e[9] = (byte)(off >> 16); e[10] = (byte)(off >> 8); e[11] = (byte)off;
				dir.Add(System.Text.Encoding.ASCII.GetString(e, 0, 4), e);
			}
			dir.Add("kern", new byte[] { (byte)'k', (byte)'e', (byte)'r', (byte)'n', 0, 0, 0, 0, (byte)(at >> 24), (byte)(at >> 16), (byte)(at >> 8), (byte)at, 0, 0, 0, 24 });
			var font = new MemoryStream();
			font.Write(f, 0, 4);
			font.Write(new byte[] { (byte)((n + 1) >> 8), (byte)(n + 1) });
			font.Write(f, 6, 6);
			foreach (byte[] e in dir.Values)
				font.Write(e);
			font.Write(f, 12 + 16 * n, f.Length - 12 - 16 * n);
			font.Write(new byte[at - f.Length - 16]);
			// version 0, 1 subtable: version 0, length 20, horizontal, 1 pair (search fields 6, 0, 0), the pair
			font.Write(new byte[] { 0, 0, 0, 1, 0, 0, 0, 20, 0, 1, 0, 1, 0, 6, 0, 0, 0, 0,
				(byte)(a >> 8), (byte)a, (byte)(v >> 8), (byte)v, (byte)(kern >> 8), (byte)kern });
			string path = Path.Combine(Path.GetTempPath(), "TextTests-RobotoKern-" + Environment.ProcessId);
			File.WriteAllBytes(path + ".ttf", font.ToArray());
			return path;
		}
	}
}
