/*
 * Keeps a segment button's four state images, so that setting Selected swaps both the normal and
 * the disabled image between the on and off pairs while the pressed image stays the same. The
 * constructor gives the base image button the off images and maps the on and off text colours onto
 * its normal, disabled, pressed and selected text colours.
 */
using System;
using System.Drawing;
using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// One segment of a multi-switch: an image button showing its "on" images and text colours while
	/// Selected and its "off" ones otherwise. Tag holds the segment's index.
	/// </summary>
	public class FNMultiButton : FNImageButton
	{
		protected FNBitmap offImage;
		protected FNBitmap onImage;
		protected FNBitmap offDisabledImage;
		protected FNBitmap onDisabledImage;

		public FNMultiButton(FNCanvas canvas, string name, int tag, FNBitmap offImage, FNBitmap onImage, FNBitmap offDisabledImage,
			FNBitmap pressedImage, FNBitmap onDisabledImage, string title, Color onTextColor, Color onTextDisabledColor,
			Color offTextColor, Color offTextDisabledColor, Point titleOffsets) :
			base(canvas, name, offImage, pressedImage, offDisabledImage)
		{
			this.offImage = offImage;
			this.onImage = onImage;
			this.offDisabledImage = offDisabledImage;
			this.onDisabledImage = onDisabledImage;
			Tag = tag;
			Title = title;
			TextColor = offTextColor;
			DisabledTextColor = offTextDisabledColor;
			PressedTextColor = onTextColor;
			// Pressed and selected share the on colour, so a pressed off segment already shows the
			// colour it will have once selected.
			SelectedTextColor = onTextColor;
			SelectedDisabledTextColor = onTextDisabledColor;
			TitleOffsets = titleOffsets;

			CleanupAutomationObjects();
			if (Canvas.AutomationEnabled)
				VirtualView = new FNMultibuttonVirtualView(this);
		}

		public override bool Selected
		{
			get { return base.Selected; }
			set
			{
				base.Selected = value;
				// The base setter runs first; pressedImage is passed through unchanged.
				SetImages(value ? onImage : offImage, pressedImage, value ? onDisabledImage : offDisabledImage);
			}
		}
	}
}
