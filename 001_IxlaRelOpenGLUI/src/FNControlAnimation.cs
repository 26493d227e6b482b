using System.Drawing;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Moves and sizes a control's frame from one rectangle to another over the duration.
	/// </summary>
	public class FNControlAnimation : FNAnimation
	{
		protected Rectangle fromFrame;
		protected Rectangle toFrame;

		public FNControlAnimation(float duration, FNControl control, FNAnimationFlags flags, Rectangle fromFrame, Rectangle toFrame) :
			base(duration, control, flags, null)
		{
			this.fromFrame = fromFrame;
			this.toFrame = toFrame;
			animate = HandleAnimate;
		}

		public override void End()
		{
			bool wasComplete = complete;
			base.End();
			// The frame setter skips the accessibility layout while the control is animated.
			if (!wasComplete)
				control.RecalculateAllDescendantVirtualViews();
		}

		private void HandleAnimate(FNAnimation animation, float percent)
		{
			control.Frame = new Rectangle(Mix(fromFrame.X, toFrame.X, percent), Mix(fromFrame.Y, toFrame.Y, percent),
				Mix(fromFrame.Width, toFrame.Width, percent), Mix(fromFrame.Height, toFrame.Height, percent));
		}

		private static int Mix(int from, int to, float percent)
		{
			return from + (int)System.Math.Round((to - from) * percent);
		}
	}
}
