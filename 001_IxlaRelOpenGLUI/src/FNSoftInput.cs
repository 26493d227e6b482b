/*
 * Tracks the Android soft keyboard for an FNCanvas and links it to the focused FNTextInput. Attach
 * picks the text input and flags an input restart; ShowKeyboard then shows the keyboard and
 * restarts input through the InputMethodManager. OnCreateInputConnection builds a fresh
 * EditableInputConnection for the attached input and detaches the previous one. Keyboard size is
 * measured on each global layout by comparing the root view with the visible window frame, and
 * changes are reported through events. When focus leaves text inputs and caret anchors, the input
 * is detached and the keyboard hidden. Initialize has to run before any detach, since it creates
 * the just-hidden timer and subscribes to focus changes.
 */
using System;
using System.Drawing;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Content;
using Android.Graphics;
using IxlaRel.OpenGL.UI.Controls;
using IxlaRel.OpenGL.UI.Settings;

namespace IxlaRel.OpenGL.UI
{
  public class FNSoftInput : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
  {
    public const string TAG_AND = "FNSoftInput";
    public const bool DEBUG = false;

    /// <summary>
    /// SizeChanged and TextInputControlChanged send SoftInputEventArgs, while ShowingKeyboard and
    /// HidingKeyboard send EventArgs.Empty.
    /// </summary>
    public event EventHandler SizeChanged;
    public event EventHandler ShowingKeyboard;
    public event EventHandler HidingKeyboard;
    public event EventHandler TextInputControlChanged;

    // ---------- FNSoftInput constructor and methods

    public FNSoftInput(FNCanvas canvas)
    {
      this.canvas = canvas;
      this.caretAnchorController = new FNCaretAnchorController(canvas);
    }

    public void Initialize()
    {
      // JustHidden stays true from a detach until this timer fires after its 0.2 period.
      this.justHiddenTimer = new FNTimer(0.2, HandleJustHiddenTimer);

      caretAnchorController.Initialize();
      canvas.FocusControlChanged += new EventHandler(HandleFocusControlChanged);
      InitializeInternal();
    }

    void InitializeInternal()
    {
    }

    public bool Attach(FNTextInput ti)
    {
      bool retval = false;

      FNAndroidUtils.LogDebug(false, TAG_AND, "Attach " + ti + " " + showingKeyboard);
      // Attaching the same input again does nothing and returns false.
      if (TextInput != ti)
      {
        // tell the controller
        caretAnchorController.Attach(ti);
        // update the currentInputConnection
        TextInput = ti;
        // make sure things get reset on next ShowKeyboard
        this.needRestartInput = true;
        // reinitialize
        if (showingKeyboard)
        {
          // needRestartInput was just set, so this call also restarts input for the new text input
          // while the keyboard is up.
          ShowKeyboard(ti);
        }
        retval = true;
      }

      return retval;
    }

    public void ShowKeyboard(FNTextInput ti)
    {
      FNAndroidUtils.LogDebug(false, TAG_AND, "ShowKeyboard " + ti + " " + showingKeyboard);
      // Only the attached text input can show the keyboard, and calls for any other input are
      // ignored.
      if (textInput == ti)
      {
        InputMethodManager imm = InputMethodManager.FromContext(canvas.Context);
        if (!showingKeyboard)
        {
          canvas.RequestFocus();
          imm.ShowSoftInput(canvas, 0);
          // notify listeners
          if (ShowingKeyboard != null)
          {
            ShowingKeyboard(this, EventArgs.Empty);
          }
          showingKeyboard = true;
        }
        // The old connection is detached before the restart, which disables it and removes its key
        // listener, so it no longer edits the text input.
        if (needRestartInput)
        {
          // tell the input connection that it is no longer attached
          if (currentInputConnection != null)
          {
            currentInputConnection.TextInput = null;
          }
          // restart the input method
          imm.RestartInput(canvas);
          this.needRestartInput = false;
        }
      }
    }

    public void ShowKeyboard()
    {
      // Unlike the overload that takes a text input, this one never restarts input.
      if (textInput != null && !showingKeyboard)
      {
        canvas.RequestFocus();
        InputMethodManager imm = InputMethodManager.FromContext(canvas.Context);
        imm.ShowSoftInput(canvas, 0);
        // notify listeners
        if (ShowingKeyboard != null)
        {
          ShowingKeyboard(this, EventArgs.Empty);
        }
        showingKeyboard = true;
      }
    }

