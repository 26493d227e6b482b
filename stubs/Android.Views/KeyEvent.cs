// Stand-in for Mono.Android's Android.Views.KeyEvent: one key press or release, with a US keyboard's character map.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Views
{
	public partial class KeyEvent : Java.Lang.Object
	{
		// Characters of the non-letter keys: unshifted, then shifted.
		private static readonly Dictionary<Keycode, string> chars = new Dictionary<Keycode, string>
		{
			{ Keycode.Num0, "0)" }, { Keycode.Num1, "1!" }, { Keycode.Num2, "2@" }, { Keycode.Num3, "3#" }, { Keycode.Num4, "4$" },
			{ Keycode.Num5, "5%" }, { Keycode.Num6, "6^" }, { Keycode.Num7, "7&" }, { Keycode.Num8, "8*" }, { Keycode.Num9, "9(" },
			{ Keycode.Space, "  " }, { Keycode.Comma, ",<" }, { Keycode.Period, ".>" }, { Keycode.Grave, "`~" }, { Keycode.Minus, "-_" },
			{ Keycode.Equals, "=+" }, { Keycode.LeftBracket, "[{" }, { Keycode.RightBracket, "]}" }, { Keycode.Backslash, "\\|" },
			{ Keycode.Semicolon, ";:" }, { Keycode.Apostrophe, "'\"" }, { Keycode.Slash, "/?" }, { Keycode.At, "@@" },
			{ Keycode.Plus, "++" }, { Keycode.Star, "**" }, { Keycode.Pound, "##" }, { Keycode.Tab, "\t\t" }, { Keycode.Enter, "\n\n" },
			{ Keycode.NumpadDivide, "//" }, { Keycode.NumpadMultiply, "**" }, { Keycode.NumpadSubtract, "--" },
			{ Keycode.NumpadAdd, "++" }, { Keycode.NumpadDot, ".." }, { Keycode.NumpadEnter, "\n\n" }
		};

		/// <summary>
		/// Stamps both times with the current uptime, whereas Android's KeyEvent(action, code)
		/// constructor leaves the down and event times at 0.
		/// </summary>
		public KeyEvent(KeyEventActions action, Keycode code)
			: this(SystemClock.UptimeMillis(), SystemClock.UptimeMillis(), action, code, 0, MetaKeyStates.None)
		{
		}

		public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat, MetaKeyStates metaState)
		{
			DownTime = downTime;
			EventTime = eventTime;
			Action = action;
			KeyCode = code;
			RepeatCount = repeat;
			MetaState = metaState;
		}

		public long DownTime { get; private set; }
		public long EventTime { get; private set; }
		public KeyEventActions Action { get; private set; }
		public Keycode KeyCode { get; private set; }
		public int RepeatCount { get; private set; }
		public MetaKeyStates MetaState { get; private set; }

		/// <summary>The text of a Multiple event of Keycode.Unknown; null for the keys this host sends.</summary>
		public string Characters { get; private set; }

		public bool IsShiftPressed
		{
			get { return (MetaState & MetaKeyStates.ShiftOn) != 0; }
		}

		public bool IsCtrlPressed
		{
			get { return (MetaState & MetaKeyStates.CtrlOn) != 0; }
		}

		public bool IsAltPressed
		{
			get { return (MetaState & MetaKeyStates.AltOn) != 0; }
		}

		/// <summary>True when the key's base character is a visible one (not a space, line break or control character).</summary>
		public bool IsPrintingKey
		{
			get
			{
				switch (char.GetUnicodeCategory((char)GetUnicodeChar(MetaKeyStates.None)))
				{
					case System.Globalization.UnicodeCategory.SpaceSeparator:
					case System.Globalization.UnicodeCategory.LineSeparator:
					case System.Globalization.UnicodeCategory.ParagraphSeparator:
					case System.Globalization.UnicodeCategory.Control:
					case System.Globalization.UnicodeCategory.Format:
						return false;
					default:
						return true;
				}
			}
		}

		/// <summary>The character the key types with the given modifiers, 0 for none.</summary>
		public virtual int GetUnicodeChar(MetaKeyStates metaState)
		{
			// Only the Shift and Caps Lock bits are read, and characters come from the fixed map
			// above rather than the device's key character map. Alt, Ctrl and other modifiers
			// never change the result here.
			bool shift = (metaState & MetaKeyStates.ShiftOn) != 0;
			if (KeyCode >= Keycode.A && KeyCode <= Keycode.Z)
				return (shift != ((metaState & MetaKeyStates.CapsLockOn) != 0) ? 'A' : 'a') + (KeyCode - Keycode.A);
			if (KeyCode >= Keycode.Numpad0 && KeyCode <= Keycode.Numpad9)
				return '0' + (KeyCode - Keycode.Numpad0);
			string pair;
			return chars.TryGetValue(KeyCode, out pair) ? pair[shift ? 1 : 0] : 0;
		}

		/// <summary>The key code named like "KEYCODE_DPAD_UP", Unknown when there is none.</summary>
		public static Keycode KeyCodeFromString(string symbolicName)
		{
			Keycode code;
			var name = symbolicName.StartsWith("KEYCODE_") ? symbolicName.Substring(8) : symbolicName;
			return Enum.TryParse(name.Replace("_", ""), true, out code) ? code : Keycode.Unknown;
		}

		public static KeyEvent ChangeAction(KeyEvent e, KeyEventActions action)
		{
			return new KeyEvent(e.DownTime, e.EventTime, action, e.KeyCode, e.RepeatCount, e.MetaState) { Characters = e.Characters };
		}

		public override string ToString()
		{
			// Prints only four fields, whereas Android's KeyEvent.toString also lists scan code,
			// flags, times, device and source.
			return "KeyEvent { action=" + Action + ", keyCode=KEYCODE_" + KeyCode + ", repeatCount=" + RepeatCount + ", metaState=" + MetaState + " }";
		}
	}
}
