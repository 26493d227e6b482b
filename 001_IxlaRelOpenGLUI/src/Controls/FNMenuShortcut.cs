using System;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Keyboard shortcut for an FNMenuItem.
	/// </summary>
	public class FNMenuShortcut
	{
		// Shortcut character and key
		private char ch;
		private FNKeyCode code;

		// Shortcut modifiers
		private FNKeyModifiers modifiers;

		/// <summary>
		/// Initializes an instance of FNMenuShortcut.
		/// </summary>
		/// <param name="ch">Shortcut character.</param>
		/// <param name="modifiers">Shortcut modifiers.</param>
		public FNMenuShortcut(char ch, FNKeyModifiers modifiers = FNKeyModifiers.None)
		{
			// Characters are stored upper-case so 'a' and 'A' make equal shortcuts.
			this.ch = Char.ToUpper(ch);
			this.modifiers = modifiers;
		}

		/// <summary>
		/// Initializes an instance of FNMenuShortcut.
		/// </summary>
		/// <param name="code">Shortcut special key.</param>
		/// <param name="modifiers">Shortcut modifiers.</param>
		public FNMenuShortcut(FNKeyCode code, FNKeyModifiers modifiers = FNKeyModifiers.None)
		{
			this.code = code;
			this.modifiers = modifiers;
		}

		/// <summary>
		/// Generates a string from the shortcut.
		/// </summary>
		/// <returns>String containing the shortcut.</returns>
		public override string ToString()
		{
			string shortcutStr = "";

			// Modifiers are always written in the order Alt, Ctrl, Shift, e.g. Control|Shift with
			// 'S' gives "Ctrl+Shift+S".
			if ((modifiers & FNKeyModifiers.Alt) != 0)
				shortcutStr += "Alt+";
			if ((modifiers & FNKeyModifiers.Control) != 0)
				shortcutStr += "Ctrl+";
			if ((modifiers & FNKeyModifiers.Shift) != 0)
				shortcutStr += "Shift+";

			// A special key takes priority over a character; keys without a case here add only the
			// modifier prefix.
			if (code != FNKeyCode.None)
			{
				switch (code)
				{
					default:
						break;

					case FNKeyCode.Back:
						shortcutStr += "Backspace";
						break;

					case FNKeyCode.Delete:
						shortcutStr += "Delete";
						break;

					case FNKeyCode.Down:
						shortcutStr += "Down";
						break;

					case FNKeyCode.End:
						shortcutStr += "End";
						break;

					case FNKeyCode.Enter:
						shortcutStr += "Enter";
						break;

					case FNKeyCode.Escape:
						shortcutStr += "Escape";
						break;

					case FNKeyCode.Home:
						shortcutStr += "Home";
						break;

					case FNKeyCode.Left:
						shortcutStr += "Left";
						break;

					case FNKeyCode.PageDown:
						shortcutStr += "PgDn";
						break;

					case FNKeyCode.PageUp:
						shortcutStr += "PgUp";
						break;

					case FNKeyCode.Right:
						shortcutStr += "Right";
						break;

					case FNKeyCode.Tab:
						shortcutStr += "Tab";
						break;

					case FNKeyCode.Up:
						shortcutStr += "Up";
						break;
				}
			}
			else if (ch != 0)
				shortcutStr += ch;

			return shortcutStr;
		}

		/// <summary>
		/// Returns whether the shortcut exists.
		/// </summary>
		public bool Exists
		{
			// Modifiers alone do not make a shortcut exist.
			get { return (code != FNKeyCode.None || ch != 0); }
		}

		/// <summary>
		/// Gets the empty menu shortcut.
		/// </summary>
		public static FNMenuShortcut Empty
		{
			// A new instance is returned each time, so compare with Equals rather than by
			// reference.
			get { return new FNMenuShortcut(FNKeyCode.None, FNKeyModifiers.None); }
		}

		#region Overrides

		/// <summary>
		/// Determines whether the specified FNMenuShortcut is equal to the current FNMenuShortcut.
		/// </summary>
		/// <param name="obj">The FNMenuShortcut to compare with the current FNMenuShortcut.</param>
		/// <returns>True if the specified FNMenuShortcut is equal to the current FNMenuShortcut; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			FNMenuShortcut shortcut = obj as FNMenuShortcut;
			return (shortcut != null && shortcut.ch == ch && shortcut.code == code && shortcut.modifiers == modifiers);
		}

		/// <summary>
		/// Returns the hash code for this FNMenuShortcut.
		/// </summary>
		/// <returns>A 32-bit signed integer that is the hash code for this FNMenuShortcut.</returns>
		public override int GetHashCode()
		{
            // Combines the same three fields Equals compares, so equal shortcuts hash alike;
            // unchecked lets the product wrap.
            return unchecked((((840629053 * 59) + ch) * 59 + (int)code) * 59 + (int)modifiers);
        }

		#endregion
	}
}