    public void HideKeyboard()
    {
      if (textInput != null && showingKeyboard)
      {
        InputMethodManager imm = InputMethodManager.FromContext(canvas.Context);
        imm.HideSoftInputFromWindow(canvas.WindowToken, HideSoftInputFlags.None);
        imm.RestartInput(canvas);
        // notify listeners
        if (HidingKeyboard != null)
        {
          HidingKeyboard(this, EventArgs.Empty);
        }
        showingKeyboard = false;
      }
    }

    public void DetachAndHideKeyboard(FNTextInput ti)
    {
      FNAndroidUtils.LogDebug(false, TAG_AND, "DetachAndHideKeyboard " + ti + " " + showingKeyboard);
      // A null input, or one other than the attached input, is ignored, so a detach for an older
      // input cannot hide the keyboard for a newer one.
      if (ti != null && TextInput == ti)
      {
        // tell the controller
        caretAnchorController.Detach(TextInput);
        // reset
        if (currentInputConnection != null && currentInputConnection.TextInput == textInput)
        {
          // The connection is cleared only while it is still bound to this input, and a connection
          // for another input is left alone.
          currentInputConnection.TextInput = null;
        }
        TextInput = null;
        // hide the keyboard
        InputMethodManager imm = InputMethodManager.FromContext(canvas.Context);
        // The keyboard is hidden regardless of showingKeyboard, and that flag is not changed here.
        imm.HideSoftInputFromWindow(canvas.WindowToken, HideSoftInputFlags.None);
        imm.RestartInput(canvas);
        // notify listeners
        if (HidingKeyboard != null)
        {
          HidingKeyboard(this, EventArgs.Empty);
        }
        // start a timer to clear the just hidden
        justHidden = true;
        justHiddenTimer.Start();
      }
    }

    #region Public properties

    public Size Size
    {
      get { return size; }
      set
      {
        // Events fire only on a real change, so repeated layout passes with the same size raise
        // nothing.
        if (!size.Equals(value))
        {
          size = value;
          if (SizeChanged != null)
          {
            SizeChanged(this, CreateEventArgs);
          }
        }
      }
    }

    public FNTextInput TextInput
    {
      get { return textInput; }
      set
      {
        if (value != TextInput)
        {
          textInput = value;
          if (TextInputControlChanged != null)
          {
            TextInputControlChanged(this, CreateEventArgs);
          }
        }
      }
    }

    public Size Offset
    {
      get
      {
        // Width is always 0, and height is the caret anchor height for this canvas.
        Size anchorSize = FNCaretAnchorController.GetAnchorSize(canvas);
        return new Size(0, anchorSize.Height);
      }
    }

    public bool Visible
    {
      get { return !size.IsEmpty; }
    }

    public FNCaretAnchorController CaretAnchorController
    {
      get { return caretAnchorController; }
    }

    public SoftInputEventArgs CreateEventArgs
    {
      get
      {
        FNControl control = TextInput;
        // When the text input sits inside an FNItem, listeners receive the item instead of the
        // input.
        if (control != null && control.Parent != null && control.Parent is FNItem)
        {
          control = control.Parent;
        }
        // Each call builds a new snapshot of the current values.
        return new SoftInputEventArgs(Visible, Size, Offset, control);
      }
    }
    #endregion

    #region Keyboard state methods

    public class SoftInputEventArgs : EventArgs
    {
      public FNControl TextInput;
      public bool Visible;
      public Size Size = Size.Empty;
      public Size Offset = Size.Empty;

      public SoftInputEventArgs(bool visible, Size size, Size offset, FNControl textInput)
      {
        this.Visible = visible;
        this.Size = size;
        this.Offset = offset;
        this.TextInput = textInput;
      }
    }

    public void CheckKeyboardState()
    {
      Activity activity = canvas.Activity;
      if (activity != null)
      {
        Rect r = new Rect();
        activity.Window.DecorView.GetWindowVisibleDisplayFrame(r);

        // A zero-height frame leaves Size unchanged.
        if (r.Height() > 0)
        {
          Size s = new Size(activity.Window.DecorView.RootView.Width - r.Width(), activity.Window.DecorView.RootView.Height - r.Height());
          // For example, a root of 1080x1920 and a visible frame of 1080x1100 give s = (0, 820).
          // If FNCanvas.Scale(100) were 250, this counts as a keyboard, while a 60-pixel gap would
          // give Size.Empty.
          Size = (s.Height > FNCanvas.Scale(100)) ? s : Size.Empty;
        }
        FNAndroidUtils.LogDebug(false, TAG_AND, "CheckKeyboardState " + size + " " + Visible);
      }
      else
      {
        Size = Size.Empty;
      }
      // The keyboard flag follows the measurement. The current connection is enabled only while a
      // keyboard is measured, so its Editable returns null once the keyboard is gone.
      showingKeyboard = !Size.IsEmpty;
      if (currentInputConnection != null)
      {
        currentInputConnection.Enabled = showingKeyboard;
      }
    }
    #endregion

