/*
 * Mirrors an FNSlider as an Android SeekBar with a range of 0 to 100 and keeps the two in step
 * both ways. Moves on the bar are converted into the control's position range and pushed to the
 * control, while SetScrollProsition pushes the control's position to the bar. currSliderPosition
 * holds the last synced position so that each direction skips unchanged values. sliderType records
 * the orientation and whether the range runs reversed.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Automation
{
	internal class FNSliderVirtualView : FNVirtualView
	{
		private FNSlider sliderControl;
		private SeekBar sliderView;
		private float currSliderPosition;
		private SliderType sliderType;

		/// <summary>
		/// A reversed range, with MinPosition above MaxPosition, gives HorizontalRTL or
		/// VerticalUTD; the other two values map progress straight from min to max.
		/// </summary>
		enum SliderType
		{
			HorizontalLTR = 0,
			HorizontalRTL = 1,
			VerticalUTD = 2,
			VerticalDTU = 3
		}

		public FNSliderVirtualView(FNSlider control) : base(control, new SeekBar(control.Canvas.Context))
		{
			sliderControl = control;
			sliderView = (SeekBar)virtualView;
			ClassName = "Slider";

			sliderView.Max = 100;

			sliderView.ProgressChanged += HandleProgressChanged;

			if (control.Horizontal)
				sliderType = sliderControl.MinPosition > sliderControl.MaxPosition ? SliderType.HorizontalRTL : SliderType.HorizontalLTR;
			else
				sliderType = sliderControl.MinPosition > sliderControl.MaxPosition ? SliderType.VerticalUTD : SliderType.VerticalDTU;

			currSliderPosition = sliderControl.Position;
		}

		private void HandleProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
		{
			var currentScrollProgress = ConvertSeekPositiontoScroll();
			// Only a move by the user or a service is pushed to the control: the bar fires this at
			// once when SetScrollProsition sets it, and the control's exact position must stay.
			if (e.FromUser && currSliderPosition != currentScrollProgress)
			{
				currSliderPosition = currentScrollProgress;
				sliderControl.Position = currentScrollProgress;

				sliderControl.FirePositionChanged();
			}
		}

		public void SetScrollProsition()
		{
			if (currSliderPosition != sliderControl.Position)
			{
				int progress = ConvertScrollPositionToSeek();
				if (progress != sliderView.Progress)
				{
					sliderView.Progress = progress;
					// Stores the rounded value read back from the bar, not the control's exact
					// position; a later move on the bar is compared with it.
					currSliderPosition = ConvertSeekPositiontoScroll();
				}
			}
		}

		private float ConvertSeekPositiontoScroll()
		{
			var min = sliderControl.MinPosition;
			var max = sliderControl.MaxPosition;
			var currentSeekPosition = sliderView.Progress;

			switch (sliderType)
			{
				case SliderType.HorizontalLTR:
				case SliderType.VerticalDTU:
					return min + ((max - min) * (currentSeekPosition * 0.01f));
				case SliderType.HorizontalRTL:
				case SliderType.VerticalUTD:
					// With min 200, max 0 and progress 25, this gives 0 - (0 - 200) * 0.25 = 50.
					// The forward branch with min 0 and max 200 gives the same 50.
					return max - ((max - min) * (currentSeekPosition * 0.01f));
				default:
					return min + ((max - min) * (currentSeekPosition * 0.01f));
			}
		}

		private int ConvertScrollPositionToSeek()
		{
			var min = sliderControl.MinPosition;
			var max = sliderControl.MaxPosition;
			var position = sliderControl.Position;

			// Divides by the span whichever way the range runs. Position 50 in 0 to 200, or in 200
			// to 0, gives 25, which inverts ConvertSeekPositiontoScroll.
			if (min < max)
				return (int)(((position - min) / (max - min)) * 100f);
			return (int)(((position - max) / (min - max)) * 100f);
		}

		public override void RaiseLayoutChange()
		{
			base.RaiseLayoutChange();

			// The null check is needed because the base constructor can call this override before
			// this class's constructor has assigned sliderView.
			sliderView?.RequestLayout();
		}
	}
}
