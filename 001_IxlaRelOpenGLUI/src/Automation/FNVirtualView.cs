/*
 * Pairs an FNControl drawn on the OpenGL canvas with a transparent, non-interactive Android View
 * placed over it, so accessibility services see a native view tree. On the canvas thread, the
 * constructor lays the view out from the control's rectangles and copies the id, name, enabled and
 * pressed state. It then attaches the view to the canvas view when there is no root control, or
 * otherwise to the parent's view group. Later changes arrive through the Raise methods,
 * UpdateParent and the EventHandler fields that subclasses subscribe to.
 */
using System;
using Android.Views;
using Android.Graphics;
using System.Drawing;
using Android.Runtime;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Automation
{
	public abstract class FNVirtualView
	{
		protected FNControl control;
		protected View virtualView;
		protected ViewGroup parentView;

		/// <summary>
		/// These are plain delegate fields rather than events, so any holder of the view can invoke
		/// them or replace their subscribers.
		/// </summary>
		public EventHandler TitleChanged;
		public EventHandler ToggleStateChanged;
		public EventHandler TextChanged;
		public EventHandler DateChanged;
		public EventHandler ProgressChanged;
		public EventHandler PressedChanged;

		private bool isViewGroup;
		private string className;

		public FNVirtualView(FNControl control, View virtualView, bool isViewGroup = false)
		{
			this.control = control;
			this.isViewGroup = isViewGroup;
			this.virtualView = virtualView;

			RunOnCanvas(() =>
			{
				className = null;

				// This is a virtual call from the base constructor, so a subclass override runs
				// before that subclass's own constructor body has set its fields.
				RaiseLayoutChange();

				virtualView.Id = control.Id;
				virtualView.ImportantForAccessibility = ImportantForAccessibility.Yes;
				virtualView.ContentDescription = control.Name;
				virtualView.Clickable = false;
				virtualView.Focusable = false;

				virtualView.Enabled = control.Enabled;

				virtualView.Pressed = control.Touching;
				PressedChanged += HandlePressedChangeEvent;

				virtualView.Alpha = 0f;
				virtualView.SetBackgroundColor(Android.Graphics.Color.Transparent);

				if (control.Canvas.RootControl == null)
				{
					parentView = control.Canvas.VirtualView;
				}
				else
				{
					// Under a root control, the view is attached only when the parent's virtual
					// view is a group. Otherwise parentView stays null and layout later hides the
					// view.
					if (control.Parent == null)
						parentView = null;
					else
						parentView = control.Parent.VirtualView?.IsViewGroup == true ? control.Parent.VirtualView.ViewGroup : null;
				}

				if (parentView != null)
					parentView.AddView(virtualView);

				virtualView.SetAccessibilityDelegate(new FNVirtualViewAccessibilityDelegate(virtualView, control));
			});
		}

		public View View
		{
			get { return virtualView; }
		}
		public ViewGroup ViewGroup
		{
			get { return (ViewGroup)virtualView; }
		}

		public ViewGroup Parent
		{
			get { return parentView; }
			set { parentView = value; }
		}

		public bool IsViewGroup
		{
			get { return isViewGroup; }
		}

		public void HandlePressedChangeEvent(object sender, EventArgs e)
		{
			RunOnCanvas(() =>
			{
				virtualView.Pressed = control.Touching;
			});
		}

		public virtual void RaiseLayoutChange()
		{
			RunOnCanvas(ChangeElementDimensions);
		}

		/// <summary>
		/// Margins place the view relative to its parent's rectangle and are clamped at zero. For
		/// example, a control at (120, 80) inside a parent at (100, 50) gets left 20 and top 30,
		/// while one at (90, 80) gets left 0.
		/// </summary>
		private void ChangeElementDimensions()
		{
			var controlRect = control.BoundingRectangle;

			Rectangle parentRect;
			if (control.Parent == null)
			{
				// A top-level control measures from the canvas view's position and the canvas
				// size, or from an empty rectangle when there is no canvas view.
				if (control.Canvas.VirtualView == null)
					parentRect = new System.Drawing.Rectangle();
				else
					parentRect = new Rectangle((int)control.Canvas.VirtualView.GetX(), (int)control.Canvas.VirtualView.GetY(), 
					                           control.Canvas.Width, control.Canvas.Height);
			}
			else
				parentRect = control.Parent.BoundingRectangle;
			
			var layoutParams = (ViewGroup.MarginLayoutParams)virtualView.LayoutParameters;
			if (layoutParams == null)
			{
				layoutParams = new ViewGroup.MarginLayoutParams(controlRect.Width, controlRect.Height);
			}

			layoutParams.LeftMargin = Math.Max(controlRect.X - parentRect.X, 0);
			layoutParams.TopMargin = Math.Max(controlRect.Y - parentRect.Y, 0);
			layoutParams.Width = controlRect.Width;
			layoutParams.Height = controlRect.Height;

			virtualView.Visibility = control.AllAncestorsVisible() ? ViewStates.Visible : ViewStates.Gone;

			if (control.Canvas.RootControl != null) {
				if ((control.Parent == null && control.Id != control.Canvas.RootControl.Id) || parentView == null) //only the root control is allowed to have no parent view
				{
					virtualView.Visibility = ViewStates.Gone;
				}
			}

			virtualView.LayoutParameters = layoutParams;
			control.Canvas.BringToFront();
		}

		public string ClassName
		{
			get { return className; }
			set { className = value; }
		}

		public virtual void UpdateParent(FNControl newParent)
		{
			RunOnCanvas(() => {
				// A missing parent, or a parent whose virtual view is not a group, detaches this
				// view. Otherwise the view is removed from its current Android parent, and
				// AddChild inserts it and records the new parent.
				if (newParent == null || newParent.VirtualView == null) 
				{
					Recycle();
					return;
				}

				if (newParent.VirtualView.IsViewGroup) 
				{
					if (parentView == null)
					{
						if (virtualView.Parent != null)
							((ViewGroup)virtualView.Parent).RemoveView(virtualView);
					}
					else
						parentView.RemoveView(virtualView);

					((FNVirtualViewGroup)(newParent.VirtualView)).AddChild(control);
				} 
				else 
				{
					Recycle();
				}

			});
		}

		public virtual void RaiseNameChange()
		{
			RunOnCanvas(() => {
				// A non-empty AutomationId takes precedence over the control's Name.
				virtualView.ContentDescription = String.IsNullOrEmpty(control.AutomationId) ? control.Name : control.AutomationId;
			});
		}

		public virtual void RaiseVisibilityChange()
		{
			control.RecalculateAllDescendantVirtualViews();
		}

		public virtual void RaiseEnabledChange()
		{
			RunOnCanvas(() => {
				virtualView.Enabled = control.Enabled;
			});
		}

		public void Recycle()
		{
			if (parentView != null)
			{
				RunOnCanvas(() => {
					parentView.RemoveView(virtualView);
				});
			}
		}

		protected T RunOnCanvas<T>(Func<T> method, Func<T> failMethod)
		{
			return FNAutomationUtil.RunOnCanvas(control, method, failMethod);
		}

		/// <summary>
		/// Substitutes a no-op fail delegate, so calls through this overload do nothing, instead of
		/// throwing, when the control or canvas is missing.
		/// </summary>
		protected void RunOnCanvas(Action method, Action failMethod = null)
		{
			if (failMethod == null)
			{
				FNAutomationUtil.RunOnCanvas(control, method, () => {
				});
			}
			else
			{
				FNAutomationUtil.RunOnCanvas(control, method, failMethod);
			}
		}
	}
}
