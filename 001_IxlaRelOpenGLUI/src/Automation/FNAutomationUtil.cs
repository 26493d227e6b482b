/*
 * Runs a delegate against a control's FNCanvas. When the canvas reports InvokeRequired, the
 * delegate goes through canvas.Invoke; otherwise it is called directly. When the control or its
 * canvas is missing, the fail delegate runs instead, and unless the caller supplies one, that
 * delegate throws. The generic overload returns the delegate's value; the Action overload returns
 * nothing.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxlaRel.OpenGL.UI.Controls;
using Java.Util;

namespace IxlaRel.OpenGL.UI.Automation
{
	internal static class FNAutomationUtil
	{
		internal static T RunOnCanvas<T>(FNControl control, Func<T> method, Func<T> failMethod = null)
		{
			if (failMethod == null)
			{
				failMethod = () => {
					throw new System.Exception("Element not available");
				};
			}

			// Only the marshalled path uses this wrapper, which turns any exception from method
			// into a call to failMethod.
			Func<T> protectedMethod = () => {
				try
				{
					return control != null ? method() : failMethod();
				}
				catch
				{
				}
				return failMethod();
			};
			if (control == null || control.Canvas == null)
				return failMethod();

			FNCanvas canvas;
			try
			{
				canvas = control.Canvas;
			}
			catch (NullReferenceException) 
			{
				return failMethod();
			}

			try
			{
				if (canvas.InvokeRequired)
				{
					return (T)canvas.Invoke(protectedMethod);
				}
				else
				{
					return method();
				}
			}
			catch (NullReferenceException)
			{
				return failMethod();
			}
		}

		internal static void RunOnCanvas(FNControl control, Action method, Action failMethod = null)
		{
			if (failMethod == null)
			{
				failMethod = () => {
					throw new System.Exception("Element not available");
				};
			}

			Action protectedMethod = () => {
				if (control != null)
				{
					method();
				}
				else
				{
					failMethod();
				}
			};

			FNCanvas canvas = null;
			try
			{
				// A null control makes this line throw, so failMethod runs, canvas stays null and
				// the work below is skipped.
				canvas = control.Canvas;
			}
			catch (NullReferenceException) 
			{
				failMethod();
			}

			if (canvas != null)
			{
				if (canvas.InvokeRequired)
				{
					canvas.Invoke(protectedMethod);
				}
				else
				{
					method();
				}
			}
		}
	}

}
