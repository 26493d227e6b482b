// Stand-in for Mono.Android's Android.Views.Accessibility.AccessibilityNodeInfo: a view as an accessibility service sees it (description, state, actions, place in the tree).
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;

namespace Android.Views.Accessibility
{
	public class AccessibilityNodeInfo : Java.Lang.Object
	{
		private readonly List<View> children = new List<View>();
		private readonly Rect boundsInParent = new Rect();
		private readonly Rect boundsInScreen = new Rect();
		private View source;
		private View parent;

		public static AccessibilityNodeInfo Obtain(View source)
		{
			var info = new AccessibilityNodeInfo();
			info.SetSource(source);
			return info;
		}

		public string ClassName { get; set; }
		public string Text { get; set; }
		public string ContentDescription { get; set; }
		public bool Checkable { get; set; }
		public bool Checked { get; set; }
		public bool Clickable { get; set; }
		public bool Enabled { get; set; }
		public bool Focusable { get; set; }
		public bool VisibleToUser { get; set; }
		public Action Actions { get; private set; }

		public void SetSource(View source) { this.source = source; }
		public void SetParent(View parent) { this.parent = parent; }
		public void AddChild(View child) { children.Add(child); }
		public void AddAction(Action action) { Actions |= action; }

		/// <summary>The parent's node, made when asked for as a service would query it; null for a root.</summary>
		public AccessibilityNodeInfo Parent
		{
			get { return parent?.CreateAccessibilityNodeInfo(); }
		}

		public int ChildCount
		{
			get { return children.Count; }
		}

		public AccessibilityNodeInfo GetChild(int index)
		{
			return children[index].CreateAccessibilityNodeInfo();
		}

		public void SetBoundsInParent(Rect bounds) { boundsInParent.Set(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom); }
		public void GetBoundsInParent(Rect outBounds) { outBounds.Set(boundsInParent.Left, boundsInParent.Top, boundsInParent.Right, boundsInParent.Bottom); }
		public void SetBoundsInScreen(Rect bounds) { boundsInScreen.Set(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom); }
		public void GetBoundsInScreen(Rect outBounds) { outBounds.Set(boundsInScreen.Left, boundsInScreen.Top, boundsInScreen.Right, boundsInScreen.Bottom); }

		/// <summary>Asks the node's view to perform the action, as a service does.</summary>
		public bool PerformAction(Action action, Bundle arguments)
		{
			return source != null && source.PerformAccessibilityAction(action, arguments);
		}
	}
}
