/*
 * Mirrors an FNStringListRow as an Android Button named "StringListRow". The button's text is set
 * from the row's Text at construction and refreshed on the canvas thread when the base TextChanged
 * field is invoked.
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
	internal class FNStringListRowVirtualView : FNVirtualView
	{
		private FNStringListRow stringListControl;
		private Button stringListView;

		public FNStringListRowVirtualView(FNStringListRow control) : base(control, new Button(control.Canvas.Context))
		{
			stringListControl = control;
			stringListView = (Button)virtualView;
			ClassName = "StringListRow";

			stringListView.Text = stringListControl.Text;

			TextChanged += HandleTextChanged;
		}

		public void HandleTextChanged(object sender, EventArgs e)
		{
			RunOnCanvas(() =>
			{
				stringListView.Text = stringListControl.Text;
			});
		}
	}
}
