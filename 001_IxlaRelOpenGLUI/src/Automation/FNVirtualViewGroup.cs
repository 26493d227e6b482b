/*
 * Virtual view backed by an Android ViewGroup, into which child controls' virtual views are moved.
 * Child clipping is turned off so that children placed by margins outside the group's bounds are
 * still drawn. Without a view argument, the group uses a RelativeLayout.
 */
using Android.Widget;
using Android.Views;
using Android.App;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Automation
{
	public class FNVirtualViewGroup : FNVirtualView
	{
		private ViewGroup groupView;
		private FNControl groupControl;

		public FNVirtualViewGroup(FNControl control, ViewGroup view) : base(control, view, true)
		{
			groupControl = control;
			groupView = view;

			groupView.SetClipChildren(false);
			groupView.SetClipToPadding(false);
		}

		public FNVirtualViewGroup(FNControl control) : this(control, new RelativeLayout(control.Canvas.Context))
		{
		}

		public virtual void AddChild(FNControl controlToAdd, int index = -1)
		{
			RunOnCanvas(() => {
				FNVirtualView virtualView = controlToAdd.VirtualView;
				if (virtualView != null)
				{
					ViewGroup parent = virtualView.Parent;
					if (parent != null)
					{
						parent.RemoveView(virtualView.View);
					}

					virtualView.Parent = ViewGroup;

					// An index of -1 appends the child; any other index inserts it at that
					// position.
					if (index == -1)
					{
						ViewGroup.AddView(virtualView.View);
					} 
					else
					{
						ViewGroup.AddView(virtualView.View, index);
					}
				}
			});
		}

		public virtual void RemoveChild(FNControl controlToRemove)
		{
			RunOnCanvas(() => {
				FNVirtualView virtualView = controlToRemove.VirtualView;
				// Removes the child only when this group is its recorded parent, so removing a
				// child held elsewhere does nothing.
				if (View == virtualView?.Parent)
				{
					virtualView.Parent = null;
					ViewGroup.RemoveView(virtualView.View);
				}
			});
		}
	}
}
