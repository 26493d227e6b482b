using System;
using System.Drawing;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
  /// <summary>
  /// Caret anchors and copy/paste menu of the text input that the soft keyboard is attached to.
  /// The center anchor hangs under the caret for a while after a tap and drags the caret; with a
  /// selection the left and right anchors hang under its ends and drag them.  The menu (cut, copy,
  /// paste, select all) shows above the text when the center anchor is tapped or a selection is
  /// made.  Anchors and menu live on the canvas's root control and take the focus while touched,
  /// which the soft keyboard and the text input treat as editing going on.
  /// </summary>
  public class FNCaretAnchorController
  {
    #region Public definitions

    public static int DefaultCenterAnchorVisibleTime = 4;
    public static int DefaultMenuSpacing = FNCanvas.Scale(6);
    public static int DefaultMenuPadding = FNCanvas.Scale(10);
    public static Color DefaultMenuColor = Color.FromArgb(0xF0, 0x30, 0x30, 0x30);
    public static Color DefaultMenuTextColor = Color.White;
    #endregion

    #region FNCaretAnchorController constructor and methods

    public FNCaretAnchorController(FNCanvas canvas)
    {
      this.canvas = canvas;
    }

    /// <summary>
    /// Creates the anchors and the menu, hidden, on the root control.
    /// </summary>
    public void Initialize()
    {
      centerAnchor = CreateAnchor("centerAnchor", FNCaretAnchor.AnchorType.Center, DefaultCenterAnchorVisibleTime);
      leftAnchor = CreateAnchor("leftAnchor", FNCaretAnchor.AnchorType.Left, 0);
      rightAnchor = CreateAnchor("rightAnchor", FNCaretAnchor.AnchorType.Right, 0);

      contextMenu = new FNControl(canvas, "contextMenu", Rectangle.Empty, DefaultMenuColor);
      contextMenu.Visible = false;
      menuButtons = new FNButton[] {
        CreateMenuButton("Cut", FNTextInput.ID_CUT),
        CreateMenuButton("Copy", FNTextInput.ID_COPY),
        CreateMenuButton("Paste", FNTextInput.ID_PASTE),
        CreateMenuButton("Select all", FNTextInput.ID_SELECT_ALL) };
      canvas.RootControl.Add(contextMenu);
    }

    /// <summary>
    /// Starts serving a text input.
    /// </summary>
    public void Attach(FNTextInput textInput)
    {
      if (textInput != this.textInput)
      {
        Detach(this.textInput);
        this.textInput = textInput;
        if (textInput != null)
        {
          textInput.UpdateVisibilityOfContextMenu += HandleTextChanged;
          textInput.CanvasLocationChanged += HandleTextInputMoved;
          wasSelected = false;
          menuRequested = false;

          // keep the anchors and the menu above everything, modals included
          canvas.RootControl.Controls.BringToFront(centerAnchor);
          canvas.RootControl.Controls.BringToFront(leftAnchor);
          canvas.RootControl.Controls.BringToFront(rightAnchor);
          canvas.RootControl.Controls.BringToFront(contextMenu);
          Update(textInput);
        }
      }
    }

    /// <summary>
    /// Stops serving a text input and hides the anchors and the menu.
    /// </summary>
    public void Detach(FNTextInput textInput)
    {
      if (textInput != null && textInput == this.textInput)
      {
        textInput.UpdateVisibilityOfContextMenu -= HandleTextChanged;
        textInput.CanvasLocationChanged -= HandleTextInputMoved;
        this.textInput = null;
        menuRequested = false;
        centerAnchor.Visible = false;
        leftAnchor.Visible = false;
        rightAnchor.Visible = false;
        UpdateCopyPasteVisibility();
      }
    }

    /// <summary>
    /// Follows the caret or the selection of the served text input: the selection anchors are
    /// shown under the selection ends, the center anchor (if showing) is moved under the caret.
    /// </summary>
    public void Update(FNTextInput textInput)
    {
      if (textInput == null || textInput != this.textInput)
        return;

      bool selected = textInput.Editing && textInput.AnySelected;
      // a new selection brings up the menu, a cleared one takes it away
      if (selected != wasSelected)
      {
        wasSelected = selected;
        menuRequested = selected;
      }

      if (selected)
      {
        centerAnchor.Visible = false;
        bool reversed = textInput.SelectStartIndex > textInput.SelectEndIndex;
        Point start = reversed ? textInput.SelectEndLocation : textInput.SelectStartLocation;
        Point end = reversed ? textInput.SelectStartLocation : textInput.SelectEndLocation;
        leftAnchor.Visible = PlaceAnchor(leftAnchor, start);
        rightAnchor.Visible = PlaceAnchor(rightAnchor, end);
      }
      else
      {
        leftAnchor.Visible = false;
        rightAnchor.Visible = false;
        // the center anchor keeps its own countdown, so it's only hidden here, never shown
        if (centerAnchor.Visible && (!textInput.Editing || !PlaceAnchor(centerAnchor, textInput.CaretPoint1)))
          centerAnchor.Visible = false;
      }

      UpdateCopyPasteVisibility();
    }

    /// <summary>
    /// Shows the center anchor under the caret of the served text input, if it has no selection.
    /// </summary>
    public void ShowCenterAnchor(FNTextInput textInput)
    {
      if (textInput != null && textInput == this.textInput && textInput.Editing && !textInput.AnySelected &&
        PlaceAnchor(centerAnchor, textInput.CaretPoint1))
      {
        centerAnchor.Visible = true;
      }
    }

    /// <summary>
    /// Shows the menu, with the commands that apply, above the caret or the selection when it has
    /// been asked for, and hides it otherwise.
    /// </summary>
    /// <returns>True if an anchor or the menu is being touched, i.e. the focus is moving to them
    /// and the text input is still being edited.</returns>
    public bool UpdateCopyPasteVisibility()
    {
      bool visible = (textInput != null && textInput.Editing && menuRequested);
      if (visible)
      {
        // the commands that apply
        bool selected = textInput.AnySelected;
        menuButtons[0].Visible = selected && !textInput.ReadOnly;
        menuButtons[1].Visible = selected;
        menuButtons[2].Visible = !textInput.ReadOnly && textInput.HasPaste;
        menuButtons[3].Visible = textInput.Text.Length > 0 && !textInput.AllSelected;

        // lay them out in a row
        int x = 0;
        foreach (FNButton button in menuButtons)
        {
          if (button.Visible)
          {
            button.Location = new Point(x, 0);
            x += button.Width;
          }
        }
        contextMenu.Size = new Size(x, FNMenu.DefaultHeight);
        visible = (x > 0);

        // above the line of the caret or the selection start, or under its anchors if there's no room
        Point loc = RootLocation(textInput,
          selected ? (textInput.SelectStartIndex < textInput.SelectEndIndex ? textInput.SelectStartLocation : textInput.SelectEndLocation) : textInput.CaretPoint1);
        int y = loc.Y - contextMenu.Height - DefaultMenuSpacing;
        if (y < 0)
          y = loc.Y + textInput.Font.Height + GetAnchorSize(canvas).Height + DefaultMenuSpacing;
        x = Math.Max(0, Math.Min(loc.X - contextMenu.Width / 2, canvas.RootControl.Width - contextMenu.Width));
        contextMenu.Location = new Point(x, y);
      }
      contextMenu.Visible = visible;

      return centerAnchor.Touching || leftAnchor.Touching || rightAnchor.Touching || Array.Exists(menuButtons, b => b.Touching);
    }

    /// <summary>
    /// Drags the caret or a selection end along with an anchor; a tap on the center anchor brings
    /// up or takes away the menu.  The text input gets the focus back when the anchor is let go.
    /// </summary>
    public void HandleAnchorTouchInput(FNCaretAnchor anchor, FNTouchInput input)
    {
      if (textInput == null)
        return;

      switch (input.Action)
      {
        case FNInputAction.Down:
          touchDownPoint = input.Location;
          dragged = false;
          break;

        case FNInputAction.Move:
          {
            dragged = true;

            // the point of the anchor that touches the text, moved with the finger, one half line
            // above the anchor's top
            Point loc = RootLocation(anchor, Point.Empty);
            loc.X += input.Location.X - touchDownPoint.X + (anchor.Type == FNCaretAnchor.AnchorType.Center ? anchor.Width / 2 :
              anchor.Type == FNCaretAnchor.AnchorType.Left ? anchor.Width : 0);
            loc.Y += input.Location.Y - touchDownPoint.Y - textInput.Font.Height / 2;

            // in the text input's content
            Point origin = RootLocation(textInput, Point.Empty);
            int index = textInput.GetIndex(new Point(loc.X - origin.X, loc.Y - origin.Y));

            int start = Math.Min(textInput.SelectStartIndex, textInput.SelectEndIndex);
            int end = Math.Max(textInput.SelectStartIndex, textInput.SelectEndIndex);
            switch (anchor.Type)
            {
              case FNCaretAnchor.AnchorType.Left:
                start = Math.Min(index, end - 1);
                textInput.SetSelected(start, end - start);
                break;

              case FNCaretAnchor.AnchorType.Right:
                end = Math.Max(index, start + 1);
                textInput.SetSelected(start, end - start);
                break;

              default:
                textInput.CaretIndex = index;
                centerAnchor.Visible = true;
                break;
            }
          }
          break;

        case FNInputAction.Up:
        case FNInputAction.Cancel:
          if (anchor != centerAnchor)
            menuRequested = true;
          else if (!dragged && input.Action == FNInputAction.Up)
            menuRequested = !menuRequested;
          textInput.HasFocus = true;
          Update(textInput);
          break;
      }
    }
    #endregion

    #region Public properties

    /// <summary>
    /// Gets the text input being served.
    /// </summary>
    public FNTextInput TextInput
    {
      get { return textInput; }
    }

    /// <summary>
    /// Gets whether one of the anchors has the focus.
    /// </summary>
    public bool AnchorHasFocus
    {
      get
      {
        FNControl control = canvas.FocusControl;
        return control != null && (control == centerAnchor || control == leftAnchor || control == rightAnchor);
      }
    }

    /// <summary>
    /// Gets whether the menu or one of its buttons has the focus.
    /// </summary>
    public bool ContextMenuHasFocus
    {
      get
      {
        FNControl control = canvas.FocusControl;
        return control != null && contextMenu != null && (control == contextMenu || contextMenu.Contains(control));
      }
    }
    #endregion

    #region Static methods

    /// <summary>
    /// Gets the size of an anchor, i.e. how far it reaches under the text.
    /// </summary>
    public static Size GetAnchorSize(FNCanvas canvas)
    {
      return FNCaretAnchor.GetAnchorBitmap(FNCaretAnchor.AnchorType.Center).Size;
    }
    #endregion

    #region Private methods

    FNCaretAnchor CreateAnchor(string name, FNCaretAnchor.AnchorType type, int visibleTimeSeconds)
    {
      var anchor = new FNCaretAnchor(canvas, name, this, type, visibleTimeSeconds);
      anchor.Size = GetAnchorSize(canvas);
      anchor.Visible = false;
      canvas.RootControl.Add(anchor);
      return anchor;
    }

    FNButton CreateMenuButton(string title, int id)
    {
      var button = new FNButton(canvas, "contextMenu" + id, title);
      button.TextColor = DefaultMenuTextColor;
      button.Size = new Size(button.TitleLabel.Font.StringSize(title).Width + DefaultMenuPadding * 2, FNMenu.DefaultHeight);
      button.Tag = id;
      button.CanFocus = true;
      button.Tapped += HandleMenuButtonTapped;
      contextMenu.Add(button);
      return button;
    }

    /// <summary>
    /// Places an anchor under the text line at a location in a text input's content.
    /// </summary>
    /// <returns>True if the location is in the visible part of the text input.</returns>
    bool PlaceAnchor(FNCaretAnchor anchor, Point contentLocation)
    {
      Point view = new Point(contentLocation.X - textInput.ContentOffset.X, contentLocation.Y - textInput.ContentOffset.Y);
      Point loc = RootLocation(textInput, contentLocation);
      loc.Y += textInput.Font.Height;
      switch (anchor.Type)
      {
        case FNCaretAnchor.AnchorType.Left:
          loc.X -= anchor.Width;
          break;
        case FNCaretAnchor.AnchorType.Center:
          loc.X -= anchor.Width / 2;
          break;
      }
      anchor.Location = loc;
      return view.X >= 0 && view.X <= textInput.Width && view.Y >= 0 && view.Y < textInput.Height;
    }

    /// <summary>
    /// Gets a location in a control's content (for a text input, scrolled by its content offset)
    /// in root control coordinates.
    /// </summary>
    Point RootLocation(FNControl control, Point location)
    {
      Point loc = canvas.CanvasLocation(control);
      var textInput = control as FNTextInput;
      if (textInput != null)
      {
        loc.X -= textInput.ContentOffset.X;
        loc.Y -= textInput.ContentOffset.Y;
      }
      return new Point(loc.X + location.X - canvas.RootControl.X, loc.Y + location.Y - canvas.RootControl.Y);
    }

    void HandleMenuButtonTapped(object sender, EventArgs e)
    {
      FNTextInput textInput = this.textInput;
      if (textInput != null)
      {
        menuRequested = false;
        // the commands act on the selection only while the text input has the focus
        textInput.HasFocus = true;
        textInput.OnTextContextMenuItem(((FNControl)sender).Tag);
        UpdateCopyPasteVisibility();
      }
    }

    void HandleTextChanged(object sender, EventArgs e)
    {
      menuRequested = false;
      UpdateCopyPasteVisibility();
    }

    void HandleTextInputMoved(object sender, EventArgs e)
    {
      Update(textInput);
    }
    #endregion

    #region Variables

    FNCanvas canvas;
    FNTextInput textInput;
    FNCaretAnchor centerAnchor;
    FNCaretAnchor leftAnchor;
    FNCaretAnchor rightAnchor;
    FNControl contextMenu;
    FNButton[] menuButtons;

    /// <summary>
    /// Whether the menu has been asked for (tap on the center anchor, a new selection).
    /// </summary>
    bool menuRequested;
    bool wasSelected;
    bool dragged;
    Point touchDownPoint;
    #endregion
  }
}
