/*
 * Checks the resource loaders against this assembly's embedded string tables, drawables and
 * assets. It covers which table a language and prefix pick, that images are cached per key and
 * counted by GetInfo, that asset streams and asset files read alike, and that density values
 * follow the device's DisplayMetrics. Tests that change the static ForceLanguage, the UI culture
 * or the shared metrics put them back in finally blocks, so later tests see them unchanged.
 */
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using Android.App;
using Android.Util;
using IxlaRel.OpenGL.Res;
using Xunit;

namespace Tests.Res
{
	public class FNResLoaderTests
	{
		// This assembly embeds Tests.en/de/app_en/app_fr/Extra.resources, each mapping "Table" to its own name.
		private static readonly Assembly tables = typeof(FNResLoaderTests).Assembly;

		private static string Table(FNResLoaderBase loader)
		{
			return loader.GetString("Table");
		}

		[Fact]
		public void StringTablesFollowTheLanguageAndFallBack()
		{
			CultureInfo ui = CultureInfo.CurrentUICulture;
			CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
			try
			{
				// ForceLanguage is static and wins over the UI culture, as the "fr" case below
				// shows, so it is cleared before the first loaders are built.
				FNResLoaderBase.ForceLanguage = null;
				FNResLoader plain = new FNResLoader(null, tables);
				FNResLoader prefixed = new FNResLoader(null, tables, "app_");
				FNResLoader unmatched = new FNResLoader(null, tables, "web_");
				FNResLoader named = new FNResLoader(tables, "Extra", "app_");
				// The UI language, but prefixed English beats the plain table in that language.
				Assert.Equal(("de", "app_en", "de", "Extra"), (Table(plain), Table(prefixed), Table(unmatched), Table(named)));

				// No plain "fr" table: English; the prefixed language comes first; named loaders keep their table.
				FNResLoaderBase.ForceLanguage = "fr";
				Assert.Equal(("en", "app_fr", "en", "Extra"), (Table(plain), Table(prefixed), Table(unmatched), Table(named)));
				// Language reports the table that was actually picked: the plain loader fell back
				// to en, while the prefixed one found app_fr.
				Assert.Equal(("en", "fr"), (plain.Language, prefixed.Language));
			}
			finally
			{
				FNResLoaderBase.ForceLanguage = null;
				CultureInfo.CurrentUICulture = ui;
			}
		}

		[Fact]
		public void ImagesAreLoadedOnceAndThenCached()
		{
			FNResLoader loader = new FNResLoader(null, tables);
			// The counters are static and shared by every loader, so the test compares differences
			// from this baseline rather than absolute values.
			FNResLoaderBase.GetInfo(out int loaded, out int cached);

			FNBitmap image = loader.GetImage("fn_test");
			Assert.Equal(new Size(5, 3), image.Size);
			Assert.Same(image, loader.GetImage("fn_test"));
			Assert.Same(image, loader.GetUnscaledImage("fn_test"));
			// The pre-multiplied flag is part of the cache key.
			Assert.NotSame(image, loader.GetImage("fn_test", true));

			FNBitmap asset = loader.GetAssetImage("logo");
			Assert.Equal(new Size(4, 2), asset.Size);
			Assert.Same(asset, loader.GetAssetImage("logo"));

			FNResLoaderBase.GetInfo(out int nowLoaded, out int nowCached);
			// Three images are loaded: fn_test, its pre-multiplied variant and logo. The repeated
			// calls above return the same objects rather than new ones.
			Assert.Equal((3, 3), (nowLoaded - loaded, nowCached - cached));
			Assert.Equal(new Size(5, 3), new FNResLoader(null, tables).GetUnscaledImage("fn_test").Size);
		}

		[Fact]
		public void AssetFilesAreRead()
		{
			FNResLoader loader = new FNResLoader(null, tables);
			using (StreamReader reader = new StreamReader(loader.GetAssetStream("readme.txt")))
				Assert.Equal("asset text\n", reader.ReadToEnd());
			Assert.Equal("asset text\n", loader.GetAssetFile("readme.txt"));
		}

		[Theory]
		[InlineData(DisplayMetricsDensity.Xhigh, 2.0f, "XHDPI")]
		[InlineData(DisplayMetricsDensity.Tv, 1.33125f, "TVDPI")]
		[InlineData((DisplayMetricsDensity)300, 1.875f, "300")]
		public void DensityFollowsTheDevice(DisplayMetricsDensity dpi, float density, string name)
		{
			DisplayMetrics metrics = Application.Context.Resources.DisplayMetrics;
			metrics.DensityDpi = dpi;
			metrics.Density = density;
			try
			{
				FNResLoader loader = new FNResLoader(null, tables);
				// For 300 dpi at density 1.875, DPI and RealDPI both give 300, Scale and RealScale
				// give 1.875, and DpiName is just the number.
				Assert.Equal(((int)dpi, density, (int)dpi, density, name), (loader.DPI, loader.Scale, loader.RealDPI, loader.RealScale, loader.DpiName));
			}
			finally
			{
				// Restores Medium and 1.0 so that later tests on the shared DisplayMetrics do not
				// see this density.
				metrics.DensityDpi = DisplayMetricsDensity.Medium;
				metrics.Density = 1.0f;
			}
		}
	}
}
