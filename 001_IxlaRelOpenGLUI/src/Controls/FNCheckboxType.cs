using OpenTK.Graphics.ES20;
using IxlaRel.OpenGL.UI;
#if __ANDROID__
using Android.Views.InputMethods;
using Android.Content.Res;
using Java.Nio;
#elif __IOS__
using UIKit;
using Foundation;
using CoreGraphics;
using OpenGLES;
using ObjCRuntime;
#elif __MAC__
#if OPENTK_1
using OpenTK.Graphics.OpenGL;
#elif OPENTK_4
using OpenTK.Core;
using OpenTK.Windowing.Common;
#endif

using AppKit;
using ObjCRuntime;
using CoreGraphics;
using Foundation;
#endif

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Checkbox type.
	/// </summary>
	/// <remarks>
	/// This is the type of checkbox image to use, i.e., <see cref="Check"/> (checked), <see cref="Plus"/> or
	/// <see cref="X"/>.
	/// </remarks>
	public enum FNCheckboxType
	{
		/// <summary>
		/// Check.  Use the default checked image from FNResources.
		/// </summary>
		Check,

		/// <summary>
		/// Plus.  Use the default plus image from FNResources.
		/// </summary>
		Plus,

		/// <summary>
		/// X.  Use the default X image from FNResources.
		/// </summary>
		X,

		/// <summary>
		/// White check.  Use the default white checked image from FNResources.
		/// </summary>
		WhiteCheck,

		/// <summary>
		/// White plus.  Use the default white plus image from FNResources.
		/// </summary>
		WhitePlus,

		/// <summary>
		/// White X.  Use the default white X image from FNResources.
		/// </summary>
		WhiteX,

		/// <summary>
		/// Custom.  Use the images provided in <see cref="FNCheckbox.Images"/>.
		/// </summary>
		Custom
	}
}
