// Stand-in for Mono.Android's Android.Views.View, its accessibility part: the node and events a view gives accessibility services, through its delegate when it has one.
using System;
using Android.Graphics;
using Android.OS;
using Android.Views.Accessibility;
using Action = Android.Views.Accessibility.Action;

namespace Android.Views
{
	public partial class View
	{
		/// <summary>
		/// Takes over the view's accessibility calls; each default hands back to the view's own behaviour.
		/// </summary>
		public class AccessibilityDelegate : Java.Lang.Object
		{
			public virtual bool DispatchPopulateAccessibilityEvent(View host, AccessibilityEvent e) { return host.DispatchPopulateAccessibilityEventInternal(e); }
			public virtual AccessibilityNodeProvider GetAccessibilityNodeProvider(View host) { return null; }
			public virtual void OnInitializeAccessibilityEvent(View host, AccessibilityEvent e) { host.OnInitializeAccessibilityEventInternal(e); }
			public virtual void OnInitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfo info) { host.OnInitializeAccessibilityNodeInfoInternal(info); }
			public virtual void OnPopulateAccessibilityEvent(View host, AccessibilityEvent e) { host.OnPopulateAccessibilityEventInternal(e); }
			public virtual bool OnRequestSendAccessibilityEvent(ViewGroup host, View child, AccessibilityEvent e) { return true; }
			public virtual bool PerformAccessibilityAction(View host, Action action, Bundle args) { return host.PerformAccessibilityActionInternal(action, args); }
			public virtual void SendAccessibilityEvent(View host, EventTypes eventType) { host.SendAccessibilityEventInternal(eventType); }
			public virtual void SendAccessibilityEventUnchecked(View host, AccessibilityEvent e) { host.SendAccessibilityEventUncheckedInternal(e); }
		}

		private AccessibilityDelegate accessibilityDelegate;

		public event EventHandler Click;

		public virtual string ContentDescription { get; set; }
		public virtual ImportantForAccessibility ImportantForAccessibility { get; set; }

		public virtual void SetAccessibilityDelegate(AccessibilityDelegate @delegate)
		{
			accessibilityDelegate = @delegate;
		}

		public virtual AccessibilityNodeProvider AccessibilityNodeProvider
		{
			get { return accessibilityDelegate?.GetAccessibilityNodeProvider(this); }
		}

		/// <summary>
		/// The node an accessibility service reads for this view: its provider's when it has one.
		/// </summary>
		public AccessibilityNodeInfo CreateAccessibilityNodeInfo()
		{
			AccessibilityNodeProvider provider = AccessibilityNodeProvider;
			if (provider != null)
				return provider.CreateAccessibilityNodeInfo(AccessibilityNodeProvider.HostViewId);
			AccessibilityNodeInfo info = AccessibilityNodeInfo.Obtain(this);
			OnInitializeAccessibilityNodeInfo(info);
			return info;
		}

		/// <summary>
		/// Sends the clicked event before raising Click and plays no sound, unlike Android, which
		/// runs the click listener first and sends the event after it.
		/// </summary>
		public virtual bool PerformClick()
		{
			SendAccessibilityEvent(EventTypes.ViewClicked);
			Click?.Invoke(this, EventArgs.Empty);
			return Click != null;
		}

		#region Calls that go through the delegate

		public virtual void OnInitializeAccessibilityNodeInfo(AccessibilityNodeInfo info)
		{
			if (accessibilityDelegate != null)
				accessibilityDelegate.OnInitializeAccessibilityNodeInfo(this, info);
			else
				OnInitializeAccessibilityNodeInfoInternal(info);
		}

		public virtual bool PerformAccessibilityAction(Action action, Bundle arguments)
		{
			return (accessibilityDelegate != null) ? accessibilityDelegate.PerformAccessibilityAction(this, action, arguments) : PerformAccessibilityActionInternal(action, arguments);
		}

		public virtual void SendAccessibilityEvent(EventTypes eventType)
		{
			if (accessibilityDelegate != null)
				accessibilityDelegate.SendAccessibilityEvent(this, eventType);
			else
				SendAccessibilityEventInternal(eventType);
		}

