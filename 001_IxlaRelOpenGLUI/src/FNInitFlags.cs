using System;

#if __IOS__
using UIKit;
using OpenTK.Graphics.ES20;
#if OPENTK_1
using OpenTK.Platform.iPhoneOS;
#elif OPENTK_4
using OpenTK.Core;
using OpenTK.Windowing.Common;
using OpenTK.Platform.iOS;
#endif
using Touch = IxlaRel.OpenGL.UI.FNTouch;
#elif __ANDROID__
using Android.App;
using Android.Content;
using Android.Graphics;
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
using IxlaRel.OpenGL.UI.Controls;
#elif __MAC__
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
	#if OPENTK_1
using OpenTK.Graphics.OpenGL;
	#endif
#endif

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Init flags used by the <see cref="FNCanvas"/> class.  Initialization flags tell when the <see cref="FNCanvas"/> instance
	/// is ready for initialization to be performed.
	/// </summary>
	[Flags]
	public enum FNInitFlags
	{
		/// <summary>
		/// No flag set.  <see cref="FNCanvas"/> isn't ready for initialization.
		/// </summary>
		None = 0x0000,

		/// <summary>
		/// Loaded flag.  Indicates the window has had its Load event called, meaning the <see cref="FNCanvas"/> instance is
		/// ready to be initialized.
		/// </summary>
		Loaded = 1,

		/// <summary>
		/// Initialized flag.  Indicates the <see cref="FNCanvas"/> instance is fully initialized.  <see cref="FNControl"/>
		/// instances can now be created.
		/// </summary>
		Initialized = 2,

		/// <summary>
		/// All flags.  <see cref="FNCanvas"/> is fully initialized and can now display controls.
		/// </summary>
		All = Loaded + Initialized,
	}
}
