/*
 * Drop-down selector: a button shows the current title with an up-down indicator. When tapped with
 * two or more titles, it opens a modal popup that lists each title as a stacked segment button.
 * The nested ButtonsScrollArea owns the buttons, images, colours, shared button width and its own
 * selected index; the switch mirrors the index and title and forwards Width, Titles and
 * configuration to it. Picking a popup button by tap or Enter sets the switch index, raises
 * IndexChanged only if it differs, and hides the popup.
 */
using System;
using System.Linq;
using System.Drawing;

using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
public class FNVerticalMultiSwitch : FNImageButton
    {
    /// <summary>
    /// Raised only when a popup selection changes the index, not when Index is assigned in code.
    /// </summary>
    public event EventHandler IndexChanged;

    public static Color DefaultPopupBackgroundColor = Color.FromArgb(93, 93, 93);
    public static FNBitmap DefaultButton = FNRes.Image.ButtonBlue;
    public static FNBitmap DefaultButtonDisabled = FNRes.Image.ButtonDisabled;
    public static FNBitmap DefaultButtonPressed = FNRes.Image.ButtonBluePressed;
    public static FNBitmap DefaultPopupIndicator = FNRes.Icon.UpDown;
    public static FNBitmap DefaultPopupIndicatorDisabled = FNRes.Icon.UpDownDisabled;
    public static FNBitmap DefaultOn = FNRes.Image.SegmentOn;
    public static FNBitmap DefaultOnDisabled = FNRes.Image.SegmentOnDisabled;
    public static FNBitmap DefaultOnTop = FNRes.Image.VerticalSegmentOnTop;
    public static FNBitmap DefaultOnTopDisabled = FNRes.Image.VerticalSegmentOnTopDisabled;
    public static FNBitmap DefaultOnMiddle = FNRes.Image.VerticalSegmentOnMiddle;
    public static FNBitmap DefaultOnMiddleDisabled = FNRes.Image.VerticalSegmentOnMiddleDisabled;
    public static FNBitmap DefaultOnBottom = FNRes.Image.VerticalSegmentOnBottom;
    public static FNBitmap DefaultOnBottomDisabled = FNRes.Image.VerticalSegmentOnBottomDisabled;
    public static Color DefaultOnTextColor = Color.White;
    public static Color DefaultOnTextColorDisabled = Color.WhiteSmoke;
    public static FNBitmap DefaultOff = FNRes.Image.SegmentOff;
    public static FNBitmap DefaultOffDisabled = FNRes.Image.SegmentOffDisabled;
    public static FNBitmap DefaultOffTop = FNRes.Image.VerticalSegmentOffTop;
    public static FNBitmap DefaultOffTopDisabled = FNRes.Image.VerticalSegmentOffTopDisabled;
    public static FNBitmap DefaultOffMiddle = FNRes.Image.VerticalSegmentOffMiddle;
    public static FNBitmap DefaultOffMiddleDisabled = FNRes.Image.VerticalSegmentOffMiddleDisabled;
    public static FNBitmap DefaultOffBottom = FNRes.Image.VerticalSegmentOffBottom;
    public static FNBitmap DefaultOffBottomDisabled = FNRes.Image.VerticalSegmentOffBottomDisabled;
    public static Color DefaultOffTextColor = Color.FromArgb(96, 96, 96);
    public static Color DefaultOffTextDisabledColor = Color.DarkGray;
    /// <summary>
    /// Added on both sides of the widest title when the popup computes the shared button width.
    /// </summary>
    public static int DefaultPadding = FNCanvas.Scale(10);
    public static int DefaultTextOffset = 0;
    public static int DefaultIconOffset = 0;
    public static int DefaultTopBottomTextOffset = 0;
    /// <summary>
    /// Scaled room below the switch that is enough for the popup to open downward even when its
    /// content doesn't fit there.
    /// </summary>
    public static int DefaultMinSpaceBelow = FNCanvas.Scale(100);

    public FNVerticalMultiSwitch(FNCanvas canvas, string name, string[] titles, int maxWidth = 0, int maxHeight = 0) :
        base(canvas, name, DefaultButton, DefaultButtonPressed, DefaultButtonDisabled)
        {
        UseImageSizeInsets = true;
        TitleLabel.Alignment = FNTextAlignment.Left;
        TitleLabel.Font = canvas.GetFont(DefaultFontSize, false, false, false, true);
        TitleAlignment = FNContentAlignment.Left;
        IconAlignment = FNIconAlignment.RightJustified;
        IconTitleSpacing = FNCanvas.Scale(10);

        // The popup has to exist before Configure, Titles and Index run, because all three forward
        // to it.
        popupScrollArea = new ButtonsScrollArea(this, name + "ButtonsScrollArea", HandleButtonTapped, maxWidth, maxHeight);
        Configure(DefaultPopupBackgroundColor, DefaultOnTextColor, DefaultOnTextColorDisabled, DefaultOffTextColor, DefaultOffTextDisabledColor,
            DefaultButton, DefaultButtonDisabled, DefaultButtonPressed, DefaultPopupIndicator, DefaultPopupIndicatorDisabled,
            DefaultOn, DefaultOnDisabled, DefaultOnTop, DefaultOnTopDisabled, DefaultOnMiddle, DefaultOnMiddleDisabled, DefaultOnBottom, DefaultOnBottomDisabled,
            DefaultOff, DefaultOffDisabled, DefaultOffTop, DefaultOffTopDisabled, DefaultOffMiddle, DefaultOffMiddleDisabled, DefaultOffBottom, DefaultOffBottomDisabled,
            DefaultTextOffset, DefaultIconOffset, DefaultTopBottomTextOffset);

        // Titles must come before Index: Index ignores values outside the popup's title count.
        // With an empty titles array, index therefore stays -1.
        Titles = titles;
        Index = 0;
        }
        
    public FNVerticalMultiSwitch(FNCanvas canvas, string name, string[] titles) :
        this(canvas, name, titles, 0, 0)
        {
        }

    /// <summary>
    /// The popup is disposed only on explicit disposal, but the reference is cleared either way.
    /// Refresh then does nothing.
    /// </summary>
    protected override void Dispose(bool disposing)
        {
        if (disposing && popupScrollArea != null)
            popupScrollArea.Dispose();
        popupScrollArea = null;
        base.Dispose(disposing);
        }

    public override void Refresh(bool force = false)
        {
        if (needsRefresh || force)
            {
            if (popupScrollArea != null)
                {
                // The popup is refreshed first so that its button width, derived from the titles,
                // becomes the switch's own width.
                popupScrollArea.Refresh(force);
                Width = popupScrollArea.ButtonWidth;
                base.Refresh(force);
                }
            }
        }

    /// <summary>
    /// Applies a full visual scheme. The indicator is stored, button images and icons go to the
    /// switch, and everything else goes to the popup, which rebuilds its buttons. The switch text
    /// uses the on colours for both the normal and pressed states.
    /// </summary>
    public void Configure(Color backgroundColor, Color onTextColor, Color onTextDisabledColor, Color offTextColor, Color offTextDisabledColor,
        FNBitmap buttonBitmap, FNBitmap buttonDisabledBitmap, FNBitmap buttonPressedBitmap, FNBitmap popupIndicatorBitmap, FNBitmap popupIndicatorDisabledBitmap,
        FNBitmap onBitmap, FNBitmap onDisabledBitmap, FNBitmap onTopBitmap, FNBitmap onTopDisabledBitmap,
        FNBitmap onMiddleBitmap, FNBitmap onMiddleDisabledBitmap, FNBitmap onBottomBitmap, FNBitmap onBottomDisabledBitmap,
        FNBitmap offBitmap, FNBitmap offDisabledBitmap,
        FNBitmap offTopBitmap, FNBitmap offTopDisabledBitmap, FNBitmap offMiddleBitmap, FNBitmap offMiddleDisabledBitmap, FNBitmap offBottomBitmap, FNBitmap offBottomDisabledBitmap,
        int textOffset, int iconOffset, int topBottomTextOffset)
        {
        // This must be set before the popup's Configure runs, because rebuilding the buttons adds
        // PopupIndicator.Width into the button width.
        PopupIndicator = popupIndicatorBitmap;
        SetImages(buttonBitmap, buttonPressedBitmap, buttonDisabledBitmap);
        SetIcons(popupIndicatorBitmap, popupIndicatorDisabledBitmap);
        popupScrollArea.Configure(backgroundColor, onTextColor, onTextDisabledColor, offTextColor, offTextDisabledColor,
            onBitmap, onDisabledBitmap, onTopBitmap, onTopDisabledBitmap, onMiddleBitmap, onMiddleDisabledBitmap, onBottomBitmap, onBottomDisabledBitmap,
            offBitmap, offDisabledBitmap,
            offTopBitmap, offTopDisabledBitmap, offMiddleBitmap, offMiddleDisabledBitmap, offBottomBitmap, offBottomDisabledBitmap,
            topBottomTextOffset);
        TitleOffsets = new Point(0, textOffset);
        IconOffsets = new Point(0, iconOffset);
        TextColor = onTextColor;
        PressedTextColor = onTextColor;
        DisabledTextColor = onTextDisabledColor;
        }

    public FNBitmap PopupIndicator { get; private set; }

    /// <summary>
    /// Keeps the popup buttons' width in step with the switch; a later Titles rebuild on the popup
    /// recomputes it.
    /// </summary>
    public override int Width
        {
        set
            {
            popupScrollArea.ButtonWidth = value;
            base.Width = value;
            }
        }

    public string[] Titles
        {
        get { return popupScrollArea.Titles; }
        set
            {
            popupScrollArea.Titles = value;
            SetNeedsRefresh();
            }
        }

    public int Index
        {
        get { return index; }
        set
            {
            // Out-of-range values are silently ignored; for example, with 3 titles, 3 or -1 leaves
            // the index as it was.
            if (value >= 0 && value < popupScrollArea.NumTitles)
                {
                index = value;
                popupScrollArea.Index = value;
                Title = popupScrollArea.Titles[index];
                }
            }
        }

    protected override void FireTapped()
        {
        base.FireTapped();
        // Only two or more titles open the popup; with one title, the tap just fires. The popup
        // index is reset to the switch's so that arrow-key moves left behind by an Escape close
        // don't carry over.
        if (popupScrollArea.NumTitles > 1)
            {
            popupScrollArea.Index = index;
            popupScrollArea.Show();

            // announce popup is shown .
            this.virtualView?.RaiseVisibilityChange();

            // announce focus has changed due to popup being shown
            this.popupScrollArea.VirtualView?.RaiseVisibilityChange();
            }
        }

    private void HandleButtonTapped(object sender, EventArgs e)
        {
        // The sender's Tag is treated as the chosen title position. It is compared before
        // assigning, because Index overwrites index.
        int tag = ((FNMultiButton)sender).Tag;
        bool changed = tag != index;
        Index = tag;
        if (changed)
            FireIndexChanged();
        popupScrollArea.Hide();

        // announce popup is hidden
        this.virtualView?.RaiseVisibilityChange();

        // announce focus has changed back to switch
        this.popupScrollArea.VirtualView?.RaiseVisibilityChange();
        }

    protected void FireIndexChanged()
        {
        IndexChanged?.Invoke(this, EventArgs.Empty);
        }

    /// <summary>
    /// Modal popup listing the titles as vertically stacked FNMultiButtons. It holds the selected
    /// index, the width shared by all buttons, and every image and colour used to rebuild them. It
    /// sizes and places itself against the switch's position on the canvas.
    /// </summary>
    internal class ButtonsScrollArea : FNScrollArea
        {
        public ButtonsScrollArea(FNVerticalMultiSwitch vmSwitch, string name, EventHandler buttonTappedHandler, int maxWidth = 0, int maxHeight = 0) :
            base(vmSwitch.Canvas, name)
            {
            // The popup survives modal closes so the same instance can reopen; the switch disposes
            // it.
            ContainerInfo.DisposeOnClose = false;
            this.vmSwitch = vmSwitch;
            this.buttonTappedHandler = buttonTappedHandler;
            // Kept in a field so the identical delegate instance can later be removed from
            // canvas.Resized.
            canvasResizedHandler = HandleCanvasResized;
            Visible = false;
            this.maxWidth = maxWidth;
            this.maxHeight = maxHeight;

            // remove inherited automation view
            CleanupAutomationObjects();

            // setup virtual view if FNVertical Scroll Area if Automation is enabled
            if (this.Canvas.AutomationEnabled)
                {
                // Replaces the removed inherited automation view with a group view that exposes
                // the content area.
                virtualView  = new ButtonScrollAreaVirtualView(this);
                ((FNVirtualViewGroup)this.VirtualView).AddChild(ContentArea);
                }
            }

        protected override void Dispose(bool disposing)
            {
            // Unhooks the resize handler in case the popup is disposed while it is still
            // subscribed.
            if (canvas != null)
                canvas.Resized -= canvasResizedHandler;
            base.Dispose(disposing);
            }

        public override void Refresh(bool force = false)
            {
            if (needsRefresh || force)
                {
                if (buttons != null)
                    {
                    base.Refresh(force);
                    // The background colour is painted only when the scroll bar is showing;
                    // otherwise the popup is transparent.
                    BackgroundColor = (VerticalScrollBar.Visible ? backgroundColor : Color.Transparent);
                    Point swLoc = canvas.CanvasLocation(vmSwitch);
                    int padding = FNCanvas.Scale(10);
                    // Space below equals canvas height minus the switch's bottom edge minus
                    // padding.
                    int canvasHeight = canvas.Height - swLoc.Y - vmSwitch.Height - padding;
                    // With scale 1, canvas 800, switch at Y 600 and height 50: below = 140 ≥ 100,
                    // so the height is min(140, content). If the switch is at Y 700, below = 40;
                    // content of 300 then uses the space above, min(690, 300) = 300.
                    if (ContentSize.Height <= canvasHeight || canvasHeight >= DefaultMinSpaceBelow)
                        canvasHeight = Math.Min(canvasHeight, ContentSize.Height);
                    else
                        canvasHeight = Math.Min(swLoc.Y - padding, ContentSize.Height);
                    if (maxHeight > 0)
                        canvasHeight = Math.Min(canvasHeight, maxHeight);
                    // When the scroll bar shows, the width grows by its width plus 4 scaled pixels
                    // so the buttons aren't covered.
                    Size = new Size(buttonWidth + (VerticalScrollBar.Visible ? VerticalScrollBarWidth + FNCanvas.Scale(4) : 0), canvasHeight);
                    }
                }
            }

        public void Configure(Color backgroundColor, Color onTextColor, Color onTextDisabledColor, Color offTextColor, Color offTextDisabledColor,
            FNBitmap onBitmap, FNBitmap onDisabledBitmap, FNBitmap onTopBitmap, FNBitmap onTopDisabledBitmap,
            FNBitmap onMiddleBitmap, FNBitmap onMiddleDisabledBitmap, FNBitmap onBottomBitmap, FNBitmap onBottomDisabledBitmap,
            FNBitmap offBitmap, FNBitmap offDisabledBitmap,
            FNBitmap offTopBitmap, FNBitmap offTopDisabledBitmap, FNBitmap offMiddleBitmap, FNBitmap offMiddleDisabledBitmap, FNBitmap offBottomBitmap, FNBitmap offBottomDisabledBitmap,
            int topBottomTextOffset)
            {
            this.backgroundColor = backgroundColor;
            this.onTextColor = onTextColor;
            this.onTextDisabledColor = onTextDisabledColor;
            this.offTextColor = offTextColor;
            this.offTextDisabledColor = offTextDisabledColor;
            this.onBitmap = onBitmap;
            this.onDisabledBitmap = onDisabledBitmap;
            this.onTopBitmap = onTopBitmap;
            this.onTopDisabledBitmap = onTopDisabledBitmap;
            this.onMiddleBitmap = onMiddleBitmap;
            this.onMiddleDisabledBitmap = onMiddleDisabledBitmap;
            this.onBottomBitmap = onBottomBitmap;
            this.onBottomDisabledBitmap = onBottomDisabledBitmap;
            this.offBitmap = offBitmap;
            this.offDisabledBitmap = offDisabledBitmap;
            this.offTopBitmap = offTopBitmap;
            this.offTopDisabledBitmap = offTopDisabledBitmap;
            this.offMiddleBitmap = offMiddleBitmap;
            this.offMiddleDisabledBitmap = offMiddleDisabledBitmap;
            this.offBottomBitmap = offBottomBitmap;
            this.offBottomDisabledBitmap = offBottomDisabledBitmap;
            this.topBottomTextOffset = topBottomTextOffset;
            Titles = Titles;
            }

        private void HandleCanvasResized(object sender, EventArgs e)
            {
            SetLocation();
            }

        /// <summary>
        /// Uses the same below-or-above test as Refresh, but without padding. Below puts the
        /// popup's top at the switch's bottom edge; above puts its bottom at the switch's top edge,
        /// using the current Height.
        /// </summary>
        private void SetLocation()
            {
            Point swLoc = canvas.CanvasLocation(vmSwitch);
            int canvasHeight = canvas.Height - swLoc.Y - vmSwitch.Height;
            if (ContentSize.Height <= canvasHeight || canvasHeight >= DefaultMinSpaceBelow)
                swLoc.Y += vmSwitch.Height;
            else
                swLoc.Y -= Height;
            Location = swLoc;
            }

        public override bool Visible
            {
            get { return base.Visible; }
            set
                {
                // Assigning the same value does nothing. Becoming visible first scrolls the
                // selected button into view; SelectedButton throws if no buttons exist.
                if (value != base.Visible)
                    {
                    if (value == true)
                        ScrollTo(SelectedButton);
                    base.Visible = value;
                    }
                }
            }

        public override void HandleKeyInput(FNKeyInput input)
            {
            // Up and Down move one place and Home and End jump to the ends, all within bounds;
            // moving only changes the selection. Enter commits through the same handler taps use.
            // Escape closes without touching the switch index. Keys not handled here go to the
            // base class.
            switch (input.Key)
                {
                case FNKeyCode.Up:
                    if (index > 0)
                        Index = index - 1;
                    input.Handled = true;
                    break;

                case FNKeyCode.Down:
                    if (index < (buttons.Length - 1))
                        Index = index + 1;
                    input.Handled = true;
                    break;

                case FNKeyCode.Home:
                    if (index > 0)
                        Index = 0;
                    input.Handled = true;
                    break;

                case FNKeyCode.End:
                    if (index < (buttons.Length - 1))
                        Index = buttons.Length - 1;
                    input.Handled = true;
                    break;

                case FNKeyCode.Enter:
                    buttonTappedHandler(buttons[index], EventArgs.Empty);
                    input.Handled = true;
                    break;

                case FNKeyCode.Escape:
                    canvas.HideModal(this);
                    input.Handled = true;
                    break;
                }

            if (!input.Handled)
                base.HandleKeyInput(input);
            }

        public string[] Titles
            {
            get
                {
                // Titles are read back from the buttons. As a side effect, each button is renamed
                // to the popup name plus its title. Configure's Titles = Titles uses this getter
                // to rebuild the buttons with new images while keeping the titles.
                if (buttons != null && buttons.Length > 0)
                    {
                    string[] titles = new string[buttons.Length];
                    for (int i = 0; i < buttons.Length; ++i)
                        {
                        titles[i] = buttons[i].Title;
                        buttons[i].Name = this.Name + titles[i];
                        }
                    return titles;
                    }
                else
                    return (new string[0]);
                }
            set
                {
                int y;
                // Old buttons are removed and disposed before the array is rebuilt, so a rebuild
                // never leaves stale buttons in the content.
                if (buttons != null)
                    {
                    foreach (FNMultiButton button in buttons)
                        {
                        Remove(button);
                        button.Dispose();
                        }
                    }
                buttons = new FNMultiButton[value.Length];
                buttonWidth = 0;
                // A single title gets the plain segment image; as below, its width is taken after
                // the font is set and the button refreshed.
                if (value.Length == 1)
                    {
                    FNMultiButton button = new FNMultiButton(canvas, "vmultiButton0", 0, offBitmap, onBitmap, offDisabledBitmap, onBitmap, onDisabledBitmap, value[0],
                        onTextColor, onTextDisabledColor, offTextColor, offTextDisabledColor, FNMultiSwitch.DefaultMultiButtonTextOffsets);
                    button.TitleLabel.Font = canvas.GetFont(FNFont.DefaultFontSize, false, false, false, true);
                    button.Refresh(true);
                    buttonWidth = button.TitleLabel.Width;
                    buttons[0] = button;
                    }
                else
                    {
                    for (int i = 0; i < value.Length; ++i)
                        {
                        FNMultiButton button;
                        string controlName = "vmultiButton" + i.ToString();
                        if (i == 0)
                            {
                            // The first of several titles uses the top images, the last the bottom
                            // images, and the rest the middle ones. The top text moves down by
                            // topBottomTextOffset and the bottom text moves up by it.
                            button = new FNMultiButton(canvas, controlName, i, offTopBitmap, onTopBitmap, offTopDisabledBitmap, onTopBitmap, onTopDisabledBitmap, value[i],
                                onTextColor, onTextDisabledColor, offTextColor, offTextDisabledColor, FNMultiSwitch.DefaultMultiButtonTextOffsets);
                            button.TitleOffsets = new Point(0, topBottomTextOffset);
                            }
                        else if (i == (value.Length - 1))
                            {
                            button = new FNMultiButton(canvas, controlName, i, offBottomBitmap, onBottomBitmap, offBottomDisabledBitmap, onBottomBitmap, onBottomDisabledBitmap, value[i],
                                onTextColor, onTextDisabledColor, offTextColor, offTextDisabledColor, FNMultiSwitch.DefaultMultiButtonTextOffsets);
                            button.TitleOffsets = new Point(0, -topBottomTextOffset);
                            }
                        else
                            {
                            button = new FNMultiButton(canvas, controlName, i, offMiddleBitmap, onMiddleBitmap, offMiddleDisabledBitmap, onMiddleBitmap, onMiddleDisabledBitmap, value[i],
                                onTextColor, onTextDisabledColor, offTextColor, offTextDisabledColor, FNMultiSwitch.DefaultMultiButtonTextOffsets);
                            }
                        button.TitleLabel.Font = canvas.GetFont(FNFont.DefaultFontSize, false, false, false, true);
                        button.Refresh(true);
                        if (button.TitleLabel.Width > buttonWidth)
                            buttonWidth = button.TitleLabel.Width;
                        buttons[i] = button;
                        }
                    }
                // With scale 1, widest label 120, indicator 24 and spacing 10: 120 + 24 + 10 + 2 ×
                // 10 = 174. maxWidth, if positive, caps that.
                buttonWidth += vmSwitch.PopupIndicator.Width + vmSwitch.IconTitleSpacing + (FNVerticalMultiSwitch.DefaultPadding * 2);
                if (maxWidth > 0 && buttonWidth > maxWidth)
                    buttonWidth = maxWidth;
                y = 0;
                foreach (FNMultiButton button in buttons)
                    {
                    button.TitleAlignment = FNContentAlignment.Left;
                    // Titles are cut to the width minus both paddings; for example, 174 − 20 =
                    // 154.
                    button.TitleLabel.ShortenTextWithEllipses(buttonWidth - (FNVerticalMultiSwitch.DefaultPadding * 2));
                    Add(button);
                    button.UseImageSizeInsets = true;
                    button.Tapped += buttonTappedHandler;
                    // Buttons stack from y 0 in title order, and the content size becomes the
                    // shared width by their total height.
                    button.Y = y;
                    button.Width = buttonWidth;
                    y += button.Height;
                    }

                SetContentSize(new Size(buttonWidth, y));
                }
            }

        public int NumTitles
            {
            get { return (buttons == null ? 0 : buttons.Length); }
            }

        public int Index
            {
            get { return index; }
            set
                {
                // Clamps into [0, count − 1]; with 3 buttons, 5 becomes 2 and −2 becomes 0. With
                // no buttons, the upper bound is −1, so index becomes −1 and the loop doesn't run.
                value = Math.Min(Math.Max(value, 0), (buttons.Length - 1));
                index = value;
                for (int i = 0; i < buttons.Length; ++i)
                    {
                    buttons[i].Selected = (i == index);
                    // Every button, not just the selected one, notifies its automation view, since
                    // selection can change on two buttons.
                    this.buttons[i].VirtualView?.ToggleStateChanged(this, EventArgs.Empty);
                    if (buttons[i].Selected)
                        {
                        // While the popup is the modal control, the selected button takes focus at
                        // once. Otherwise it becomes the default focus for when the popup opens,
                        // and it is scrolled into view either way.
                        if (this == canvas.ModalControl)
                            buttons[i].HasFocus = true;
                        else
                            DefaultFocusControl = buttons[i];
                        ScrollTo(buttons[i]);
                        }
                    }
                }
            }

        public string Title
            {
            get
                {
                // An index outside the buttons, such as the initial −1, gives an empty title.
                if (index < 0 || index >= buttons.Length)
                    return "";
                return buttons[index].Title;
                }
            }

        public void Show()
            {
            EventHandler releaseCanvasResizedHandler;

            // The popup is positioned and subscribed to canvas resizes. ShowModal is handed a
            // delegate that removes that subscription, so only a shown popup follows resizes.
            SetLocation();
            canvas.Resized += canvasResizedHandler;
            releaseCanvasResizedHandler = delegate(object sender, EventArgs e)
                {
                canvas.Resized -= canvasResizedHandler;
                };
            canvas.ShowModal(this, Color.Transparent, true, true, false, releaseCanvasResizedHandler);
            }

        public int ButtonWidth
            {
            get { return buttonWidth; }
            set { buttonWidth = value; }
            }

        public void Hide()
            {
            canvas.HideModal(this);
            }

        internal FNMultiButton SelectedButton
            {
            get
                {
                // An out-of-range index, such as −1 before any selection, falls back to the first
                // button; a null button array throws.
                if (buttons == null)
                    throw (new NullReferenceException());
                return (index >= 0 && index < buttons.Length ? buttons[index] : buttons[0]);
                }
            }

        private int buttonWidth;
        private int maxWidth;
        private int maxHeight;
        internal FNVerticalMultiSwitch vmSwitch;
        private FNMultiButton[] buttons;
        private EventHandler buttonTappedHandler;
        private EventHandler canvasResizedHandler;
        private FNBitmap onBitmap;
        private FNBitmap onDisabledBitmap;
        private FNBitmap onTopBitmap;
        private FNBitmap onTopDisabledBitmap;
        private FNBitmap onMiddleBitmap;
        private FNBitmap onMiddleDisabledBitmap;
        private FNBitmap onBottomBitmap;
        private FNBitmap onBottomDisabledBitmap;
        private FNBitmap offBitmap;
        private FNBitmap offDisabledBitmap;
        private FNBitmap offTopBitmap;
        private FNBitmap offTopDisabledBitmap;
        private FNBitmap offMiddleBitmap;
        private FNBitmap offMiddleDisabledBitmap;
        private FNBitmap offBottomBitmap;
        private FNBitmap offBottomDisabledBitmap;
        private Color backgroundColor;
        private Color onTextColor;
        private Color onTextDisabledColor;
        private Color offTextColor;
        private Color offTextDisabledColor;
        private int topBottomTextOffset;
        /// <summary>
        /// −1 means nothing is selected yet.
        /// </summary>
        private int index = -1;
        }

    /// <summary>
    /// Null after disposal, which turns Refresh into a no-op.
    /// </summary>
    internal ButtonsScrollArea popupScrollArea;
    protected Color onTextColor;
    protected Color onTextDisabledColor;
    protected Color offTextColor;
    protected Color offTextDisabledColor;
    /// <summary>
    /// The switch's own selected index, −1 until a valid Index is set; it mirrors the popup's after
    /// each successful set.
    /// </summary>
    protected int index = -1;
    }
}
