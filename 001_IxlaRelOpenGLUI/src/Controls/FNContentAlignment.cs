#if __ANDROID__
using Android.Views.InputMethods;
using Android.Content.Res;
using Java.Nio;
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
#elif __IOS__
using UIKit;
using Foundation;
using CoreGraphics;
using OpenGLES;
using OpenTK.Graphics.ES20;
using ObjCRuntime;
#else
using OpenTK.Graphics.ES20;
#endif

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// Container content alignment.
	/// </summary>
	/// <remarks>
	/// This tells how the title text of a colllapsable container should be aligned, either left, right or center.
	/// </remarks>
	public enum FNContentAlignment
	{
		/// <summary>
		/// Text is to the right of the arrowhead.
		/// </summary>
		Left,

		/// <summary>
		/// Text is to the right of the arrowhead, and centered in the control.
		/// <summary>
		Center,

		/// <summary>
		/// Text is to the right flush right in the control.
		/// <summary>
		Right
	}
}
