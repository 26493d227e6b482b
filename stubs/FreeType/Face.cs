// Stand-in for the FreeType binding's Face: one FT_Face read from a font file held in memory.
using System;
using System.Runtime.InteropServices;

namespace FreeType
{
	public class Face : IDisposable
	{
		// Offset of FT_FaceRec.glyph on LP64 (after five FT_Longs, names, sizes, charmaps, generic, bbox and metrics).
		private const int GlyphOffset = 152;

		private IntPtr face;
		// FreeType reads the font from this buffer for as long as the face lives, so it stays pinned.
		private GCHandle memory;

		public Face(byte[] memory)
		{
			this.memory = GCHandle.Alloc(memory, GCHandleType.Pinned);
			int error;
			lock (FTLibrary.Sync)
				error = FTLibrary.FT_New_Memory_Face(FTLibrary.Handle, this.memory.AddrOfPinnedObject(), memory.Length, 0, out face);
			if (error != 0)
				this.memory.Free();
			FTLibrary.Check(error, "FT_New_Memory_Face");
		}

		/// <summary>
		/// A copy of the face's glyph slot as the last LoadGlyph left it; its bitmap buffer belongs to FreeType.
		/// </summary>
		public FTGlyphSlot Glyph
		{
			get { return Marshal.PtrToStructure<FTGlyphSlot>(Marshal.ReadIntPtr(face, GlyphOffset)); }
		}

		public int SelectCharmap(FTEncoding encoding)
		{
			return FTLibrary.FT_Select_Charmap(face, encoding);
		}

		public int SetPixelSize(uint width, uint height)
		{
			return FTLibrary.FT_Set_Pixel_Sizes(face, width, height);
		}

		/// <summary>
		/// The glyph index of a character in the selected charmap; 0 when the face has no glyph for it.
		/// </summary>
		public uint GetCharIndex(char c)
		{
			return FTLibrary.FT_Get_Char_Index(face, c);
		}

		public int LoadGlyph(uint index, FTLoad flags)
		{
			return FTLibrary.FT_Load_Glyph(face, index, flags);
		}

		/// <summary>
		/// The kerning between two glyph indices in 26.6 pixels; zero when the face has no kerning.
		/// </summary>
		public int GetKerning(uint leftGlyph, uint rightGlyph, FTKerningMode kerningMode, out FTVector kerning)
		{
			return FTLibrary.FT_Get_Kerning(face, leftGlyph, rightGlyph, kerningMode, out kerning);
		}

		public void Dispose()
		{
			if (face != IntPtr.Zero)
			{
				lock (FTLibrary.Sync)
					FTLibrary.FT_Done_Face(face);
				face = IntPtr.Zero;
				memory.Free();
			}
		}
	}
}
