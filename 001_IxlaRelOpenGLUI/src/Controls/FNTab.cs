using System;
using System.Drawing;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// A tab of an <see cref="FNTabContainer"/>: the button on the tab bar that selects one of the
	/// container's controls.  The button fills the tab and is drawn pressed while the tab is
	/// selected; a separator line can be drawn at the tab's left edge.
	/// </summary>
	public class FNTab : FNControl
	{
		#region Constructors and Dispose

		/// <summary>
		/// Initializes an FNTab whose button shows images.
		/// </summary>
		public FNTab(FNCanvas canvas, string name, FNTabContainer container, FNControl control,
			FNBitmap image, FNBitmap pressedImage, FNBitmap disabledImage) :
			this(canvas, name, control, new FNImageButton(canvas, name + "Button", image, pressedImage, disabledImage))
		{
			this.image = image;
			this.pressedImage = pressedImage;
			this.disabledImage = disabledImage;
		}

		/// <summary>
		/// Initializes an FNTab whose button is a plain colored rectangle.
		/// </summary>
		public FNTab(FNCanvas canvas, string name, FNTabContainer container, FNControl control,
			Color color, Color pressedColor, Color disabledColor) :
			this(canvas, name, control, new FNButton(canvas, name + "Button"))
		{
			useColors = true;
			this.color = color;
			this.pressedColor = pressedColor;
			this.disabledColor = disabledColor;
		}

		protected FNTab(FNCanvas canvas, string name, FNControl control, FNButton button) :
			base(canvas, name)
		{
			Control = control;

			// the button takes the touches and its taps are the tab's taps
			this.button = button;
			button.Tapped += HandleButtonTapped;
			button.TouchingChanged += HandleButtonTouchingChanged;
			Add(button);

			separator = new FNRectangle(0, FNTabContainer.DefaultButtonBorderColor);
		}

		/// <summary>
		/// The container has already taken the tab's control out of its display list, so the tab
		/// disposes of it along with itself.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				separator?.Dispose();
				control?.Dispose();
			}

			separator = null;
			control = null;
			button = null;

			base.Dispose(disposing);
		}

		#endregion

		#region Overrides

		public override void Refresh(bool force = false)
		{
			if ((needsRefresh || force) && button != null)
			{
				button.Frame = new Rectangle(Point.Empty, Size);
				button.Selected = selected;
				if (useColors)
					button.BackgroundColor = !Enabled ? disabledColor : (selected || button.Touching) ? pressedColor : color;
				else
					((FNImageButton)button).SetImages(selected ? pressedImage : image, pressedImage, disabledImage);

				// the separator is a vertical line inset from the top and bottom
				separator.Frame = new Rectangle(0, FNTabContainer.DefaultSeparatorHeight,
					FNTabContainer.DefaultButtonBorderWidth, Height - FNTabContainer.DefaultSeparatorHeight * 2);

				base.Refresh(force);
			}
		}

		public override void DrawOver(FNDrawState drawState)
		{
			base.DrawOver(drawState);
			if (drawLeftSeparator)
				separator.Draw(canvas.ModelViewMatrix);
		}

		#endregion

		#region Properties

		// the control shown by the container while this tab is selected; giving the tab focus
		// gives it to that control
		public FNControl Control
		{
			get {	return control;	}
			set {	control = value;  defaultFocusControl = value;	}
		}

		// the button filling the tab
		public FNButton Button
		{
			get {	return button;	}
		}

		// the label of the button
		public FNLabel TitleLabel
		{
			get {	return button.TitleLabel;	}
		}

		// the title of the button
		public string Title
		{
			set {	button.Title = value;	}
		}

		// whether this is the container's selected tab
		public bool Selected
		{
			get {	return selected;	}
			set
			{
				if (value != selected)
				{
					selected = value;
					SetNeedsRefresh();
				}
			}
		}

		// whether to draw a separator line at the left edge
		public bool DrawLeftSeparator
		{
			set
			{
				if (value != drawLeftSeparator)
				{
					drawLeftSeparator = value;
					SetNeedsRefresh();
				}
			}
		}

		#endregion

		#region Event Handlers

		void HandleButtonTapped(object sender, EventArgs e)
		{
			Tap();
		}

		void HandleButtonTouchingChanged(object sender, EventArgs e)
		{
			SetNeedsRefresh();
		}

		#endregion

		#region Private Variables

		protected FNControl control;
		protected FNButton button;
		protected FNRectangle separator;
		protected bool selected;
		protected bool drawLeftSeparator;
		protected bool useColors;
		protected Color color;
		protected Color pressedColor;
		protected Color disabledColor;
		protected FNBitmap image;
		protected FNBitmap pressedImage;
		protected FNBitmap disabledImage;

		#endregion

		#region Public Class Variables

		public static int DefaultFontSize = FNFont.DefaultFontSize;

		#endregion
	}
}
