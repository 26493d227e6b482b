/*
 * Gives a menu popup an accessibility group whose children are its menu items; UpdateItems removes
 * the group's views at once, then re-adds the popup's current Items on the canvas, leaving it
 * empty when Items is null.
 */
using IxlaRel.OpenGL.UI.Controls;
using Android.Content;
using Android.Util;

namespace IxlaRel.OpenGL.UI.Automation
{
	public class FNMenuPopupVirtualView : FNVirtualViewGroup
	{
		FNMenuPopup menuPopup;

		public FNMenuPopupVirtualView(FNMenuPopup control, FNMenuItemList items) : base(control)
		{
			menuPopup = control;
			if (items != null)
			{
				foreach(FNMenuItem item in items)
				{
					AddChild(item);
				}
			}
		}

		public void UpdateItems()
		{
			ViewGroup.RemoveAllViews();
			RunOnCanvas(() => 
			{
				if (menuPopup.Items != null)
				{
					foreach (FNMenuItem item in menuPopup.Items)
					{
						AddChild(item);
					}
				}
			});

		}
	}
}
