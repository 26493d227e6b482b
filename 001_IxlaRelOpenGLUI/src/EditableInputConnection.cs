/*
 * Bridges the Android input method to an FNTextInput drawn on a GL canvas. The IME edits the text
 * input's editable text through BaseInputConnection, while batch edits, editor actions and context
 * menu actions are forwarded to the text input itself. Every operation is gated on Enabled, which
 * needs both the enabled flag and an attached text input. FNSoftInput switches Enabled from the
 * measured keyboard state and detaches the text input when a newer connection replaces this one.
 * The canvas key listener is tracked in a static field shared by all connections.
 */
using System;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.OS;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
  public class EditableInputConnection : BaseInputConnection
  {
    /// <summary>
    /// Passing true to the base constructor marks this as a full editor, and the text input's key
    /// listener is installed on its canvas right away.
    /// </summary>
    public EditableInputConnection(FNSoftInput si, FNTextInput ti) : base(ti.Canvas, true)
    {
      this.softInput = si;
      this.textInput = ti;
      this.OnKeyListener = ti.OnKeyListener;
      FNAndroidUtils.LogDebug(false, "EditableInputConnection " + guid, "EditableInputConnection " + FNAndroidUtils.DumpCharSeq(textInput.EditableText));
    }

    #region InputConnection methods

    /// <summary>
    /// Base-class editing such as CommitText works on the editable returned here, so returning null
    /// while disabled leaves the IME nothing to change.
    /// </summary>
    public override IEditable Editable
    {
      get
      {
        if (Enabled)
        {
          IEditable text = (textInput != null) ? textInput.EditableText : null;
          FNAndroidUtils.LogDebug(false, "EditableInputConnection " + guid, "Editable " + FNAndroidUtils.DumpCharSeq(text));
          return text;
        }
        return null;
      }
    }

    public bool Enabled
    {
      get { return enabled && textInput != null; }
      // The key listener follows the flag: enabling installs the text input's listener on the
      // canvas, and disabling clears it.
      set
      {
        enabled = value;
        OnKeyListener = (Enabled) ? textInput.OnKeyListener : null;
      }
    }

    public FNTextInput TextInput
    {
      get { return textInput; }
      // Order matters here. On detach, Enabled is cleared while textInput is still set, because
      // the OnKeyListener setter does nothing once textInput is null. On attach, textInput is set
      // first so the listener comes from the new input.
      set
      {
        if (value == null)
        {
          Enabled = false;
          textInput = null;
        }
        else
        {
          textInput = value;
          Enabled = true;
        }
      }
    }

    OnKeyListener OnKeyListener
    {
      get { return keyListener; }
      // A null value is applied only when the text input's listener is the one recorded in the
      // shared static field, so a connection does not clear a listener it did not install.
      set
      {
        if (textInput != null)
        {
          if (value != null || textInput.OnKeyListener == keyListener)
          {
            textInput.Canvas.SetOnKeyListener(value);
            keyListener = value;
          }
        }
      }
    }

    public override bool BeginBatchEdit()
    {
      // A disabled connection first asks FNSoftInput to remeasure the keyboard, which may enable
      // the current connection before the check below.
      if (!Enabled)
      {
        softInput.CheckKeyboardState();
      }

      lock (lockObject)
      {
        FNAndroidUtils.LogDebug(false, "EditableInputConnection " + guid, "BeginBatchEdit " + batchEditNesting);
        // Each successful call raises the nesting count by one and has to be matched by an
        // EndBatchEdit.
        if (Enabled && batchEditNesting >= 0)
        {
          if (textInput != null)
          {
            textInput.BeginBatchEdit();
          }
          batchEditNesting++;
          return true;
        }
      }

      return false;
    }

    public override bool EndBatchEdit()
    {
      bool retval = false;

      lock (lockObject)
      {
        // An EndBatchEdit with no open batch returns false and leaves the count at zero.
        if (Enabled && batchEditNesting > 0)
        {
          if (textInput != null)
          {
            textInput.EndBatchEdit();
          }
          batchEditNesting--;
          retval = true;
        }
        FNAndroidUtils.LogDebug(false, "EditableInputConnection " + guid, "EndBatchEdit " + batchEditNesting);
      }

      return retval;
    }

    public override bool ClearMetaKeyStates(MetaKeyStates states)
    {
      FNAndroidUtils.LogDebug(false, "EditableInputConnection " + guid, "ClearMetaKeyStates");
      return base.ClearMetaKeyStates(states);
    }

    public override bool CommitCompletion(global::Android.Views.InputMethods.CompletionInfo text)
    {
      FNAndroidUtils.LogDebug(false, "EditableInputConnection " + guid, "CommitCompletion");
      // Completions are only logged and are not applied to the text.
      return Enabled;
    }

    public override bool CommitCorrection(CorrectionInfo correctionInfo)
    {
      FNAndroidUtils.LogDebug(false, "EditableInputConnection " + guid, "CommitCorrection");
      return Enabled;
    }

    public override bool PerformEditorAction([GeneratedEnum] ImeAction actionCode)
    {
      FNAndroidUtils.LogDebug(false, "EditableInputConnection " + guid, "PerformEditorAction " + actionCode);
      if (Enabled && textInput != null)
      {
        textInput.PerformEditorAction(actionCode);
      }
      return Enabled;
    }

    public override bool PerformContextMenuAction(int id)
    {
      FNAndroidUtils.LogDebug(false, "EditableInputConnection " + guid, "PerformContextMenuAction");
      if (Enabled && textInput != null)
      {
        // The menu action is wrapped in a batch on the text input directly, separate from this
        // connection's nesting count.
        textInput.BeginBatchEdit();
        textInput.OnTextContextMenuItem(id);
        textInput.EndBatchEdit();
      }
      return Enabled;
    }

    public override ExtractedText GetExtractedText(ExtractedTextRequest request, [GeneratedEnum] GetTextFlags flags)
    {
      ExtractedText et = new ExtractedText();
      if (Enabled && textInput != null && textInput.ExtractText(request, et))
      {
        // With the Monitor flag the IME asks for ongoing updates, so the request is kept by the
        // text input for later reports.
        if ((flags & GetTextFlags.Monitor) != 0)
        {
          textInput.SetExtracting(request);
        }
        FNAndroidUtils.LogDebug(false, "EditableInputConnection " + guid, "GetExtractedText " + FNAndroidUtils.DumpExtractedText(et));
        return et;
      }
      // Null is returned when the connection is disabled or when the text input could not extract
      // its text.
      return null;
    }

    public override bool PerformPrivateCommand(string action, Bundle data)
    {
      FNAndroidUtils.LogDebug(false, "EditableInputConnection " + guid, "PerformPrivateCommand");
      return Enabled;
    }

    public override bool CommitText(Java.Lang.ICharSequence text, int newCursorPosition)
    {
      FNAndroidUtils.LogDebug(false, "EditableInputConnection " + guid, "CommitText " + FNAndroidUtils.DumpCharSeq(text));
      return base.CommitText(text, newCursorPosition);
    }
    #endregion

    #region Variables

    const string TAG = "EditableInputConnection";

    object lockObject = new object();
    /// <summary>
    /// Tags this instance's log lines so that several connections can be told apart.
    /// </summary>
    Guid guid = Guid.NewGuid();
    bool enabled = true;
    int batchEditNesting = 0;
    FNSoftInput softInput;

    FNTextInput textInput;
    /// <summary>
    /// This field is static, so it is shared by every connection and holds the last listener set on
    /// a canvas.
    /// </summary>
    static OnKeyListener keyListener;
    #endregion
  }
}
