using System;
using System.Collections.Generic;
using System.Drawing;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// A navigation stack: only the control on top is shown, below a title bar with the control's
	/// title (ContainerInfo.Title), its ContainerInfo.LeftControls and RightControls, and a back
	/// button that pops it. The flags given to Push hide the title bar or the back button, or
	/// dispose the control when it is popped.
	/// </summary>
	public class FNStackContainer : FNControl
	{
		#region Static fields

		public static int DefaultTitleBarHeight = FNCanvas.Scale(44);
		public static int DefaultBackButtonWidth = FNCanvas.Scale(80);
		public static int DefaultSpacing = FNCanvas.Scale(6);
		public static Color DefaultTitleBarColor = Color.FromArgb(93, 93, 93);
		public static Color DefaultTitleColor = Color.White;
		public static string DefaultBackTitle = "Back";

		#endregion


		#region Member variables

		protected List<FNControl> stack = new List<FNControl>();
		protected List<FNContainerFlags> stackFlags = new List<FNContainerFlags>();
		protected FNControl titleBar;
		protected FNLabel titleLabel;
		protected FNButton backButton;

		public event FNStackEventHandler Pushed;
		public event FNStackEventHandler Popped;

		#endregion


		#region Constructor

		public FNStackContainer(FNCanvas canvas, string name) : base(canvas, name)
		{
			titleBar = new FNControl(canvas, name + "TitleBar", Rectangle.Empty, DefaultTitleBarColor);
			titleLabel = new FNLabel(canvas, name + "Title");
			titleLabel.Alignment = FNTextAlignment.MiddleCenter;
			titleLabel.TextColor = DefaultTitleColor;
			titleBar.Add(titleLabel);
			backButton = new FNButton(canvas, name + "BackButton", DefaultBackTitle);
			backButton.TextColor = DefaultTitleColor;
			backButton.Tapped += HandleBackButtonTapped;
			titleBar.Add(backButton);
			Add(titleBar);
			InputTypes = FNInputType.Key | FNInputType.Tab;
		}

		#endregion


		#region Overrides

		public override void Refresh(bool force = false)
		{
			if (needsRefresh || force)
			{
				FNControl top = Top;
				FNContainerFlags flags = (top != null) ? stackFlags[stack.Count - 1] : FNContainerFlags.None;
				titleBar.Visible = top != null && (flags & FNContainerFlags.NoTitleBar) == 0;
				int barHeight = titleBar.Visible ? DefaultTitleBarHeight : 0;
				titleBar.Frame = new Rectangle(0, 0, Width, DefaultTitleBarHeight);
				titleLabel.Frame = new Rectangle(0, 0, Width, DefaultTitleBarHeight);
				backButton.Visible = stack.Count > 1 && (flags & FNContainerFlags.NoBackButton) == 0;
				backButton.Frame = new Rectangle(0, 0, DefaultBackButtonWidth, DefaultTitleBarHeight);

				if (top != null)
				{
					// the top control's own bar controls: left ones after the back button, right
					// ones against the right edge
					int x = backButton.Visible ? backButton.Right + DefaultSpacing : DefaultSpacing;
					foreach (FNControl control in top.ContainerInfo.LeftControls)
					{
						control.Location = new Point(x, (DefaultTitleBarHeight - control.Height) / 2);
						x += control.Width + DefaultSpacing;
					}
					x = Width - DefaultSpacing;
					foreach (FNControl control in top.ContainerInfo.RightControls)
					{
						x -= control.Width;
						control.Location = new Point(x, (DefaultTitleBarHeight - control.Height) / 2);
						x -= DefaultSpacing;
					}
					titleLabel.Text = top.ContainerInfo.Title;
					top.Frame = new Rectangle(0, barHeight, Width, Height - barHeight);
				}
			}
			base.Refresh(force);
		}

		#endregion


		#region Properties and methods

		/// <summary>
		/// The control on top of the stack, the one shown; null when the stack is empty.
		/// </summary>
		public FNControl Top
		{
			get { return (stack.Count > 0) ? stack[stack.Count - 1] : null; }
		}

		public void Push(FNControl control, FNContainerFlags flags = FNContainerFlags.None)
		{
			FNControl from = Top;
			if (from != null)
				from.Visible = false;
			SetBarControls(from, false);

			stack.Add(control);
			stackFlags.Add(flags);
			control.ContainerInfo.Container = this;
			Insert(Controls.IndexOf(titleBar), control);
			control.Visible = true;
			SetBarControls(control, true);
			SetNeedsRefresh();
			control.HasFocus = true;

			Pushed?.Invoke(this, new FNStackEventArgs(from, control));
		}

		/// <summary>
		/// Takes the top control off the stack and shows the one below it; returns the popped
		/// control, or null if the stack was empty.
		/// </summary>
		public FNControl Pop()
		{
			FNControl control = Top;
			if (control == null)
				return null;
			FNContainerFlags flags = stackFlags[stack.Count - 1];
			stack.RemoveAt(stack.Count - 1);
			stackFlags.RemoveAt(stackFlags.Count - 1);
			SetBarControls(control, false);
			Remove(control);
			control.ContainerInfo.Container = null;

			FNControl to = Top;
			if (to != null)
			{
				to.Visible = true;
				SetBarControls(to, true);
				to.HasFocus = true;
			}
			SetNeedsRefresh();

			Popped?.Invoke(this, new FNStackEventArgs(control, to));
			if ((flags & FNContainerFlags.DisposeOnClose) != 0)
				control.Dispose();
			return control;
		}

		private void SetBarControls(FNControl control, bool add)
		{
			if (control == null)
				return;
			foreach (FNControl barControl in control.ContainerInfo.LeftControls)
				if (add) titleBar.Add(barControl); else titleBar.Remove(barControl);
			foreach (FNControl barControl in control.ContainerInfo.RightControls)
				if (add) titleBar.Add(barControl); else titleBar.Remove(barControl);
		}

		private void HandleBackButtonTapped(object sender, EventArgs e)
		{
			Pop();
		}

		#endregion
	}
}
