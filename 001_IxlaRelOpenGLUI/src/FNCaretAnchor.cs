/*
 * Provides a touchable image handle that marks a character index in text. It has center, left and
 * right variants, and its bitmap follows the type. Touch input is passed to the owning
 * FNCaretAnchorController. An optional timer hides the anchor a set number of seconds after it is
 * shown. Anchors never show on canvases that are not touch screens.
 */
using System;
using System.Drawing;
using Android.Views;
using Android.Graphics;
using IxlaRel.OpenGL.UI.Controls;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI
{
  public class FNCaretAnchor : FNImage
  {
    #region Public definitions

    /// <summary>
    /// Anchor types.
    /// </summary>
    public enum AnchorType { Center, Left, Right };
    #endregion

    #region FNCaretAnchor constructor

    public FNCaretAnchor(FNCanvas canvas, string name, FNCaretAnchorController controller, AnchorType type, int visibleTimeSeconds = 0) : base(canvas, name, GetAnchorBitmap(type))
    {
      this.type = type;
      this.controller = controller;
      TouchEnabled = true;
      CanFocus = true;
      // A value of zero or less means no timer, so the anchor stays visible until it is hidden
      // explicitly.
      if (visibleTimeSeconds > 0)
      {
        visibleTimer = new FNTimer(visibleTimeSeconds, HandleVisibleTimer);
      }
      new FNPanGestureRecognizer(this, null, false);
    }
    #endregion

    #region Public properties

    /// <summary>
    /// Gets or sets the character index of this anchor.
    /// </summary>
    public int Index
    {
      get { return index; }
      set
      {
        // LastIndex moves only on a real change. Starting from -1, setting 5 gives LastIndex -1.
        // Setting 5 again changes nothing. Then setting 8 gives LastIndex 5.
        if (index != value)
        {
          lastIndex = index;
          index = value;
        }
      }
    }

    /// <summary>
    /// Gets the character index before the last time Index was set.
    /// </summary>
    public int LastIndex
    {
      get { return lastIndex; }
    }

    /// <summary>
    /// Gets or sets the anchor type, i.e. Center, Left or Right,
    /// </summary>
    public AnchorType Type
    {
      get { return type; }
      // Image and Size are refreshed so the control matches the new bitmap.
      set { type = value; Image = GetAnchorBitmap(type); Size = Image.Size; }
    }

    /// <summary>
    /// Gets or set whether the anchor is visible.
    /// </summary>
    public override bool Visible
    {
      // With a timer, the anchor counts as hidden once the timer has stopped, even if the base
      // flag is still set.
      get { return base.Visible && (visibleTimer == null || visibleTimer.Enabled); }
      set
      {
        if (canvas == null || !canvas.IsTouchScreen)
        {
          base.Visible = false;
          return;
        }
        if (visibleTimer != null)
        {
          visibleTimer.Stop();
          // The timer restarts on every show, so each show gets the full time, while hiding only
          // stops it.
          if (value)
          {
            visibleTimer.Start();
          }
        }
        base.Visible = value;
      }
    }
    #endregion

    #region Touch input

    public override void HandleTouchInput(FNTouchInput input)
    {
      base.HandleTouchInput(input);
      if (controller != null)
      {
        controller.HandleAnchorTouchInput(this, input);
        // The input is marked handled only when a controller received it.
        input.Handled = true;
      }
    }

    public void HandleVisibleTimer(object sender, EventArgs e)
    {
      Visible = false;
    }
    #endregion

    #region Static methods

    public static FNBitmap GetAnchorBitmap(AnchorType type)
    {
      switch (type)
      {
        case AnchorType.Left:
          return FNRes.Image.AnchorLeft;

        case AnchorType.Right:
          return FNRes.Image.AnchorRight;

        default:
          return FNRes.Image.AnchorCenter;
      }
    }
    #endregion

    #region Variables

    AnchorType type;
    FNCaretAnchorController controller;
    FNTimer visibleTimer;

    /// <summary>
    /// -1 means no index has been set yet.
    /// </summary>
    int index = -1;
    int lastIndex = -1;
    #endregion
  }
}