    #region InputMethodService

    public bool OnCheckIsTextEditor()
    {
      FNAndroidUtils.LogDebug(false, TAG_AND, "OnCheckIsTextEditor");
      // Reports the canvas as a text editor in every case.
      return true;
    }

    public IInputConnection OnCreateInputConnection(EditorInfo outAttrs)
    {
      // With no attached text input, no connection is made and null is returned.
      if (TextInput != null)
      {
        // tell any old connection that it doesn't have a text input
        if (currentInputConnection != null)
        {
          // The replaced connection is detached first, so it stops editing the text input.
          currentInputConnection.TextInput = null;
        }
        currentInputConnection = new EditableInputConnection(this, TextInput);
        outAttrs.InputType = TextInput.AndroidInputType;
        outAttrs.ImeOptions = (ImeFlags)TextInput.AndroidImeOptions;
        // A null or empty Hint gives a null label, and the hint text reuses that same label.
        outAttrs.Label = (string.IsNullOrEmpty(TextInput.Hint)) ? null : new Java.Lang.String(TextInput.Hint);
        outAttrs.HintText = outAttrs.Label;
        // The IME starts from the text input's current selection span.
        outAttrs.InitialSelStart = Android.Text.Selection.GetSelectionStart(TextInput.EditableText);
        outAttrs.InitialSelEnd = Android.Text.Selection.GetSelectionEnd(TextInput.EditableText);
        FNAndroidUtils.LogDebug(false, TAG_AND, "OnCreateInputConnection " + FNAndroidUtils.DumpEditInfo(outAttrs));
        return currentInputConnection;
      }
      return null;
    }
    #endregion

    #region IOnGlobalLayoutListener methods

    public void OnGlobalLayout()
    {
      CheckKeyboardState();
    }
    #endregion

    #region HandleFocusControlChanged

    void HandleFocusControlChanged(object sender, EventArgs e)
    {
      // Focus moving to a text input, a caret anchor or the anchor context menu keeps the input
      // attached.
      if (!(canvas.FocusControl is FNTextInput) && !caretAnchorController.AnchorHasFocus && !CaretAnchorController.ContextMenuHasFocus)
      {
        if (canvas.IsTouchScreen && TextInput != null)
        {
          // On touch screens the input also leaves editing mode before it is detached.
          TextInput.Editing = false;
        }
        // With no attached input this call does nothing.
        DetachAndHideKeyboard(TextInput);
      }
    }

    /// <summary>
    /// Gets true if the input was recently hidden.
    /// </summary>
    public bool JustHidden
    {
      get { return justHidden; }
    }

    /// <summary>
    /// Callback after a brief period to allow the recently hidden effect to wear off.
    /// </summary>
    /// <param name="sender">The timer.</param>
    /// <param name="e">The event arguments.</param>
    void HandleJustHiddenTimer(object sender, EventArgs e)
    {
      justHidden = false;
    }
    #endregion

    #region Variables

    /// <summary>
    /// Size of the SoftInput.
    /// </summary>
    Size size = Size.Empty;

    /// <summary>
    /// Holds the newest connection; older ones are detached when they are replaced.
    /// </summary>
    EditableInputConnection currentInputConnection;

    private FNCanvas canvas;
    private FNCaretAnchorController caretAnchorController;
    private FNTextInput textInput;

    /// <summary>
    /// Set by ShowKeyboard and HideKeyboard, and overwritten by CheckKeyboardState from the
    /// measured size.
    /// </summary>
    private bool showingKeyboard;
    /// <summary>
    /// Set by Attach and cleared once ShowKeyboard(FNTextInput) has restarted input.
    /// </summary>
    private bool needRestartInput;
    private bool justHidden;

    private FNTimer justHiddenTimer;
    #endregion
  }
}
