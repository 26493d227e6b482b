// Stand-in for Mono.Android's Android.Views.ViewGroup: a view holding child views, laid out by their size and margins.
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
	public abstract partial class ViewGroup : View, IViewParent
	{
		private readonly List<View> children = new List<View>();

		protected ViewGroup(Context context)
			: base(context)
		{
		}

		public int ChildCount
		{
			get { return children.Count; }
		}

		public View GetChildAt(int index)
		{
			return (index >= 0 && index < children.Count) ? children[index] : null;
		}

		public virtual void AddView(View child)
		{
			AddView(child, -1);
		}

		public virtual void AddView(View child, int index)
		{
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			children.Insert((index < 0) ? children.Count : index, child);
			child.Parent = this;
			RequestLayout();
			if (window != null)
				child.DispatchAttachedToWindow(window);
		}

		public virtual void RemoveView(View view)
		{
			if (children.Remove(view))
			{
				view.Parent = null;
				if (view.IsAttachedToWindow)
					view.DispatchDetachedFromWindow();
				RequestLayout();
			}
		}

		public virtual void RemoveAllViews()
		{
			foreach (var child in children.ToArray())
				RemoveView(child);
		}

		public virtual void BringChildToFront(View child)
		{
			if (children.Remove(child))
			{
				children.Add(child);
				RequestLayout();
			}
		}

		/// <summary>Hands a key to the children in turn (a device gives it to the focused one), then to the group itself.</summary>
		public override bool DispatchKeyEvent(KeyEvent e)
		{
			foreach (var child in children.ToArray())
				if (child.Visibility == ViewStates.Visible && child.DispatchKeyEvent(e))
					return true;
			return base.DispatchKeyEvent(e);
		}

		public virtual void SetClipChildren(bool clipChildren)
		{
			// Nothing is drawn by views on this host, so there is nothing to clip.
		}

		public virtual void SetClipToPadding(bool clipToPadding)
		{
			// As SetClipChildren.
		}

		/// <summary>Places each visible child at its margins with its layout size (negative sizes: the parent's).</summary>
		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			foreach (var child in children)
			{
				if (child.Visibility == ViewStates.Gone)
					continue;
				var lp = child.LayoutParameters;
				var margins = lp as MarginLayoutParams;
				int x = margins?.LeftMargin ?? 0, y = margins?.TopMargin ?? 0;
				int w = (lp == null || lp.Width < 0) ? Width : lp.Width;
				int h = (lp == null || lp.Height < 0) ? Height : lp.Height;
				child.Layout(x, y, x + w, y + h);
			}
		}

		internal override void DispatchAttachedToWindow(Window w)
		{
			base.DispatchAttachedToWindow(w);
			foreach (var child in children.ToArray())
				child.DispatchAttachedToWindow(w);
		}

		internal override void DispatchDetachedFromWindow()
		{
			foreach (var child in children.ToArray())
				child.DispatchDetachedFromWindow();
			base.DispatchDetachedFromWindow();
		}

		public partial class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public partial class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height)
				: base(width, height)
			{
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
		}
	}
}
