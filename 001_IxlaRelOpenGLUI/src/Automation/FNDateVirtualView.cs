using System;
using System.Globalization;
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
		Regex dateRegex = new Regex(@"^\d{2}/\d{2}/\d{4}$");

		private IxlaRel.OpenGL.UI.Controls.FNDate dateControl;
		EditText dateView;

		// The date that should currently be contained in the dateControl
		private DateTime currDate = DateTime.Today;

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
			dateView.Text = DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture);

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
				dateView.Text = dateControl.Date.ToString(DateFormat, CultureInfo.InvariantCulture);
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
			// The whole text must match, as the fixed Substring positions below assume.
			if (dateRegex.IsMatch(dateString))
			{
				DateTime tempDate;
				try
				{
					// Parsed with the fixed format the text is written in; the device locale's day and
					// month order or calendar play no part.
					tempDate = DateTime.ParseExact(dateString, DateFormat, CultureInfo.InvariantCulture);
				}
				catch
				{
				// This handles the cases where the user inputs a date not otherwise expressible within the
				// DateTime structure (Feb. 2015)
				int year = Math.Max(Int32.Parse(dateString.Substring(6)), 1); // no earlier than year 1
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

					tempDate = new DateTime(year, month, day);
				}

				// Both dates are midnights, so Days counts whole days between them.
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
						dateView.Text = currDate.Date.ToString(DateFormat, CultureInfo.InvariantCulture);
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
				dateView.Text = currDate.Date.ToString(DateFormat, CultureInfo.InvariantCulture);
			}
		}
	}
}
