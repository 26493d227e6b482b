/*
 * Writes timestamped log lines to both the console and a file, filtered by a global level. Open
 * creates the directory if needed. It starts a new file when an existing one has reached
 * MaxFileSize and otherwise appends. Each Write takes a lock and writes the line. When the file
 * has reached MaxFileSize, Write renames it to a .bak file and reopens a fresh one. The level
 * helpers all forward to Write.
 */
using System;
using System.Globalization;
using System.IO;

namespace IxlaRel.OpenGL.UI
	{
	public static class FNLogger
		{
		/// <summary>
		/// 1 MiB, checked both when opening and after each written line.
		/// </summary>
		static int MaxFileSize = 1048576;

		static string fileName = "";
		static StreamWriter writer = null;
		static readonly object writerLock = new object();
		static FNLoggingLevel logLevel = FNLoggingLevel.Verbose;

		private static void Open(string fileName, bool start)
			{
			FNLogger.fileName = fileName;
			string s = Path.GetDirectoryName(fileName);
			if (s != "" && !Directory.Exists(s)) Directory.CreateDirectory(s);
			bool append = true;
			if (File.Exists(fileName))
				{
				FileInfo fileInfo = new FileInfo(fileName);
				// An existing file of at least MaxFileSize is overwritten rather than extended.
				append = (fileInfo.Length < MaxFileSize);
				}
			try
				{
				// If the file cannot be opened the exception is swallowed and writer stays null,
				// so IsOpen is false and later writes are dropped.
				writer = new StreamWriter(fileName, append);
				}
			catch { }
			// AutoFlush lets the FileInfo length check in Write see each line as soon as it is
			// written.
			if (IsOpen) writer.AutoFlush = true;
			if (start)
				{
				Debug("");
				Debug("====================  Logging Started  ====================");
				Debug("");
				}
			}

		public static void Open(string fileName)
			{
			Open(fileName, true);
			}

		public static void Close()
			{
			try
				{
				if (IsOpen)
					{
					lock (writerLock)
						{
						writer.Close();
						writer = null;
						}
					}
				}
			catch { }
			}

		public static bool IsOpen
			{
			get { return !(writer == null); }
			}

		public static FNLoggingLevel Level
			{
			get { return logLevel; }
			set { logLevel = value; }
			}

		public static void Write(FNLoggingLevel level, string message, params object[] parms)
			{
			try
				{
				// A message passes when its level compares at or below Level; the default Verbose
				// sets the threshold.
				if (level <= logLevel && IsOpen)
					{
					// The timestamp is joined before formatting, so braces in message act as
					// placeholders filled from parms; a format error is swallowed by the catch and
					// the line is lost.
					string line = string.Format(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " - " + message, parms);
					lock (writerLock)
						{
						Console.WriteLine(line);
						writer.WriteLine(line);
						FileInfo fileInfo = new FileInfo(fileName);
						if (fileInfo.Length >= MaxFileSize)
							{
							writer.Close();
							writer = null;
							string backupName = fileName + ".bak";
							if (File.Exists(backupName)) File.Delete(backupName);
							// Only one backup is kept, since an older .bak is deleted first.
							// Reopening with start false skips the start banner.
							File.Move(fileName, backupName);
							Open(fileName, false);
							}
						}
					}
				}
			catch { }
			}

		public static void Write(string message, params object[] parms)
			{
			Write(FNLoggingLevel.Verbose, message, parms);
			}

		public static void Debug(string message, params object[] parms)
			{
			Write(FNLoggingLevel.Debug, message, parms);
			}

		public static void Info(string message, params object[] parms)
			{
			Write(FNLoggingLevel.Info, message, parms);
			}

		public static void Warning(string message, params object[] parms)
			{
			Write(FNLoggingLevel.Warning, message, parms);
			}

		public static void Error(string message, params object[] parms)
			{
			Write(FNLoggingLevel.Error, message, parms);
			}

		public static void Fatal(string message, params object[] parms)
			{
			Write(FNLoggingLevel.Fatal, message, parms);
			}
		}
	}
