/*
 * Serves the UI library's built-in resources through static properties, so nothing is loaded until
 * a property is read. Shader text comes straight from this assembly's manifest resources, and each
 * NP property strips the precision lines from that same text. Images, icons and the ellipsis
 * string go through one shared FNResLoader by fixed resource names, and the first such read builds
 * that loader. Shader reads never touch the loader, so they work before it exists.
 */
using System;
using System.IO;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// The UI library's own resources: the loader over this assembly (display scale, string table),
	/// the shader sources embedded in it, and its drawables, loaded on first use and cached by the
	/// loader.
	/// </summary>
	public static class FNRes
	{
		// Created on first use, so the host's display metrics exist by then.
		private static readonly Lazy<FNResLoader> loader = new Lazy<FNResLoader>(() => new FNResLoader(null, typeof(FNRes).Assembly));

		/// <summary>
		/// The first read of this, or of any Image, Icon or Str property, creates the loader.
		/// </summary>
		public static FNResLoader Loader
		{
			// Lazy<T> in its default mode builds the loader once, even when threads race on the
			// first read, and later reads return that same instance.
			get { return loader.Value; }
		}

		/// <summary>
		/// GLSL sources; the NP variants carry no precision qualifiers for contexts that reject them.
		/// </summary>
		public static class Files
		{
			/// <summary>
			/// Each read opens and reads the resource again, because the text is not kept here. A
			/// caller that needs the source twice pays for two reads.
			/// </summary>
			public static string ColorVertexShader { get { return Read("ColorVertexShader"); } }
			public static string ColorFragmentShader { get { return Read("ColorFragmentShader"); } }
			/// <summary>
			/// Built from the full source on every read, so the NP text matches the embedded file
			/// except for its precision lines.
			/// </summary>
			public static string ColorVertexShaderNP { get { return WithoutPrecision(ColorVertexShader); } }
			public static string ColorFragmentShaderNP { get { return WithoutPrecision(ColorFragmentShader); } }
			public static string ImageVertexShader { get { return Read("ImageVertexShader"); } }
			public static string ImageFragmentShader { get { return Read("ImageFragmentShader"); } }
			public static string ImageVertexShaderNP { get { return WithoutPrecision(ImageVertexShader); } }
			public static string ImageFragmentShaderNP { get { return WithoutPrecision(ImageFragmentShader); } }
			// Text places its glyph quads the way images place theirs.
			public static string TextVertexShader { get { return ImageVertexShader; } }
			public static string TextFragmentShader { get { return Read("TextFragmentShader"); } }
			/// <summary>
			/// The text vertex source is the image one, so this gives the same text as
			/// ImageVertexShaderNP.
			/// </summary>
			public static string TextVertexShaderNP { get { return WithoutPrecision(TextVertexShader); } }
			public static string TextFragmentShaderNP { get { return WithoutPrecision(TextFragmentShader); } }

			/// <summary>
			/// Takes the bare shader name: ColorVertexShader, for example, resolves to
			/// IxlaRel.OpenGL.UI.Shaders.ColorVertexShader.glsl.
			/// </summary>
			private static string Read(string name)
			{
				// GetManifestResourceStream returns null for a name the assembly does not embed,
				// and StreamReader then throws ArgumentNullException. A misspelled name therefore
				// fails on its first read instead of yielding empty text.
				using (Stream stream = typeof(FNRes).Assembly.GetManifestResourceStream("IxlaRel.OpenGL.UI.Shaders." + name + ".glsl"))
				using (StreamReader reader = new StreamReader(stream))
					return reader.ReadToEnd();
			}

			private static string WithoutPrecision(string source)
			{
				// Splitting only on '\n' keeps any '\r' at the end of each line, so joining with
				// '\n' restores CRLF text unchanged. TrimStart lets an indented line such as '
				// precision mediump float;' be dropped too. The match needs a space after the
				// keyword.
				return string.Join("\n", Array.FindAll(source.Split('\n'), line => !line.TrimStart().StartsWith("precision ")));
			}
		}

		/// <summary>
		/// Each property asks the shared loader for a named drawable on every read. The names take
		/// the form fn_&lt;name&gt;, with a _pressed or _disabled suffix for the state variants.
		/// </summary>
		public static class Image
		{
			public static FNBitmap AnchorCenter { get { return Loader.GetImage("fn_anchor_center"); } }
			public static FNBitmap AnchorLeft { get { return Loader.GetImage("fn_anchor_left"); } }
			public static FNBitmap AnchorRight { get { return Loader.GetImage("fn_anchor_right"); } }
			public static FNBitmap Badge { get { return Loader.GetImage("fn_badge"); } }
			public static FNBitmap Bar { get { return Loader.GetImage("fn_bar"); } }
			public static FNBitmap Bullet { get { return Loader.GetImage("fn_bullet"); } }
			public static FNBitmap ButtonBlue { get { return Loader.GetImage("fn_button_blue"); } }
			public static FNBitmap ButtonBluePressed { get { return Loader.GetImage("fn_button_blue_pressed"); } }
			public static FNBitmap ButtonDisabled { get { return Loader.GetImage("fn_button_disabled"); } }
			public static FNBitmap MenuCheck { get { return Loader.GetImage("fn_menu_check"); } }
			public static FNBitmap MenuCheckDisabled { get { return Loader.GetImage("fn_menu_check_disabled"); } }
			public static FNBitmap SegmentOff { get { return Loader.GetImage("fn_segment_off"); } }
			public static FNBitmap SegmentOffDisabled { get { return Loader.GetImage("fn_segment_off_disabled"); } }
			public static FNBitmap SegmentOn { get { return Loader.GetImage("fn_segment_on"); } }
			public static FNBitmap SegmentOnDisabled { get { return Loader.GetImage("fn_segment_on_disabled"); } }
			public static FNBitmap TabButton { get { return Loader.GetImage("fn_tab_button"); } }
			public static FNBitmap TabButtonDisabled { get { return Loader.GetImage("fn_tab_button_disabled"); } }
			public static FNBitmap TabButtonPressed { get { return Loader.GetImage("fn_tab_button_pressed"); } }
			/// <summary>
			/// The vertical segment images use the prefix fn_vsegment_ in their resource names
			/// rather than the word the property spells out.
			/// </summary>
			public static FNBitmap VerticalSegmentOffBottom { get { return Loader.GetImage("fn_vsegment_off_bottom"); } }
			public static FNBitmap VerticalSegmentOffBottomDisabled { get { return Loader.GetImage("fn_vsegment_off_bottom_disabled"); } }
			public static FNBitmap VerticalSegmentOffMiddle { get { return Loader.GetImage("fn_vsegment_off_middle"); } }
			public static FNBitmap VerticalSegmentOffMiddleDisabled { get { return Loader.GetImage("fn_vsegment_off_middle_disabled"); } }
			public static FNBitmap VerticalSegmentOffTop { get { return Loader.GetImage("fn_vsegment_off_top"); } }
			public static FNBitmap VerticalSegmentOffTopDisabled { get { return Loader.GetImage("fn_vsegment_off_top_disabled"); } }
			public static FNBitmap VerticalSegmentOnBottom { get { return Loader.GetImage("fn_vsegment_on_bottom"); } }
			public static FNBitmap VerticalSegmentOnBottomDisabled { get { return Loader.GetImage("fn_vsegment_on_bottom_disabled"); } }
			public static FNBitmap VerticalSegmentOnMiddle { get { return Loader.GetImage("fn_vsegment_on_middle"); } }
			public static FNBitmap VerticalSegmentOnMiddleDisabled { get { return Loader.GetImage("fn_vsegment_on_middle_disabled"); } }
			public static FNBitmap VerticalSegmentOnTop { get { return Loader.GetImage("fn_vsegment_on_top"); } }
			public static FNBitmap VerticalSegmentOnTopDisabled { get { return Loader.GetImage("fn_vsegment_on_top_disabled"); } }
		}

		/// <summary>
		/// Icon names carry an fn_icon_ prefix. The white variants put white before checkbox, as in
		/// fn_icon_white_checkbox_check, and have no disabled forms.
		/// </summary>
		public static class Icon
		{
			public static FNBitmap CheckboxCheck { get { return Loader.GetImage("fn_icon_checkbox_check"); } }
			public static FNBitmap CheckboxCheckDisabled { get { return Loader.GetImage("fn_icon_checkbox_check_disabled"); } }
			public static FNBitmap CheckboxEmpty { get { return Loader.GetImage("fn_icon_checkbox_empty"); } }
			public static FNBitmap CheckboxEmptyDisabled { get { return Loader.GetImage("fn_icon_checkbox_empty_disabled"); } }
			public static FNBitmap CheckboxPlus { get { return Loader.GetImage("fn_icon_checkbox_plus"); } }
			public static FNBitmap CheckboxPlusDisabled { get { return Loader.GetImage("fn_icon_checkbox_plus_disabled"); } }
			public static FNBitmap CheckboxWhiteCheck { get { return Loader.GetImage("fn_icon_white_checkbox_check"); } }
			public static FNBitmap CheckboxWhiteEmpty { get { return Loader.GetImage("fn_icon_white_checkbox_empty"); } }
			public static FNBitmap CheckboxWhitePlus { get { return Loader.GetImage("fn_icon_white_checkbox_plus"); } }
			public static FNBitmap CheckboxWhiteX { get { return Loader.GetImage("fn_icon_white_checkbox_x"); } }
			public static FNBitmap CheckboxX { get { return Loader.GetImage("fn_icon_checkbox_x"); } }
			public static FNBitmap CheckboxXDisabled { get { return Loader.GetImage("fn_icon_checkbox_x_disabled"); } }
			public static FNBitmap Chevron { get { return Loader.GetImage("fn_icon_chevron"); } }
			public static FNBitmap ChevronDisabled { get { return Loader.GetImage("fn_icon_chevron_disabled"); } }
			public static FNBitmap UpDown { get { return Loader.GetImage("fn_icon_up_down"); } }
			public static FNBitmap UpDownDisabled { get { return Loader.GetImage("fn_icon_up_down_disabled"); } }
		}

		/// <summary>
		/// Strings are fetched from the loader by key with GetString, not by a drawable name.
		/// </summary>
		public static class Str
		{
			/// <summary>
			/// Fetched on each access, so the text is whatever the loader returns for the Ellipsis
			/// key at that moment.
			/// </summary>
			public static string Ellipsis { get { return Loader.GetString("Ellipsis"); } }
		}
	}
}
