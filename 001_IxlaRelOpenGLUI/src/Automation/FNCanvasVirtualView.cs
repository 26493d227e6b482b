using Android.Widget;
using Android.Views;
using Android.Views.Accessibility;
using Java.Lang;

namespace IxlaRel.OpenGL.UI.Automation
{
	public class FNCanvasVirtualView : RelativeLayout
	{
		FNCanvas canvas;

		/// <summary>
		/// Creates accessibility for the whole canvasView. This serves as the top parent
		/// which each virtualized sibling will be a descendant of.
		/// </summary>
		/// <param name="canvas">Canvas.</param>
		public FNCanvasVirtualView(FNCanvas canvas)
			: base(canvas.Context)
		{
			this.canvas = canvas;

			if (canvas.Parent != null)
			{
				// The cast requires the canvas parent to be a RelativeLayout. Any other parent
				// type throws InvalidCastException.
				RelativeLayout parentView = (RelativeLayout)canvas.Parent;
				parentView.AddView(this);
			}

			ContentDescription = "RootCanvas";
			RaiseLayoutChange();
		}

		/// <summary>
		/// Handles updating the layout of the accessibilityView when the layout of the parent changes.
		/// This is necessary because the children are not directly rendered in the Canvas view,
		/// and therefore do not get the updated layout information from their parent.
		/// </summary>
		public virtual void RaiseLayoutChange()
		{
			RelativeLayout.LayoutParams canvasParams = (RelativeLayout.LayoutParams)canvas.LayoutParameters;
			RelativeLayout.LayoutParams parms = (RelativeLayout.LayoutParams)LayoutParameters;

			if (parms == null)
			{
				parms = new RelativeLayout.LayoutParams(canvas.Width, canvas.Height);
			}
			// The size follows the canvas layout params, not its measured size. It becomes 0 by 0
			// when the canvas has no params.
			parms.Width = canvasParams != null ? canvasParams.Width : 0;
			parms.Height = canvasParams != null ? canvasParams.Height : 0;

			LayoutParameters = parms;
			ForceLayout();
		}

		/*
		 * The functions Attach and Detach attach and detatch this accessibility view, and thus
		 * the whole accessibility tree as well, to the underlying canvas for the window. These functions
		 * are called whenever windows are created or destroyed.
		 * 
		 **/

		public void Attach()
		{
			// Detach from any current parent first, since Android throws if a view that already
			// has a parent is added again.
			if (Parent != null)
			{
				((ViewGroup)Parent).RemoveView(this);
			}
			if (canvas.Parent != null)
			{
				((RelativeLayout)canvas.Parent).AddView(this);
				// Recomputes the size after re-adding so it matches the canvas.
				RaiseLayoutChange();
			}
		}

		public void Detach()
		{
			if (Parent != null)
			{
				((ViewGroup)Parent).RemoveView(this);
			}
		}
	}
}
