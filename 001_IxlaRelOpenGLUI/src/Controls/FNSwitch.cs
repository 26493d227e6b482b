/*
 * Draws an on/off switch as a rounded track with a round knob; a tap toggles the state, recolours
 * the track, queues a refresh that moves the knob, then notifies the automation view and
 * ValueChanged listeners.
 */
using System;
using System.Drawing;
using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// An on/off switch: a rounded track, coloured by the state, with a knob at its left (off) or
	/// right (on) end. A tap toggles it. OnText and OffText name the two states.
	/// </summary>
	public class FNSwitch : FNControl
	{
		#region Static fields

		public static Size DefaultSize = new Size(FNCanvas.Scale(56), FNCanvas.Scale(30));
		public static int DefaultKnobMargin = FNCanvas.Scale(3);
		public static Color DefaultOnColor = Color.FromArgb(49, 112, 209);
		public static Color DefaultOffColor = Color.FromArgb(190, 190, 190);
		public static Color DefaultKnobColor = Color.White;

		#endregion


		#region Member variables

		protected bool on;
		protected string onText;
		protected string offText;
		protected FNControl knob;

		public event EventHandler ValueChanged;

		#endregion


		#region Constructor

		/// <summary>
		/// A corner radius of half the height rounds the track's ends, and the first colour follows
		/// the initial state.
		/// </summary>
		public FNSwitch(FNCanvas canvas, string name, bool on = false, string onText = "On", string offText = "Off") :
			base(canvas, name, new Rectangle(Point.Empty, DefaultSize), DefaultSize.Height / 2, on ? DefaultOnColor : DefaultOffColor)
		{
			this.on = on;
			this.onText = onText;
			this.offText = offText;
			// Radius half the knob's side makes it a circle; with touch off, taps fall through to
			// the switch.
			knob = new FNControl(canvas, name + "Knob", Rectangle.Empty, (DefaultSize.Height - DefaultKnobMargin * 2) / 2, DefaultKnobColor);
			knob.TouchEnabled = false;
			Add(knob);

			CleanupAutomationObjects();
			if (Canvas.AutomationEnabled)
				VirtualView = new FNSwitchVirtualView(this);
		}

		#endregion


		#region Overrides

		public override void Refresh(bool force = false)
		{
			if (needsRefresh || force)
			{
				// Knob side is height minus two margins: at 56 by 30 with margin 3 it is 24,
				// placed at x 29 when on and x 3 when off.
				int size = Math.Max(Height - DefaultKnobMargin * 2, 0);
				knob.Frame = new Rectangle(on ? Width - DefaultKnobMargin - size : DefaultKnobMargin, DefaultKnobMargin, size, size);
			}
			base.Refresh(force);
		}

		protected override void FireTapped()
		{
			// Toggling first lets Tapped handlers see the new state.
			Toggle();
			base.FireTapped();
		}

		#endregion


		#region Properties and methods

		public bool On
		{
			get { return on; }
		}

		public string OnText
		{
			get { return onText; }
		}

		public string OffText
		{
			get { return offText; }
		}

		public void Toggle()
		{
			on = !on;
			BackgroundColor = on ? DefaultOnColor : DefaultOffColor;
			SetNeedsRefresh();
			VirtualView?.ToggleStateChanged?.Invoke(this, EventArgs.Empty);
			ValueChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion
	}
}
