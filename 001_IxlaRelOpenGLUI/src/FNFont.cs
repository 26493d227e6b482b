/*
 * Loads font files from the system font directory through FreeType, rasterizes characters on
 * demand into an image atlas, and measures and lays out strings as textured rectangles. The static
 * methods act as a font manager. OpenFontManager sets the font directory and a shared cache, Load
 * rounds the size and asks the cache for a matching font, and the cache creates, reference-counts
 * and evicts FNFont instances. Each font keeps a per-character glyph dictionary that GetGlyph
 * fills lazily through LoadGlyphs, which uploads bitmaps, records advances and computes kerning
 * against the glyphs already cached. StringSize and GetArrays walk glyph lists to produce sizes
 * and vertex rectangles, and Pause/Resume re-upload glyph bitmaps when the atlas textures are
 * recreated.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Globalization;
using IxlaRel.OpenGL.Res;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES30;

using FreeType;

using System.Drawing;
using Color = System.Drawing.Color;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Instances are built only by the nested cache, so callers obtain fonts through Load and
	/// release them through Unload rather than constructing or disposing them directly.
	/// </summary>
	public class FNFont : IDisposable
	{
		/// <summary>
		/// Evaluated once during type initialization, so a later change to the canvas scale does
		/// not alter these sizes.
		/// </summary>
		public static int DefaultTitleFontSize = FNCanvas.Scale(15);
		public static int DefaultFontSize = FNCanvas.Scale(13);
		public static int DefaultSmallFontSize = FNCanvas.Scale(11);

		/// <summary>
		/// Base atlas edge for CalcAtlasSize: used whole when preloading, otherwise a quarter of it
		/// (32).
		/// </summary>
		public static int DefaultFontAtlasSize = 128;

		/// <summary>
		/// Key of a placeholder glyph: a solid 4x4 region that GetGlyphs substitutes for characters
		/// that fail to load, and that kerning skips.
		/// </summary>
		public static char DefaultSpecialChar = '\0';

		/// <summary>
		/// Rasterized and measured by Initialize when preload is true; it is also the seed value of
		/// each MinimumPreloadFontsDictionary entry until StringSize narrows it.
		/// </summary>
		public static string DefaultFontPreloadCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789abcdefghijklmnopqrstuvwxyz ~!@#$%^&*()_+`-=[]\\{}|;':\",./<>?";
		/// <summary>
		/// Sample characters measured in Initialize for the matching UI language, so their glyphs
		/// are cached up front and Height can be adjusted for their underhang.
		/// </summary>
		public static string ChinesePreloadCharacters = "一人里会没她吗去也有这那不什个来要就我你的是了他么们在说为好吧知道我的和你的想只很都对把啊怎得还过不是";
		public static string JapanesePreloadCharacters = "ように私は彼の彼そのために上のアールとともに彼らあるアット持っているこのからバイホット言葉\tしかし何いくつかのですそれ";
		public static string KoreanPreloadCharacters = "주년오늘내일어제달력초시분정각계할수있다사용하가웃만들보멀리작은좋아름운못생긴려쉬나쁜까이에서반워요안녕침세히무떻게지고마";

		/// <summary>
		/// Extensions probed by FindFont; the constructor itself only tries three of them.
		/// </summary>
		public static string[] DefaultFileNameExtensions = new string[] { ".ttf", ".ttc", ".otf", ".otc" };

		/// <summary>
		/// Faces treated as partial: loading one of these also opens a fallback face that GetFace
		/// consults when a character is missing.
		/// </summary>
		private static string[] PartialFaceNames = new string[] { "NotoSansSC-Regular", "NotoSansJP-Regular", "NotoSansKR-Regular", "DroidSansJapanese", "DroidSansFallback", "NanumGothic" };
		private static string AndroidBackUpFontName = "Roboto-Regular";
		private static string AndroidJapaneseBackUpFontName = "NotoSansSC-Regular";

		public event EventHandler AtlasResized;

		/// <summary>
		/// GetFace picks among these three faces per character, in the order main, backup, Japanese
		/// backup.
		/// </summary>
		private FreeType.Face face;
		private FreeType.Face backUpFace;
		private FreeType.Face japaneseBackUpFace;

		private FNFontGlyphDict glyphs;
		/// <summary>
		/// Pixels below the baseline, taken from measuring the preload string in Initialize.
		/// </summary>
		private int fontUnderhang;

		protected int RefCount { get { return refCount; } }
		DateTime lastReferencedTime = DateTime.UtcNow;
		/// <summary>
		/// Starts at 1 for the caller of the Load that created the font; the cache evicts only
		/// fonts at 0 that have been idle longer than its minimum age.
		/// </summary>
		int refCount = 1;
		public bool Kerning { get; set; } = true;
		public bool Hinting { get; set; } = true;
		public bool Filtering { get; set; } = true;

		/// <summary>
		/// Called by the cache when Load hands out an existing font; the timestamp refresh resets
		/// the idle age that RemoveStaleFonts sorts and compares on.
		/// </summary>
		protected int AddRef()
		{
			refCount = Interlocked.Increment(ref refCount);
			lastReferencedTime = DateTime.UtcNow;
			return refCount;
		}

		/// <summary>
		/// Called by Unload. The font is not disposed here; it stays cached and usable until
		/// RemoveStaleFonts evicts it.
		/// </summary>
		protected int DecRef()
		{
			refCount = Interlocked.Decrement(ref refCount);
			lastReferencedTime = DateTime.UtcNow;
			return refCount;
		}

		/// <summary>
		/// Stored on the first OpenFontManager call and reused by Recontext; later calls with
		/// another canvas do not replace it.
		/// </summary>
		static FNCanvas canvas = null;
		/// <summary>
		/// Null means the manager is closed; OpenFontManager uses it as its guard and FindFont and
		/// the constructor combine it with face names.
		/// </summary>
		static string fontPath = null;
		static FNFontCache fontCache = new FNFontCache (FNFontCache.DEFAULT_CACHE_SIZE, FNFontCache.DEFAULT_MIN_AGE_SECONDS, FNFontCache.DEFAULT_MAX_AGE_SECONDS);
		/// <summary>
		/// Per face name, the characters measured when Initialize runs without preload.
		/// </summary>
		static Dictionary <string, string> MinimumPreloadFontsDictionary = new Dictionary<string, string>();

		/// <summary>
		/// Shared by all fonts; new atlases are created already paused when this is set.
		/// </summary>
		static bool paused = false;
		public bool Paused { get { return paused; } }

		public static void Pause()
		{
			paused = true;
			if (fontCache != null)
				fontCache.Pause();
		}

		/// <summary>
		/// Acts only after Pause; the cache then resumes each atlas and re-uploads glyphs that were
		/// not set.
		/// </summary>
		public static void Resume()
		{
			if (paused)
			{
				paused = false;
				if (fontCache != null)
					fontCache.Resume();
			}
		}

		/// <summary>
		/// Chosen by FNRes.Loader.Language: "zh", "ja" and "ko" map to their script fonts and any
		/// other value to the non-script font.
		/// </summary>
		public static string DefaultFontName
		{
			get
			{
				if (FNRes.Loader.Language == "zh")
					return DefaultChineseFontName;
				if (FNRes.Loader.Language == "ja")
					return DefaultJapaneseFontName;
				if (FNRes.Loader.Language == "ko")
					return DefaultKoreanFontName;
				return DefaultNonScriptFontName;
			}
		}

		public static string DefaultBoldFontName
		{
			get
			{
				if (FNRes.Loader.Language == "zh")
					return DefaultChineseBoldFontName;
				if (FNRes.Loader.Language == "ja")
					return DefaultJapaneseBoldFontName;
				if (FNRes.Loader.Language == "ko")
					return DefaultKoreanBoldFontName;
				return DefaultNonScriptBoldFontName;
			}
		}

		public static string DefaultTitleFontName
		{
			get
			{
				return DefaultFontName;
			}
		}

		public static string DefaultTitleBoldFontName
		{
			get
			{
				return DefaultBoldFontName;
			}
		}

		public static string DefaultNonScriptFontName
		{
			get
			{
				return "Roboto-Regular";
			}
		}

		public static string DefaultNonScriptBoldFontName
		{
			get
			{
				return "Roboto-Bold";
			}
		}

		public static string DefaultChineseFontName
		{
			get
			{
				// FindFont returns the first candidate with a file present, so if only the second
				// and third exist the second name is used; if none exist the non-script name comes
				// back.
				return FindFont(new string[] { "NotoSansCJK-Regular", "DroidSansFallback", "NotoSansSC-Regular" }, DefaultNonScriptFontName);
			}
		}

		public static string DefaultChineseBoldFontName
		{
			get
			{
				return FindFont(new string[] { "NotoSansCJK-Bold", "NotoSansCJK-Regular", "DroidSansFallback", "NotoSansSC-Regular" }, DefaultNonScriptBoldFontName);
			}
		}

		public static string DefaultJapaneseFontName
		{
			get
			{
				return FindFont(new string[] { "NotoSansCJK-Regular", "DroidSansJapanese", "DroidSansFallback", "NotoSansJP-Regular" }, DefaultNonScriptFontName);
			}
		}

		public static string DefaultJapaneseBoldFontName
		{
			get
			{
				return FindFont(new string[] { "NotoSansCJK-Bold", "NotoSansCJK-Regular", "DroidSansJapanese", "DroidSansFallback", "NotoSansJP-Regular" }, DefaultNonScriptBoldFontName);
			}
		}

		public static string DefaultKoreanFontName
		{
			get
			{
				return FindFont(new string[] { "NotoSansCJK-Regular", "NanumGothic", "NotoSansKR-Regular" }, DefaultNonScriptFontName);
			}
		}

		public static string DefaultKoreanBoldFontName
		{
			get
			{
				return FindFont(new string[] { "NotoSansCJK-Bold", "NotoSansCJK-Regular", "NanumGothic", "NotoSansKR-Regular" }, DefaultNonScriptBoldFontName);
			}
		}

		/// <summary>
		/// Tries every name with every extension in order and returns the bare name without its
		/// extension. fontPath must already be set, because Path.Combine throws on a null path.
		/// </summary>
		private static string FindFont(string[] fontNames, string defaultFont)
		{
			foreach (string fontName in fontNames)
				foreach (string extn in DefaultFileNameExtensions)
					if (File.Exists(Path.Combine(fontPath, fontName + extn)))
						return fontName;
			return defaultFont;
		}

		/// <summary>
		/// Runs its body only while fontPath is null. The first call with a canvas creates a fresh
		/// cache and preloads regular, bold, title and title-bold fonts; the nested Load calls
		/// re-enter here and return at once because fontPath is now set. The return value is always
		/// true.
		/// </summary>
		public static bool OpenFontManager(FNCanvas canvas = null)
		{
			if (fontPath == null)
			{
				FNFont.canvas = canvas;
				fontPath = "/system/fonts";
				fontCache = new FNFontCache(FNFontCache.DEFAULT_CACHE_SIZE, FNFontCache.DEFAULT_MIN_AGE_SECONDS, FNFontCache.DEFAULT_MAX_AGE_SECONDS);
				if (canvas != null)
				{
					Load(canvas, DefaultFontName, DefaultFontSize, false, false, true);
					Load(canvas, DefaultBoldFontName, DefaultFontSize, false, false, true);
					Load(canvas, DefaultTitleFontName, DefaultTitleFontSize, false, false, true);
					Load(canvas, DefaultTitleBoldFontName, DefaultTitleFontSize, false, false, true);
				}
			}
			return true;
		}

		/// <summary>
		/// Disposes every cached font and resets the directory, so the next Load reopens the
		/// manager with a new cache.
		/// </summary>
		public static void CloseFontManager()
		{
			if (fontCache != null)
				fontCache.Dispose();
			fontCache = null;
			fontPath = null;
		}

		/// <summary>
		/// Rebuilds each cached font's atlas and glyphs via Initialize with the stored canvas.
		/// </summary>
		public static void Recontext()
		{
			if (fontCache != null)
				fontCache.Recontext();
		}

		public static FNFont Load(FNCanvas canvas, string faceName, float size, bool underline = false, bool strikeThrough = false, bool preload = true)
		{
			OpenFontManager(canvas);
			// Rounded to one decimal so that nearby requests share a cache entry: 13.04 and 12.96
			// both become 13.0, while 13.06 becomes 13.1.
			size = (float)Math.Round(size, 1);
			lock(fontCache) 
				return fontCache.Load(canvas, faceName, size, underline, strikeThrough, preload);
		}

		/// <summary>
		/// Returns false when the font is no longer in the cache, for example after eviction.
		/// </summary>
		public static bool Unload(FNFont font)
		{
			lock (fontCache)
				return fontCache.Unload(font);
		}

		/// <summary>
		/// Opens the face as .ttf, then .ttc, then .otf; if all three fail, the last FileStream
		/// exception reaches the caller. File bytes are copied into memory and the stream is closed
		/// before the Face is built from the array.
		/// </summary>
		private FNFont(FNCanvas canvas, string faceName, float size, bool underline = false, bool strikeThrough = false, bool preload = true)
		{
			FaceName = faceName;
			Size = size;
			Underline = underline;
			StrikeThrough = strikeThrough;

			// ChangeExtension replaces any text after the last dot in the name before appending
			// the extension.
			string facenameandpath = Path.ChangeExtension(Path.Combine(fontPath, faceName), "ttf");
			MemoryStream tmpstm = new MemoryStream();
			Stream stm;
			try
			{
				stm = new FileStream(facenameandpath, FileMode.Open, FileAccess.Read);
			}
			catch
			{
				try
				{
					facenameandpath = Path.ChangeExtension(facenameandpath, "ttc");
					stm = new FileStream(facenameandpath, FileMode.Open, FileAccess.Read);
				}
				catch
				{
					facenameandpath = Path.ChangeExtension(facenameandpath, "otf");
					stm = new FileStream(facenameandpath, FileMode.Open, FileAccess.Read);
				}
			}

			stm.CopyTo(tmpstm);
			stm.Dispose();
			face = new Face(tmpstm.ToArray());
			tmpstm.Dispose();

			if (backUpFace != null)
				backUpFace.Dispose();
			backUpFace = null;

			// A fallback face is loaded only for partial faces and only when its file exists under
			// one of the three extensions.
			if (PartialFaceNames.Contains(faceName))
			{
				if (File.Exists(Path.Combine(fontPath, AndroidBackUpFontName + ".ttf")) || File.Exists(Path.Combine(fontPath, AndroidBackUpFontName + ".ttc")) || File.Exists(Path.Combine(fontPath, AndroidBackUpFontName + ".otf")))
				{
					tmpstm = new MemoryStream();
					facenameandpath = Path.ChangeExtension(Path.Combine(fontPath, AndroidBackUpFontName), "ttf");
					try
					{
						stm = new FileStream(facenameandpath, FileMode.Open, FileAccess.Read);
					}
					catch
					{
						try
						{
							facenameandpath = Path.ChangeExtension(facenameandpath, "ttc");
							stm = new FileStream(facenameandpath, FileMode.Open, FileAccess.Read);
						}
						catch
						{
							facenameandpath = Path.ChangeExtension(facenameandpath, "otf");
							stm = new FileStream(facenameandpath, FileMode.Open, FileAccess.Read);
						}
					}

					stm.CopyTo(tmpstm);
					stm.Dispose();
					backUpFace = new Face(tmpstm.ToArray());
					tmpstm.Dispose();

					if (japaneseBackUpFace != null)
						japaneseBackUpFace.Dispose();
					japaneseBackUpFace = null;
					
					// The Japanese backup is loaded only for language "ja", and it probes .otf
					// first, then .ttc, then .ttf.
					if (FNRes.Loader.Language == "ja")
					{
						if (File.Exists(Path.Combine(fontPath, AndroidJapaneseBackUpFontName + ".ttf")) || File.Exists(Path.Combine(fontPath, AndroidJapaneseBackUpFontName + ".ttc")) || File.Exists(Path.Combine(fontPath, AndroidJapaneseBackUpFontName + ".otf")))
						{
							tmpstm = new MemoryStream();
							facenameandpath = Path.ChangeExtension(Path.Combine(fontPath, AndroidJapaneseBackUpFontName), "otf");
							try
							{
								stm = new FileStream(facenameandpath, FileMode.Open, FileAccess.Read);
							}
							catch
							{
								try
								{
									facenameandpath = Path.ChangeExtension(facenameandpath, "ttc");
									stm = new FileStream(facenameandpath, FileMode.Open, FileAccess.Read);
								}
								catch
								{
									facenameandpath = Path.ChangeExtension(facenameandpath, "ttf");
									stm = new FileStream(facenameandpath, FileMode.Open, FileAccess.Read);
								}
							}

							stm.CopyTo(tmpstm);
							stm.Dispose();
							japaneseBackUpFace = new Face(tmpstm.ToArray());
							tmpstm.Dispose();
						}
					}
				}
			}

			if (face == null)
				return;
			// The Unicode charmap lets GetCharIndex take UTF-16 char values directly. The pixel
			// size truncates the float size, so 13.5 renders at 13x13 px.
			face.SelectCharmap(FTEncoding.UNICODE);
			face.SetPixelSize((uint)size, (uint)size);

			if (backUpFace != null)
			{
				backUpFace.SelectCharmap(FTEncoding.UNICODE);
				backUpFace.SetPixelSize((uint)size, (uint)size);
			}

			if (japaneseBackUpFace != null)
			{
				japaneseBackUpFace.SelectCharmap(FTEncoding.UNICODE);
				japaneseBackUpFace.SetPixelSize((uint)size, (uint)size);
			}

			// set up the initial preload cache
			Initialize(canvas, preload);
		}

		/// <summary>
		/// The atlas edge doubles for each doubling of font size. For example, size 30 gives 128*2
		/// = 256 with preload and 32*2 = 64 without, and any size from 1280 up gives 128*128.
		/// </summary>
		public static int CalcAtlasSize(float fontSize, bool preload)
		{
			int atlasSize = preload ? DefaultFontAtlasSize : DefaultFontAtlasSize / 4;
			if (fontSize < 20.0f)
				return atlasSize;
			if (fontSize < 40.0f)
				return atlasSize * 2;
			if (fontSize < 80.0f)
				return atlasSize * 4;
			if (fontSize < 160.0f)
				return atlasSize * 8;
			if (fontSize < 320.0f)
				return atlasSize * 16;
			if (fontSize < 640.0f)
				return atlasSize * 32;
			if (fontSize < 1280.0f)
				return atlasSize * 64;
			return atlasSize * 128;
		}

		/// <summary>
		/// The order matters. The atlas must exist before GetGlyph creates the placeholder region,
		/// and the dictionary entry must exist before StringSize reads it. When this
		/// re-initializes, the old atlas is unhooked and disposed first, and AtlasResized is raised
		/// at the end only in that case.
		/// </summary>
		public void Initialize(FNCanvas canvas, bool preload = false)
		{
			// create the atlas
			bool resized = Atlas != null;
			if (Atlas != null)
			{
				Atlas.AtlasResized -= HandleAtlasResized;
				Atlas.Dispose();
			}
			Atlas = new FNImageAtlasSet(canvas, CalcAtlasSize(Size, preload), 1, paused);
			Atlas.AtlasResized += HandleAtlasResized;

			// create the glyph dictionary if this is the first time
			if (glyphs != null)
				glyphs.Clear();
			else
				glyphs = new FNFontGlyphDict();

			// The first Initialize for a face seeds the full ASCII list; the StringSize call below
			// then narrows the entry to two characters, so later initializations without preload
			// measure only those.
			if (!MinimumPreloadFontsDictionary.ContainsKey(FaceName))
			{
				MinimumPreloadFontsDictionary [FaceName] = DefaultFontPreloadCharacters;
			}

			// preload ascii characters
			GetGlyph(DefaultSpecialChar);
			Size size = StringSize(preload ? DefaultFontPreloadCharacters : MinimumPreloadFontsDictionary [FaceName], out fontUnderhang);
			Height = size.Height;

			// preload CJK characters
			string currentLanguage = String.IsNullOrEmpty(FNResLoaderBase.ForceLanguage) ? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName : FNResLoaderBase.ForceLanguage;
			if (preload)
			{
				if (currentLanguage == "zh" || currentLanguage == "ko" || currentLanguage == "ja")
				{
					string preloadStr = currentLanguage == "zh" ? ChinesePreloadCharacters : (currentLanguage == "ko" ? KoreanPreloadCharacters : JapanesePreloadCharacters);
					int underhang;
					StringSize(preloadStr, out underhang);
					// Height grows by the difference when the ASCII underhang exceeds the CJK one.
					// For example, with fontUnderhang 4 and a CJK underhang of 1, Height rises by
					// 3.
					if (fontUnderhang > underhang)
						Height += fontUnderhang - underhang;
				}
			}

			if (resized && AtlasResized != null)
				AtlasResized(this, EventArgs.Empty);
		}

		/// <summary>
		/// Marks glyphs whose region lives in the resized atlas as not uploaded, so the next
		/// ResetRegions re-renders them, then forwards the event.
		/// </summary>
		void HandleAtlasResized(object sender, EventArgs e)
		{
			foreach (var kvp in glyphs)
			{
				if (kvp.Value.region != null && kvp.Value.region.Atlas == sender)
					kvp.Value.regionSet = false;
			}

			if (AtlasResized != null)
				AtlasResized(this, EventArgs.Empty);
		}

		/// <summary>
		/// The finalizer path skips disposing the FreeType faces but still drops references and
		/// disposes the atlas.
		/// </summary>
		~FNFont() 
		{
			Dispose(false);
		}

		public void Dispose() 
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) 
		{
			if (disposing)
			{
				if (face != null)
					face.Dispose();
				if (backUpFace != null)
					backUpFace.Dispose();
				if (japaneseBackUpFace != null)
					japaneseBackUpFace.Dispose();
			}
			face = null;
			backUpFace = null;
			japaneseBackUpFace = null;

			glyphs = null;
			if (Atlas != null)
			{
				Atlas.AtlasResized -= HandleAtlasResized;
				Atlas.Dispose();
				Atlas = null;
			}
		}

		public IFNImageAtlas Atlas { get; private set; }
		public string FaceName { get; }
		public float Size { get; }
		public bool Underline { get; }
		public bool StrikeThrough { get; }
		public int Height { get; private set; }
		public int Underhang { get { return fontUnderhang; } }

		// glyphs

		public FNFontGlyph GetGlyph(char unicode)
		{
			if (glyphs.ContainsKey(unicode))
				return glyphs[unicode];
			if (unicode == DefaultSpecialChar)
			{
				FNImageAtlasRegion region = Atlas.CreateRegion(4, 4);
				byte[] data = new byte[Atlas.Depth * 4 * 4];
				for (int i = 0; i < data.Length; i++)
					data[i] = 255;
				bool regionSet = Atlas.SetRegion(region, data, 0);
				FNFontGlyph glyph = new FNFontGlyph(DefaultSpecialChar, region, PointF.Empty);
				glyph.regionSet = regionSet;
				glyphs [unicode] = glyph;
				return glyph;
			}
			else if (LoadGlyphs(unicode.ToString()) == 0)
				return glyphs [unicode];
			return null;
		}

		/// <summary>
		/// Yields exactly one entry per UTF-16 char, including each half of a surrogate pair, which
		/// GetArrays relies on when allocating rectangles.
		/// </summary>
		public FNFontGlyphList GetGlyphs(string unicode)
		{
			FNFontGlyphList list = new FNFontGlyphList();
			for (int i = 0; i < unicode.Length; i++)
			{
				FNFontGlyph glyph = GetGlyph(unicode[i]);
				if (glyph == null)
					glyph = GetGlyph(DefaultSpecialChar);
				list.Add(glyph);
			}
			return list;
		}

		/// <summary>
		/// Both are called by the cache while it holds its list lock.
		/// </summary>
		private void PauseInternal()
		{
			Atlas.Pause();
		}

		private void ResumeInternal()
		{
			Atlas.Resume();

			// reset the re-created textures with the current glyph textures
			ResetRegions();
		}

		/// <summary>
		/// Re-uploads each glyph whose region belongs to an unpaused atlas and is not yet set. The
		/// placeholder is refilled white; other glyphs are re-rendered with the same flags as
		/// LoadGlyphs, and an empty bitmap yields an empty region.
		/// </summary>
		void ResetRegions()
		{
			foreach (var kvp in glyphs)
			{
				if (kvp.Value.region != null && !kvp.Value.region.Atlas.Paused && !kvp.Value.regionSet)
				{
					if (kvp.Value.unicode == DefaultSpecialChar)
					{
						byte[] data = new byte[Atlas.Depth * 4 * 4];
						for (int i = 0; i < data.Length; i++)
							data[i] = 255;
						kvp.Value.regionSet = Atlas.SetRegion(kvp.Value.region, data, 0);
						continue;
					}

					FTLoad flags = FTLoad.DEFAULT;
					// With Hinting on, the FreeType autohinter is forced; with it off, both
					// autohinting and native hinting are disabled.
					FTLoad target = FTLoad.RENDER | (Hinting ? FTLoad.FORCE_AUTOHINT : FTLoad.NO_AUTOHINT | FTLoad.NO_HINTING);
					// At depth 3, glyphs render for LCD subpixel output with a light filter, which
					// makes the bitmap width three bytes per pixel.
					if (Atlas.Depth == 3)
					{
						FTLibrary.SetLcdFilter(FTLcdFilter.LIGHT);
						flags = FTLoad.TARGET_LCD;
					}

					uint charIndex;
					Face whichFace = GetFace(kvp.Value.unicode, out charIndex);
					whichFace.LoadGlyph(charIndex, flags | target);

					FTGlyphSlot glyphSlot = whichFace.Glyph;
					if (glyphSlot.bitmap.buffer != IntPtr.Zero && glyphSlot.bitmap.width != 0 && glyphSlot.bitmap.rows != 0)
					{
						kvp.Value.regionSet = Atlas.SetRegion(kvp.Value.region, glyphSlot.bitmap.buffer, glyphSlot.bitmap.pitch);
					}
					else
					{
						kvp.Value.region = new FNImageAtlasRegion(Atlas, Rectangle.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Each character is rendered once with hinting for the bitmap and once without hinting for
		/// its advance. Repeated characters overwrite their dictionary entry. Kerning is then
		/// computed for the string, and ResetRegions retries uploads that failed. The return value
		/// is always 0.
		/// </summary>
		public int LoadGlyphs(string unicode)
		{
			int underhang = 0;
			for (int i = 0; i < unicode.Length; i++)
			{
				FTLoad flags = FTLoad.DEFAULT;
				FTLoad target = FTLoad.RENDER | (Hinting ? FTLoad.FORCE_AUTOHINT : FTLoad.NO_AUTOHINT | FTLoad.NO_HINTING);
				if (Atlas.Depth == 3)
				{
					FTLibrary.SetLcdFilter(FTLcdFilter.LIGHT);
					flags = FTLoad.TARGET_LCD;
				}

				uint charIndex;
				Face whichFace = GetFace(unicode[i], out charIndex);
				whichFace.LoadGlyph(charIndex, flags | target);
				Point offset = Point.Empty;

				FTGlyphSlot glyphSlot = whichFace.Glyph;
				bool regionSet = false;

				// set offsets 
				offset.Y = glyphSlot.bitmap_top;
				offset.X = glyphSlot.bitmap_left;

				// handle bitmap data
				FNImageAtlasRegion region;
				if (glyphSlot.bitmap.buffer != IntPtr.Zero && glyphSlot.bitmap.width != 0 && glyphSlot.bitmap.rows != 0)
				{
					// The width is divided by Depth because LCD rendering packs three bytes per
					// pixel, so a 30-byte row becomes a 10-pixel region.
					region = Atlas.CreateRegion((int)(glyphSlot.bitmap.width / Atlas.Depth), (int)glyphSlot.bitmap.rows);
					regionSet = Atlas.SetRegion(region, glyphSlot.bitmap.buffer, glyphSlot.bitmap.pitch);
				}
				else
				{
					region = new FNImageAtlasRegion(Atlas, Rectangle.Empty);
				}

				// create glyph
				FNFontGlyph glyph = new FNFontGlyph(unicode[i], region, offset);

				// load glyph advance with no hinting (for accurate size)
				whichFace.LoadGlyph(charIndex, flags | FTLoad.RENDER | FTLoad.NO_HINTING);

				// advance is the pen advance, NOT the amount of space rendered!
				glyph.advance = new SizeF(glyphSlot.advance.x / 64.0f, glyphSlot.advance.y / 64.0f);

				glyph.regionSet = regionSet;
				glyphs[glyph.unicode] = glyph;
			}

			GenerateKerning(unicode);
			ResetRegions();

			return underhang;
		}

		/// <summary>
		/// For each character in the string, this pairs its glyph with every cached glyph except
		/// the placeholder, in both orders, and stores only nonzero values converted from 26.6
		/// fixed point. A value is kept on the right-hand glyph under the left neighbour's char,
		/// matching GetKerning(prev) in StringSize and GetArrays. Both indices come from the first
		/// glyph's face, and the cost grows with the cache size.
		/// </summary>
		public void GenerateKerning(string unicode)
		{
			// generate kerning
			for (int i = 0; i < unicode.Length; i++)
			{
				FNFontGlyph glyph = GetGlyph(unicode[i]);
				if (glyph != null)
				{
					Face whichFace;
					uint charIndex;
					whichFace = GetFace(glyph.unicode, out charIndex);

					foreach (var kvp in glyphs)
					{
						if (kvp.Key != DefaultSpecialChar)
						{
							FNFontGlyph seconGlyph = kvp.Value;
							uint cachedindex = whichFace.GetCharIndex(seconGlyph.unicode);
							FTVector kerning;
							whichFace.GetKerning(cachedindex, charIndex, FTKerningMode.UNFITTED, out kerning);
							if (kerning.x != 0)
								glyph.kernings[seconGlyph.unicode] = new FNFontKerning(seconGlyph.unicode, kerning.x / 64.0f);
							whichFace.GetKerning(charIndex, cachedindex, FTKerningMode.UNFITTED, out kerning);
							if (kerning.x != 0)
								seconGlyph.kernings[glyph.unicode] = new FNFontKerning(glyph.unicode, kerning.x / 64.0f);
						}
					}
				}
			}
		}

		/// <summary>
		/// Index 0 means the face has no glyph for the character, so the lookup falls through to
		/// the backup and then, for language "ja", to the Japanese backup. If none has it, the last
		/// face tried is returned with index 0.
		/// </summary>
		public FreeType.Face GetFace(char unicode, out uint index)
		{
			Face whichFace = face;
			index = whichFace.GetCharIndex(unicode);
			if (backUpFace != null && index == 0)
			{
				whichFace = backUpFace;
				index = whichFace.GetCharIndex(unicode);
			}
			if (FNRes.Loader.Language == "ja" && japaneseBackUpFace != null && index == 0)
			{
				whichFace = japaneseBackUpFace;
				index = whichFace.GetCharIndex(unicode);
			}
			return whichFace;
		}

		// strings

		public Size StringSize(FNFontGlyphList glyphs, out int underhang)
		{
			SizeF size = SizeF.Empty;
			float maxUnderhang = 0;
			FNFontGlyph prev = null;
			// These default to space when no glyph raises them.
			char charWithMaxHeight = (char)32;
			char charWithMaxUnderhang = (char)32;

			foreach (FNFontGlyph glyph in glyphs)
			{
				if (glyph != null && glyph.region != null)
				{
					float glyphUnderhang = glyph.region.Height - glyph.offset.Y;
					if (glyphUnderhang > maxUnderhang)
					{
						maxUnderhang = glyphUnderhang;
						charWithMaxUnderhang = glyph.unicode;
					}
					
					float noUnderhangHeight = glyph.region.Height - glyphUnderhang;
					if (noUnderhangHeight > size.Height)
					{
						size.Height = noUnderhangHeight;
						charWithMaxHeight = glyph.unicode;
					}
					
					size.Width += glyph.advance.Width + (prev != null ? glyph.GetKerning(prev.unicode) : 0);
					prev = glyph;
				}
			}
			underhang = (int)maxUnderhang;
			size.Width = (float)Math.Ceiling(size.Width);
			size.Height += maxUnderhang;

			// While the entry still holds the seed list, any measurement replaces it with the
			// tallest and deepest characters found.
			if (MinimumPreloadFontsDictionary[FaceName] == DefaultFontPreloadCharacters)
			{
				MinimumPreloadFontsDictionary [FaceName] = charWithMaxHeight.ToString () + charWithMaxUnderhang.ToString ();
			}
			return size.ToSize();
		}

		public Size StringSize(string text, out FNFontGlyphList glyphs, out int underhang)
		{
			glyphs = GetGlyphs(text);
			return StringSize(glyphs, out underhang);
		}

		public Size StringSize(string text, out int underhang)
		{
			FNFontGlyphList glyphs;
			return StringSize(text, out glyphs, out underhang);
		}

		public Size StringSize(string text)
		{
			int underhang;
			return StringSize(text, out underhang);
		}

		/// <summary>
		/// A single line is measured exactly. Multiple lines take the widest width and the font
		/// Height per line, so "ab\ncd" at Height 16 is 32 high, and a trailing newline adds one
		/// more line.
		/// </summary>
		public Size MultiLineStringSize(string text)
		{
			Size size = new Size (0, 0);
			string[] lines = text.Split('\n');
			if (lines.Length == 1)
			{
				size = StringSize(text);
			}
			else
			{
				foreach (var line in lines)
				{
					Size lineSize = StringSize(line);
					if (lineSize.Width > size.Width)
						size.Width = lineSize.Width;
					size.Height += Height;
				}
			}
			return size;
		}

		// using Arrays

		public Size GetArrays(FNArrays textArrays, FNArrays lineArrays, string text, Color color, out FNFontGlyphList glyphs, out int underhang)
		{
			Size stringSize = StringSize(text, out glyphs, out underhang);
			stringSize.Height = Height;
			underhang = Underhang;

			textArrays.AllocRects(text.Length, true, true);
			// One line rectangle is allocated for each of underline and strike-through that is
			// enabled.
			if (lineArrays != null)
			{
				if (Underline || StrikeThrough)
					lineArrays.AllocRects((Underline ? 1 : 0) + (StrikeThrough ? 1 : 0), false, true);
				else
					lineArrays.Clear();
			}

			float adv = 0;
			FNFontGlyph prev = null;
			FNMultiAtlasArrays multiAtlasArrays = textArrays as FNMultiAtlasArrays;
 
			foreach (FNFontGlyph glyph in glyphs)
			{
				// Kerning is added before a glyph is placed and its advance after, so adv ends as
				// the full pen width that sets the line length.
				adv += (prev != null ? glyph.GetKerning(prev.unicode) : 0);
				float x0 = (int)Math.Round(adv + glyph.offset.X);
				float x1 = (int)(x0 + glyph.region.Width);
				float y1 = stringSize.Height - underhang + glyph.region.Height - glyph.offset.Y;
				float y0 = (int)(y1 - glyph.region.Height);
				if (multiAtlasArrays != null)
					multiAtlasArrays.AddRect(glyph.region.Atlas, x0, y0, x1, y1, glyph.region.TopLeft.X, glyph.region.TopLeft.Y, glyph.region.BottomRight.X, glyph.region.BottomRight.Y, color);
				else
					textArrays.AddRect(x0, y0, x1, y1, glyph.region.TopLeft.X, glyph.region.TopLeft.Y, glyph.region.BottomRight.X, glyph.region.BottomRight.Y, color);
				adv += glyph.advance.Width;
				prev = glyph;
			}

			if (lineArrays != null)
			{
				FNMultiAtlasArrays multiAtlasLineArrays = lineArrays as FNMultiAtlasArrays;
				if (Underline)
				{
					float y0 = (stringSize.Height - underhang) + 1;
					float y1 = y0 + FNCanvas.Scale(1);
					if (multiAtlasLineArrays != null)
						multiAtlasLineArrays.AddRect(0, y0, adv, y1, color);
					else
						lineArrays.AddRect(0, y0, adv, y1, color);
				}
				if (StrikeThrough)
				{
					// Placed at three fifths of the baseline depth and truncated, so a baseline at
					// 12 gives 7.2, which becomes 7.
					float y0 = (int)((stringSize.Height - underhang) / 5.0f * 3.0f);
					float y1 = y0 + FNCanvas.Scale(1);
					if (multiAtlasLineArrays != null)
						multiAtlasLineArrays.AddRect(0, y0, adv, y1, color);
					else
						lineArrays.AddRect(0, y0, adv, y1, color);
				}
			}

			return stringSize;
		}

		public SizeF GetArrays(FNArrays textArrays, FNArrays lineArrays, string text, Color color)
		{
			int underhang;
			FNFontGlyphList glyphs;
			return GetArrays(textArrays, lineArrays, text, color, out glyphs, out underhang);
		}

		/// <summary>
		/// Holds the fonts keyed by face name, size, underline and strike-through. Each operation
		/// locks the list and runs eviction.
		/// </summary>
		private class FNFontCache : IDisposable
		{
			/// <summary>
			/// The size is a soft capacity; fonts idle past the maximum age are evicted even below
			/// it.
			/// </summary>
			public const int DEFAULT_CACHE_SIZE = 25;
			public const int DEFAULT_MIN_AGE_SECONDS = 2;
			public const int DEFAULT_MAX_AGE_SECONDS = 600;

			private TimeSpan minAge;
			private TimeSpan maxAge;
			private FNFontList fonts = new FNFontList();

			public FNFontCache(int size = DEFAULT_CACHE_SIZE, int minAgeSec = DEFAULT_MIN_AGE_SECONDS, int maxAgeSec = DEFAULT_MAX_AGE_SECONDS)
			{
				Size = size;
				minAge = TimeSpan.FromSeconds(minAgeSec);
				maxAge = TimeSpan.FromSeconds(maxAgeSec);
			}

			public void Dispose()
			{
				lock (fonts)
				{
					foreach (FNFont font in fonts)
						font.Dispose();
					fonts.Clear();
				}
			}

			public int Size { get; set; }

			/// <summary>
			/// Size matching uses exact float equality, which the rounding in FNFont.Load keeps
			/// stable. The preload flag matters only when a font is created; an existing font is
			/// returned as built.
			/// </summary>
			public FNFont Load(FNCanvas canvas, string faceName, float size, bool underline = false, bool strikeThrough = false, bool preload = true)
			{
				FNFont font = null;
				lock (fonts)
				{
					font = fonts.Find(f => f.FaceName == faceName && f.Size == size && f.Underline == underline && f.StrikeThrough == strikeThrough);
					if (font == null)
					{
						font = new FNFont(canvas, faceName, size, underline, strikeThrough, preload);
						fonts.Add(font);
					}
					else
						font.AddRef();
					RemoveStaleFonts();
				}
				return font;
			}

			public bool Unload(FNFont font)
			{
				lock (fonts)
				{
					RemoveStaleFonts();
					if (fonts.Contains(font))
					{
						font.DecRef();
						return true;
					}
					return false;
				}
			}

			public void Pause()
			{
				lock (fonts)
				{
					RemoveStaleFonts();
					foreach (FNFont font in fonts)
						font.PauseInternal();
				}
			}

			public void Resume()
			{
				lock (fonts)
				{
					RemoveStaleFonts();
					foreach (FNFont font in fonts)
						font.ResumeInternal();
				}
			}

			/// <summary>
			/// Re-initializes without preload, which gives the smaller atlas and measures only each
			/// face's minimum preload characters.
			/// </summary>
			public void Recontext()
			{
				lock (fonts)
				{
					RemoveStaleFonts();
					foreach (FNFont font in fonts)
						font.Initialize(FNFont.canvas, false);
				}
			}

			/// <summary>
			/// Candidates have no references and have been idle longer than minAge, longest idle
			/// first. Removal continues while the list exceeds Size or the candidate is past
			/// maxAge. For example, with 27 fonts, Size 25 and candidates idle 700s, 10s and 5s,
			/// the first two are removed and the loop stops at the 5s one.
			/// </summary>
			private int RemoveStaleFonts()
			{
				lock (fonts)
				{
					int removed = 0;
					DateTime now = DateTime.UtcNow;
					List<FNFont> staleFonts = fonts.FindAll(f => f.RefCount == 0 && now - f.lastReferencedTime > minAge).OrderBy(f => f.lastReferencedTime).ToList();
					foreach (FNFont font in staleFonts)
					{
						if (fonts.Count <= Size && !(now - font.lastReferencedTime > maxAge))
							break;
						if (fonts.Remove(font))
						{
							font.Dispose();
							removed++;
						}
					}
					return removed;
				}
			}
		}
	}
}
