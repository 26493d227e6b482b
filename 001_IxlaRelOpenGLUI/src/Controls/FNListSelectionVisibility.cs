using System.Collections.Generic;

#if __ANDROID__
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using OpenTK.Graphics.ES20;
#if OPENTK_1
using OpenTK.Platform.Android;
#elif OPENTK_4
using OpenTK.Core;
using OpenTK.Windowing.Common;
using OpenTK.Platform.Android;
#endif
#elif __MAC__
using AppKit;
using CoreAnimation;
using CoreGraphics;
using ObjCRuntime;
using OpenTK.Graphics.OpenGL;
#else
using OpenTK.Graphics.ES20;
using ObjCRuntime;
#endif

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// List selection visibility.
	/// </summary>
	/// <remarks>
	/// Specifies whether row selection should be not shown, shown when the list is focued, or always shown.
	/// </remarks>
	public enum FNListSelectionVisibility
	{
		/// <summary>
		/// Selection is not shown unless <see cref="FNList.MouseOverSelection"/> is true.
		/// </summary>
		Never,

		/// <summary>
		/// Selection is shown only when the list is focused.
		/// </summary>
		WhenFocused,

		/// <summary>
		/// Selection is always shown.
		/// </summary>
		Always
	}
}
