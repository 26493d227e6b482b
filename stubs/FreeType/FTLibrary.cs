// Stand-in for the FreeType binding's library object: P/Invoke to Debian's libfreetype.so.6 over one shared FT_Library.
using System;
using System.Runtime.InteropServices;

namespace FreeType
{
	public static class FTLibrary
	{
		private const string Lib = "libfreetype.so.6";
		private const int UnimplementedFeature = 7;

		// FreeType asks callers to serialise face creation and destruction on one library.
		internal static readonly object Sync = new object();
		internal static readonly IntPtr Handle = Init();

		private static IntPtr Init()
		{
			IntPtr library;
			Check(FT_Init_FreeType(out library), "FT_Init_FreeType");
			return library;
		}

		/// <summary>
		/// Sets the filter for LCD rendering; a library built without subpixel rendering has none, which is not an error.
		/// </summary>
		public static void SetLcdFilter(FTLcdFilter filter)
		{
			int error;
			lock (Sync)
				error = FT_Library_SetLcdFilter(Handle, filter);
			if (error != UnimplementedFeature)
				Check(error, "FT_Library_SetLcdFilter");
		}

		internal static void Check(int error, string call)
		{
			if (error != 0)
				throw new InvalidOperationException(call + " failed with FreeType error " + error);
		}

		[DllImport(Lib)] private static extern int FT_Init_FreeType(out IntPtr library);
		[DllImport(Lib)] private static extern int FT_Library_SetLcdFilter(IntPtr library, FTLcdFilter filter);
		[DllImport(Lib)] internal static extern int FT_New_Memory_Face(IntPtr library, IntPtr data, long size, long faceIndex, out IntPtr face);
		[DllImport(Lib)] internal static extern int FT_Done_Face(IntPtr face);
		[DllImport(Lib)] internal static extern int FT_Select_Charmap(IntPtr face, FTEncoding encoding);
		[DllImport(Lib)] internal static extern int FT_Set_Pixel_Sizes(IntPtr face, uint width, uint height);
		[DllImport(Lib)] internal static extern uint FT_Get_Char_Index(IntPtr face, ulong charcode);
		[DllImport(Lib)] internal static extern int FT_Load_Glyph(IntPtr face, uint glyphIndex, FTLoad flags);
		[DllImport(Lib)] internal static extern int FT_Get_Kerning(IntPtr face, uint left, uint right, FTKerningMode mode, out FTVector kerning);
	}
}
