using System;
using System.Text.RegularExpressions;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace IxlaRel.OpenGL.UI.Automation
{
	public class FNDateVirtualView : FNVirtualView
	{
		/// <summary>
		/// The slashes are escaped so they stay literal instead of becoming the culture's date
		/// separator.
		/// </summary>
		const string DateFormat = "MM\\/dd\\/yyyy";
		// Matches a date string in the expected format
		Regex dateRegex = new Regex(@"\d{2}/\d{2}/\d{4}");

		private IxlaRel.OpenGL.UI.Controls.FNDate dateControl;
		EditText dateView;

		// The date that should currently be contained in the dateControl
		private DateTime currDate = DateTime.Now;

		/// <summary>
		/// Creates accessibility information for the date control.
		/// </summary>
		/// <param name="control">Control.</param>
		public FNDateVirtualView(IxlaRel.OpenGL.UI.Controls.FNDate control) :
			base(control, new EditText(control.Canvas.Context), false)
		{
			dateControl = control;
			dateView = (EditText)virtualView;
			ClassName = "Date";

			// The text starts as today's date, which agrees with currDate's initial value.
			dateView.Text = DateTime.Now.ToString(DateFormat);

			dateView.TextChanged += HandleTextChanged;

			// The date is an editText field and we don't want sighted users to be able to type
			// into it. VoiceOver should still function properly because it does not use the UI of the
			// underlying view.
			dateView.Visibility = ViewStates.Invisible;
			dateView.Focusable = false;
			dateView.FocusableInTouchMode = false;

			// Listener for FNDateEvent from Date.cs
			dateControl.DateSelected += HandleDateSelected;
		}

		/// <summary>
		/// This handles the case where the form is changed, as the date editText box needs to be reset to invisible again.
		/// </summary>
		public override void RaiseLayoutChange()
		{
			base.RaiseLayoutChange();

			if (dateView != null)
			{
				dateView.Visibility = ViewStates.Invisible;
			}
		}

		/// <summary>
		/// Handles updates to the dateView visibility when the visibility of the main control changes through Form visibility changes.
		/// ie the pop-up date box appearing and dissapearing. We don't want the editText box for the accessibility components to become visible.
		/// </summary>
		public override void RaiseVisibilityChange()
		{
			// Overriden so that the visibility of the virutalView does not change with the parent
		}

		/// <summary>
		/// Handling of the Date event that occurs w. FNDateEvent in Date.cs.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">EventArgs of a FNDateEvent</param>
		void HandleDateSelected(object sender, EventArgs e)
		{
			RunOnCanvas(delegate
			{
				dateView.Text = dateControl.Date.ToString(DateFormat);
			});
		}

		/// <summary>
		/// This handles the case where date.dateView's text is changed outside of the pop-up. In this case,
		/// this is handled by inputting the date from the edit box and parsing it to an appropriate DateTime
		/// value, and updating the underlying control and dateView accordingly. Values that exceed the bounds are
		/// capped at the max or min of their respective category.
		/// </summary>
		/// <param name="sender">Represents the dateView EditText box being changed.</param>
		/// <param name="e">TextChangedEventArgs</param>
		void HandleTextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{
			String dateString = e.Text.ToString();
			// IsMatch is unanchored, so any text containing the digit pattern passes. The fixed
			// Substring positions below assume the match starts at index 0.
			if (dateRegex.IsMatch(dateString))
			{
				DateTime tempDate;
				try
				{
					// Convert.ToDateTime parses with the current culture, so day and month order
					// follows the device locale.
					tempDate = Convert.ToDateTime(dateString);
				}
				catch
				{
				// This handles the cases where the user inputs a date not otherwise expressible within the
				// DateTime structure (Feb. 2015)
				int year = Int32.Parse(dateString.Substring(6));
					// This reads fixed positions: month at 0-1, day at 3-4, year from 6 onward.
					int month = Int32.Parse(dateString.Substring(0, 2));
					int day = Int32.Parse(dateString.Substring(3, 2));

					month = Math.Max(month, 1); // go down to january
					month = Math.Min(month, 12); // no later than december
					// The month is clamped to 1..12 first because DaysInMonth throws outside that
					// range. For example, 13/40 becomes December 31, and 02/30 in a non-leap year
					// becomes February 28.
					int numDaysInMonth = DateTime.DaysInMonth(year, month);
					day = Math.Max(day, 1); // min start at day 1
					day = Math.Min(day, numDaysInMonth); // no later than the number of days in this month

					tempDate = Convert.ToDateTime(year.ToString() + "/" + month.ToString() + "/" + day.ToString());
				}

				// Days truncates the span, so a parsed midnight less than 24 hours from currDate
				// counts as no change.
				if (currDate.Subtract(tempDate).Days != 0)
				{
					RunOnCanvas(
					delegate
					{
						dateControl.Date = tempDate;
						currDate = tempDate;
						dateControl.AutomatedDateChange();
					},
					delegate
					{
						dateView.Text = currDate.Date.ToString(DateFormat);
						// Reset on Canvas to ensure that an error appears to the VO user.
					}
				);
				}
			}
			else
			{
				// Replaces non-matching text with the last accepted date. Writing Text raises
				// TextChanged again, but the formatted value equals currDate's day, so nothing
				// changes.
				dateView.Text = currDate.Date.ToString(DateFormat);
			}
		}
	}
}