		public virtual void SendAccessibilityEventUnchecked(AccessibilityEvent e)
		{
			if (accessibilityDelegate != null)
				accessibilityDelegate.SendAccessibilityEventUnchecked(this, e);
			else
				SendAccessibilityEventUncheckedInternal(e);
		}

		public virtual void OnInitializeAccessibilityEvent(AccessibilityEvent e)
		{
			if (accessibilityDelegate != null)
				accessibilityDelegate.OnInitializeAccessibilityEvent(this, e);
			else
				OnInitializeAccessibilityEventInternal(e);
		}

		public virtual bool DispatchPopulateAccessibilityEvent(AccessibilityEvent e)
		{
			return (accessibilityDelegate != null) ? accessibilityDelegate.DispatchPopulateAccessibilityEvent(this, e) : DispatchPopulateAccessibilityEventInternal(e);
		}

		public virtual void OnPopulateAccessibilityEvent(AccessibilityEvent e)
		{
			if (accessibilityDelegate != null)
				accessibilityDelegate.OnPopulateAccessibilityEvent(this, e);
			else
				OnPopulateAccessibilityEventInternal(e);
		}

		#endregion

		#region The view's own behaviour

		internal virtual void OnInitializeAccessibilityNodeInfoInternal(AccessibilityNodeInfo info)
		{
			info.ClassName = GetType().FullName;
			info.ContentDescription = ContentDescription;
			info.Enabled = Enabled;
			info.Clickable = Clickable;
			info.Focusable = Focusable;
			info.VisibleToUser = Visibility == ViewStates.Visible;
			// Click is offered here even while the view is disabled, unlike Android, which adds it
			// only when the view is both clickable and enabled.
			if (Clickable)
				info.AddAction(Action.Click);
			int x = 0, y = 0;
			for (View v = this; v != null; v = v.Parent as View)
			{
				x += (int)v.GetX();
				y += (int)v.GetY();
			}
			info.SetBoundsInParent(new Rect((int)GetX(), (int)GetY(), (int)GetX() + Width, (int)GetY() + Height));
			info.SetBoundsInScreen(new Rect(x, y, x + Width, y + Height));
			if (Parent is View parent)
				info.SetParent(parent);
			// Only visible children are given to services.
			if (this is ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++)
					if (group.GetChildAt(i).Visibility == ViewStates.Visible)
						info.AddChild(group.GetChildAt(i));
		}

		internal virtual bool PerformAccessibilityActionInternal(Action action, Bundle arguments)
		{
			if (action != Action.Click || !Clickable)
				return false;
			PerformClick();
			return true;
		}

		/// <summary>
		/// Initializes and populates every event type here and never checks that accessibility is
		/// enabled; Android drops the event when it is off and does both steps inside the unchecked
		/// send instead.
		/// </summary>
		internal void SendAccessibilityEventInternal(EventTypes eventType)
		{
			AccessibilityEvent e = AccessibilityEvent.Obtain(eventType);
			OnInitializeAccessibilityEvent(e);
			DispatchPopulateAccessibilityEvent(e);
			SendAccessibilityEventUnchecked(e);
		}

		// Each parent's delegate may stop the event on its way up; no accessibility service runs
		// on this device to receive it at the top.
		internal void SendAccessibilityEventUncheckedInternal(AccessibilityEvent e)
		{
			View child = this;
			for (ViewGroup parent = Parent as ViewGroup; parent != null; child = parent, parent = parent.Parent as ViewGroup)
				if (parent.accessibilityDelegate != null && !parent.accessibilityDelegate.OnRequestSendAccessibilityEvent(parent, child, e))
					return;
		}

		internal virtual void OnInitializeAccessibilityEventInternal(AccessibilityEvent e)
		{
			// Takes the managed type's full name, a subclass's own, unlike Android, which names
			// the framework class; source, package and enabled state stay unset.
			e.ClassName = GetType().FullName;
			e.ContentDescription = ContentDescription;
		}

		internal bool DispatchPopulateAccessibilityEventInternal(AccessibilityEvent e)
		{
			OnPopulateAccessibilityEvent(e);
			return false;
		}

		internal virtual void OnPopulateAccessibilityEventInternal(AccessibilityEvent e)
		{
		}

		#endregion
	}
}
