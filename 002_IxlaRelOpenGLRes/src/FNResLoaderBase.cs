/*
 * Base for platform resource loaders, which open a localized strings resource from an assembly's
 * embedded resources and cache the images they load. Each instance adds itself to a static list
 * when built, so setting ForceLanguage reloads the strings of every loader under one lock.
 * GetImage, GetUnscaledImage and GetAssetImage search the loader's list by name and premultiplied
 * flag before calling the platform's abstract loading methods, and static counters record hits and
 * misses across all loaders.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

namespace IxlaRel.OpenGL.Res
{
	/// <summary>
	/// Save and ToBytes treat every value other than Jpeg as PNG.
	/// </summary>
	public enum FNBitmapFormat { Jpeg, Png };


	public abstract class FNResLoaderBase
	{
		#region Constructors and finalizer

		/// <summary>
		/// In a language-based loader, the strings file is picked from the UI culture or from
		/// ForceLanguage.
		/// </summary>
		public FNResLoaderBase(Assembly assembly, string prefix = "")
		{
			this.assembly = assembly;
			this.prefix = prefix;
			lock (syncObject)
				loaders.Add(this);
			LoadLanguageStrings();
		}

		/// <summary>
		/// In a named loader, the strings file is picked by this name rather than by language.
		/// </summary>
		public FNResLoaderBase(string name, Assembly assembly, string prefix = null)
		{
			this.name = name;
			this.assembly = assembly;
			this.prefix = prefix;
			lock (syncObject)
				loaders.Add(this);
			LoadNameStrings();
		}

		private void LoadLanguageStrings()
		{
			// determine the language to use for the strings
			language = string.IsNullOrEmpty(ForceLanguage) ? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName : ForceLanguage;
			// Only Brazilian Portuguese gets a regional file, searched as pt_BR; other Portuguese
			// cultures stay pt.
			if (language == "pt")
			{
				string name = CultureInfo.CurrentUICulture.Name;
				if (name == "pt-BR")
					language = name.Replace('-', '_');
			}

			 // if there's a prefix, look first in the strings list prefixed with it
			if (!string.IsNullOrEmpty(prefix))
			{
				if (OpenStringsResourceManager(language, prefix))
					return;
				if (OpenStringsResourceManager("en", prefix))
					return;
			}

			// open the strings file for the selected language without the prefix
			if (OpenStringsResourceManager(language, ""))
				return;

			// if we didn't find the strings file for the selected language, try the default (English)
			OpenStringsResourceManager("en", "");
		}

		private void LoadNameStrings()
		{
			// if there's a prefix, look first in the strings list prefixed with it
			if (!string.IsNullOrEmpty(prefix) && OpenStringsResourceManager(name, prefix))
				return;

			// open the strings file for the selected language without the prefix
			OpenStringsResourceManager(name, "");
		}

		#endregion


		#region ForceLanguage and Language

		protected static int numLoaded = 0;
		protected static int numCached = 0;

		protected static string forceLanguage = null;
		protected static List<FNResLoaderBase> loaders = new List<FNResLoaderBase>();
		private static object syncObject = new object();

		public static string ForceLanguage
		{
			get { return forceLanguage; }
			set
			{
				// Empty strings are stored as null, and loaders reload only when the value
				// actually changes.
				string val = !string.IsNullOrEmpty(value) ? value : null;
				lock (syncObject)
				{
					if (val != forceLanguage)
					{
						forceLanguage = val;
						foreach (FNResLoaderBase loader in loaders)
						{
							if (!string.IsNullOrEmpty(loader.name))
								loader.LoadNameStrings();
							else
								loader.LoadLanguageStrings();
						}
					}
				}
			}
		}

		public string Language
		{
			get { return language; }
		}

		#endregion


		#region Scale

		public virtual string DpiName
		{
			get
			{
				if (scale < 1.0f)
					return "LDPI";
				// For example, a scale of 1.5 gives HDPI, 2.0 gives XHDPI and 3.0 gives XXHDPI.
				if (scale < 1.2)
					return "MDPI";
				if (scale < 1.8)
					return "HDPI";
				if (scale < 2.5)
					return "XHDPI";
				if (scale < 3.5)
					return "XXHDPI";
				return "XXXHDPI";
			}
		}

		public int DPI
		{
			get { return dpi; }
		}

		public int RealDPI
		{
			get { return realDpi; }
		}

		public float Scale
		{
			get { return scale; }
		}

		public float RealScale
		{
			get { return realScale; }
		}

		#endregion


		#region Properties

		protected string name;
		protected string prefix;
		protected string language;

		protected int realDpi;
		protected int dpi;
		protected float realScale;
		protected float scale;

		protected Assembly assembly;
		protected ResourceManager stringsResourceManager;
		protected List<FNBitmap> images = new List<FNBitmap>();

		#endregion


		#region Methods

		/// <summary>
		/// If no strings resource matched, stringsResourceManager is still null here and the call
		/// throws.
		/// </summary>
		public string GetString(string name)
		{
			return stringsResourceManager.GetString(name);
		}

		public abstract FNBitmap GetImageInternal(string fileName, bool preMultiplied = false);
		public abstract FNBitmap GetUnscaledImageInternal(string fileName);
		public abstract Stream GetAssetStream(string fileName);
		public abstract string GetAssetFile(string fileName);
		public abstract FNBitmap GetAssetImageInternal(string fileName);

		public FNBitmap GetImage(string fileName, bool preMultiplied = false)
		{
			FNBitmap image = FindImage(fileName, preMultiplied);
			if (image == null)
			{
				image = GetImageInternal(fileName, preMultiplied);
				images.Add(image);
			}
			return image;
		}

		public FNBitmap GetUnscaledImage(string fileName)
		{
			// Looks up the same key as GetImage(name, false), so both share one cached entry,
			// whichever loaded it first.
			FNBitmap image = FindImage(fileName, false);
			if (image == null)
			{
				image = GetUnscaledImageInternal(fileName);
				images.Add(image);
			}
			return image;
		}

		public FNBitmap GetAssetImage(string fileName)
		{
			FNBitmap image = FindImage(fileName);
			if (image == null)
			{
				image = GetAssetImageInternal(fileName);
				images.Add(image);
			}
			return image;
		}

		protected FNBitmap FindImage(string fileName, bool preMultiplied = false)
		{
			// A match needs both the name and the premultiplied flag; every lookup counts as a hit
			// or a miss, and a miss is counted as a load.
			FNBitmap image = images.Find(delegate(FNBitmap image) { return image.Name == fileName && image.PreMultiplied == preMultiplied; });
			if (image != null)
				++numCached;
			else
				++numLoaded;
			return image;
		}

		#endregion


		#region Private methods

		private bool OpenStringsResourceManager(string language, string prefix = "")
		{
			// find the language file to be used for the strings
			string suffix = "." + prefix + language + ".resources";
			// The prefix is joined straight onto the language, e.g. prefix App_ and language fr
			// match any name ending in .App_fr.resources; the first matching manifest name wins.
			foreach (string filePath in assembly.GetManifestResourceNames())
			{
				if (filePath.EndsWith(suffix))
				{
					this.language = language;
					// Cutting the 10 characters of ".resources" gives the base name that
					// ResourceManager expects; language records the file actually found, so
					// Language reports the English fallback when that was used.
					stringsResourceManager = new ResourceManager(filePath.Substring(0, filePath.Length - 10), assembly);
					return true;
				}
			}
			return false;
		}

		#endregion


		/// <summary>
		/// The counters are static, so they cover lookups across every loader.
		/// </summary>
		public static void GetInfo(out int numLoaded, out int numCached)
		{
			numLoaded = FNResLoaderBase.numLoaded;
			numCached = FNResLoaderBase.numCached;
		}
	}
}
