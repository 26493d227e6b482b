/*
 * Accessibility delegate attached to each virtual view. Every override except
 * OnInitializeAccessibilityNodeInfo only forwards to the base implementation. That one fills the
 * node on the canvas thread, marks it visible to the user even though the view is transparent, and
 * sets its class name from the virtual view's ClassName or from a type name.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Accessibility;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Automation
{
	public class FNVirtualViewAccessibilityDelegate : View.AccessibilityDelegate
	{
		private View view;
		private FNControl control;
		private bool isViewGroup;

		public FNVirtualViewAccessibilityDelegate(View view, FNControl control)
		{
			this.control = control;
			this.view = view;

			// Captured once from the view's runtime type; it decides which type name the node
			// falls back to.
			isViewGroup = view is ViewGroup;
		}

		public override bool DispatchPopulateAccessibilityEvent(View host, AccessibilityEvent e)
		{
			return base.DispatchPopulateAccessibilityEvent(host, e);
		}

		public override AccessibilityNodeProvider GetAccessibilityNodeProvider(View host)
		{
			return base.GetAccessibilityNodeProvider(host);
		}

		public override void OnInitializeAccessibilityEvent(View host, AccessibilityEvent e)
		{
			base.OnInitializeAccessibilityEvent(host, e);
		}

		public override void OnInitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfo info)
		{
			// IsAttachedToWindow requires KitKat or later. On those versions, detached views get
			// no node details; on older versions the check is skipped.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat ? view.IsAttachedToWindow : true) 
			{
				// The empty fail delegate leaves the node untouched when the control or canvas is
				// missing.
				FNAutomationUtil.RunOnCanvas(control, () => {
					base.OnInitializeAccessibilityNodeInfo(host, info);
					info.VisibleToUser = true;

					if (isViewGroup)
					{
						// Groups fall back to the control's type name, such as FNList; other views
						// fall back to the Android view's type name, such as EditText.
						info.ClassName = control.VirtualView.ClassName != null ? control.VirtualView.ClassName : control.GetType().Name.ToString();
					}
					else
					{
						info.ClassName = control.VirtualView.ClassName != null ? control.VirtualView.ClassName : view.GetType().Name.ToString();
					}
				}, () => {
				});
			}
		}

		public override void OnPopulateAccessibilityEvent(View host, AccessibilityEvent e)
		{
			base.OnPopulateAccessibilityEvent(host, e);
		}

		public override bool OnRequestSendAccessibilityEvent(ViewGroup host, View child, AccessibilityEvent e)
		{
			return base.OnRequestSendAccessibilityEvent(host, child, e);
		}

		public override bool PerformAccessibilityAction(View host, [GeneratedEnum] Android.Views.Accessibility.Action action, Bundle args)
		{
			return base.PerformAccessibilityAction(host, action, args);
		}

		public override void SendAccessibilityEvent(View host, [GeneratedEnum] EventTypes eventType)
		{
			base.SendAccessibilityEvent(host, eventType);
		}

		public override void SendAccessibilityEventUnchecked(View host, AccessibilityEvent e)
		{
			base.SendAccessibilityEventUnchecked(host, e);
		}
	}
}
