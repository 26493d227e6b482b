using System;
using System.Drawing;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// A button drawn with a background image: the normal image, the pressed image while touched and
	/// the disabled image while disabled. It starts at the normal image's size.
	/// </summary>
	public class FNImageButton : FNButton
	{
		#region Member variables

		protected FNBitmap image;
		protected FNBitmap pressedImage;
		protected FNBitmap disabledImage;
		protected bool useImageSizeInsets = false;

		#endregion


		#region Constructor

		public FNImageButton(FNCanvas canvas, string name, FNBitmap image, FNBitmap pressedImage, FNBitmap disabledImage) : base(canvas, name)
		{
			SetImages(image, pressedImage, disabledImage);
			if (image != null)
				Size = image.Size;
		}

		#endregion


		#region Overrides

		public override void Refresh(bool force = false)
		{
			if (needsRefresh || force)
			{
				FNBitmap current = (!Enabled && disabledImage != null) ? disabledImage : (Touching && pressedImage != null) ? pressedImage : image;
				BackgroundImage = current;
				if (BackgroundImageControl != null)
				{
					// stretchable insets keep the image's ends and stretch only its middle pixel
					var insets = useImageSizeInsets ? new FNRectangleInsets(current.Size) : new FNRectangleInsets();
					if (!insets.Equals(BackgroundImageControl.Insets))
						BackgroundImageControl.Insets = insets;
				}
			}
			base.Refresh(force);
		}

		#endregion


		#region Properties and methods

		public void SetImages(FNBitmap image, FNBitmap pressedImage, FNBitmap disabledImage)
		{
			this.image = image;
			this.pressedImage = pressedImage;
			this.disabledImage = disabledImage;
			SetNeedsRefresh();
		}

		/// <summary>
		/// When set, the images are stretched like nine-patches (FNRectangleInsets from the image
		/// size) instead of being scaled as a whole.
		/// </summary>
		public bool UseImageSizeInsets
		{
			get { return useImageSizeInsets; }
			set { useImageSizeInsets = value; SetNeedsRefresh(); }
		}

		#endregion
	}
}
