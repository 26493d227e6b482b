/*
 * Mirrors an FNProgressBar as an Android ProgressBar with a range of 0 to 100, updated on the
 * canvas thread when the base ProgressChanged field is invoked.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Automation
{
	internal class FNProgressBarVirtualView : FNVirtualView
	{
		private FNProgressBar progressControl;
		private ProgressBar progressView;

		public FNProgressBarVirtualView(FNProgressBar control) : base(control, new ProgressBar(control.Canvas.Context))
		{
			progressControl = control;
			progressView = (ProgressBar)virtualView;
			ClassName = "ProgressBar";

			progressView.Max = 100;

			ProgressChanged += HandleControlProgressChanged;
		}

		public void HandleControlProgressChanged(object sender, EventArgs e)
		{
			RunOnCanvas(() =>
			{
				// Scales the control's fraction to the bar's range and truncates, so 0.375 becomes
				// 37.
				progressView.Progress = (int)(progressControl.Progress * 100f);
			});
		}
	}
}
