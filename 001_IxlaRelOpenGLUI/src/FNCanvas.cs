/*
 * Hosts an OpenGL ES 2.0 control tree inside an Android view. It owns a root control that holds
 * the client area, the spinner, the menu bar and the modal layers, and it renders that tree from
 * the frame loop whenever the dirty counter is nonzero or animations ran. Android touch, gesture,
 * scale and key events arrive on the view, become framework input objects and go first to the hit
 * or focused control, then bubble to its parents. A modal stack limits focus and key routing, and
 * a soft-keyboard handler slides the root control up so the edited text input stays visible.
 * Shader, texture and font managers are paused from construction until the GL context loads, and
 * are rebuilt when a lost EGL context is set again.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

using ES20 = OpenTK.Graphics.ES20;
using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI.Automation;
using IxlaRel.OpenGL.UI.Controls;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Platform.Android;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using Size = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;

namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Both the Android gesture and scale listeners are implemented here, so the detectors created
	/// in the constructor call straight back into this class.
	/// </summary>
	public class FNCanvas : AndroidGameView, GestureDetector.IOnGestureListener, GestureDetector.IOnDoubleTapListener, ScaleGestureDetector.IOnScaleGestureListener
	{
		public delegate bool OpenUriDelegate(string uri);

		public const string TAG_AND = "FNCanvas_AND";
		public const bool DEBUG_TOUCH = false;
		public const bool DEBUG_SOFTINPUT = false;
		public const bool DEBUG_GL = false;
		/// <summary>
		/// Minimum gap, in milliseconds, between the end of a pan or pinch and a fling that may
		/// still count as a swipe.
		/// </summary>
		public const int SWIPE_DELAY = 200;			// ms
		protected const float MAX_FRAME_DELAY_MULTIPLIER = 3.0f;		// multiplier * DrawTimerInterval

		/// <summary>
		/// Seconds per frame used until OnContextSet replaces it with one over the display refresh
		/// rate.
		/// </summary>
		public static float DefaultDrawTimerInterval = 0.033f;
		public static Color DefaultModalOverlayColor = Color.FromArgb(0x60, Color.Black);
		/// <summary>
		/// Typing these characters in order, while no state popup is shown, opens the state popup
		/// through HandleCharInput.
		/// </summary>
		public static string DefaultStateKey = "ShOwStAtE";
		/// <summary>
		/// These four factors go to BlendFuncSeparate at every Draw: colour uses standard
		/// source-over alpha blending, and alpha adds source to destination.
		/// </summary>
		public static ES20.BlendingFactorSrc DefaultBlendFactorSrcRGB = ES20.BlendingFactorSrc.SrcAlpha;
		public static ES20.BlendingFactorSrc DefaultBlendFactorSrcAlpha = ES20.BlendingFactorSrc.One;
		public static ES20.BlendingFactorDest DefaultBlendFactorDstRGB = ES20.BlendingFactorDest.OneMinusSrcAlpha;
		public static ES20.BlendingFactorDest DefaultBlendFactorDstAlpha = ES20.BlendingFactorDest.One;

		/// <summary>
		/// Static, so one handler list is shared by every canvas; it is raised from PrepareCanvas
		/// once the load flags are complete.
		/// </summary>
		public static event EventHandler CanvasReady = null;
		public event EventHandler Resized;

		public event EventHandler EnterModal;
		public event EventHandler ExitModal;
		public event ModalHiddenEventHandler ModalHidden;
		public event EventHandler FocusControlChanged;

		public OpenUriDelegate OpenUriHandler;

		protected Matrix4 modelViewMatrix = Matrix4.Identity;
		protected FNControl rootControl = null;
		protected FNControl clientControl = null;
		protected FNControl touchControl = null;
		protected FNControl focusControl = null;
		protected FNControl lastUpTouchControl = null;
		protected FNInitFlags initFlags = FNInitFlags.None;
		/// <summary>
		/// Pending redraw requests: IsDirty increments this atomically, and Draw subtracts only the
		/// count it read, so a request that arrives during a draw survives into the next frame.
		/// </summary>
		protected int dirty = 0;
		/// <summary>
		/// Extra renders for the next draw. Two means the frame is drawn and swapped three times.
		/// </summary>
		protected int repeatDrawCount = 0;
		/// <summary>
		/// Readable and writable for other code; nothing in this class reads or writes it apart
		/// from the property.
		/// </summary>
		protected Point lastMenuItemTappedLocation = Point.Empty;
		protected List<FNAnimation> animations = new List<FNAnimation>();
		protected float drawTimerInterval = DefaultDrawTimerInterval;
		protected FNModalInfo currModal = null;
		/// <summary>
		/// Modals in show order; the last entry is always the one held in currModal.
		/// </summary>
		protected List<FNModalInfo> modalStack = new List<FNModalInfo>();
		protected FNSpinner spinner = null;
		protected FNMenuBar menuBar = null;
		/// <summary>
		/// Reentrancy guard for the FocusControl setter, so focus changes made from focus-changed
		/// handlers just store the field.
		/// </summary>
		protected bool settingFocus = false;
		protected FNStatePopup statePopup = null;
		protected string stateKey = "";
		/// <summary>
		/// Counts enable and disable calls. Starting at 1 means drawing is on, and every disable
		/// must be matched by an enable before animations queue again.
		/// </summary>
		protected int drawingEnabledCount = 1;
		protected FNSoftInput softInput = null;
		/// <summary>
		/// Keyboard height seen at the last soft-input change; zero once the keyboard is dismissed.
		/// </summary>
		protected int prevSoftInputHeight = 0;
		/// <summary>
		/// Total distance, in pixels, that rootControl has been shifted up to keep the text input
		/// above the keyboard.
		/// </summary>
		protected int softInputCanvasHeight = 0;
		protected FNControlAnimation softInputAnimation;
		protected FNControlAnimation prevSoftInputAnimation;
		protected bool showFocus = false;
		protected FNControl mouseControl = null;
		protected string vendor = "";
		protected string version = "";
		protected string rendererName = "";
		protected string shaderVersion = "";
		/// <summary>
		/// Cleared in the constructor, so HandleDrawTimer never drops frames unless a subclass sets
		/// it.
		/// </summary>
		protected bool dropDelayedFrames = true;
		protected DateTime lastDrawTime = DateTime.Now;
		protected int numDroppedFrames = 0;
		/// <summary>
		/// Longest time step an animation may advance in one frame, and the frame gap beyond which
		/// a frame counts as delayed.
		/// </summary>
		protected float maxFrameDelay = MAX_FRAME_DELAY_MULTIPLIER * DefaultDrawTimerInterval;
		protected bool frameDropDebug = true;
		protected bool automationEnabled = false;
		protected FNCanvasVirtualView virtualView = null;

		private GestureDetector gestureDetector;
		private ScaleGestureDetector scaleDetector;
		/// <summary>
		/// Android id of the pointer that started the current touch, or -1 when no touch is
		/// tracked; only events for this pointer become Down, Move and Up input.
		/// </summary>
		private int pointerId = -1;
		private FNPinchGestureRecognizer pinchRecognizer;
		private FNPanGestureRecognizer panRecognizer;
		private FNPressAndTapGestureRecognizer pressAndTapRecognizer;
		/// <summary>
		/// Time the last pan or pinch ended; OnFling compares it with SWIPE_DELAY.
		/// </summary>
		private DateTime lastPanOrScale = DateTime.Now;
		private Activity activity;
		private bool running = false;
		/// <summary>
		/// Set once OnLoad has read the GL strings and queued PrepareCanvas; cleared by OnUnload.
		/// </summary>
		private bool loaded = false;
		/// <summary>
		/// True only after CreateFrameBuffer has configured the surface and reached the base call,
		/// and MakeCurrent does nothing until then.
		/// </summary>
		private bool creatingFrameBuffer = false;
		/// <summary>
		/// Set by OnContextLost so that the next OnContextSet rebuilds every GL resource.
		/// </summary>
		private bool contextLost = false;
		private bool hideKeyboardOnKeyPreIme = false;
		private Javax.Microedition.Khronos.Egl.IEGL10 egl;
		private AndroidGraphicsContext graphicsContext;
		/// <summary>
		/// Set after any scroll, so OnTouchEvent ends the gesture itself when the tracked pointer
		/// lifts.
		/// </summary>
		private bool needTapUp;

		public FNCanvas(Context context, string logFile = null)
			: base(context)
		{
			// Without focus in touch mode the view would not receive the key events and
			// soft-keyboard input connection that OnKeyDown and OnCreateInputConnection handle.
			FocusableInTouchMode = true;

			if (!string.IsNullOrEmpty(logFile))
				FNLogger.Open(logFile);

			dropDelayedFrames = false;

			// Long press is disabled on the detector, so OnLongPress is not invoked for a held
			// finger.
			gestureDetector = new GestureDetector(context, this);
			gestureDetector.IsLongpressEnabled = false;

			scaleDetector = new ScaleGestureDetector(context, this);
			// QuickScaleEnabled exists only from KitKat on; turning it off keeps
			// double-tap-and-drag from starting a pinch.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
				scaleDetector.QuickScaleEnabled = false;

			// pause things here and resume them once the context is ready
			FNShader.Pause();
			FNTexture.Pause();
			FNFont.Pause();

			// Initialize is virtual and runs inside the constructor, so an override runs before
			// the derived constructor body.
			Initialize();
		}

		/// <summary>
		/// Builds the control tree only once, guarded by the Initialized flag, and returns whether
		/// the canvas is initialized.
		/// </summary>
		protected virtual bool Initialize()
		{
			if (!IsInitialized)
			{
				initFlags |= FNInitFlags.Initialized;
				SetDefaults();

				// AutomationEnabled is still false here unless SetDefaults, just above, turned it
				// on, because nothing else sets it before construction ends.
				if (AutomationEnabled)
					virtualView = new FNCanvasVirtualView(this);

				// open texture and font managers
				FNTexture.OpenTextureManager(this);
				FNFont.OpenFontManager(this);

				// initialize full screen root control
				rootControl = new FNControl(this, "rootControl");
				rootControl.BackgroundColor = Color.Black;		// prevent flash on background
				rootControl.Size = Size;
				rootControl.InputTypes = FNInputType.Key | FNInputType.Tab;

				// this control holds all controls added to this canvas
				clientControl = new FNControl(this, "clientControl");
				clientControl.BackgroundColor = Color.Black;
				clientControl.Size = Size;
				clientControl.InputTypes = FNInputType.Key | FNInputType.Tab;

				// add client control as only child of root control
				rootControl.Add(clientControl);

				// initialize spinner
				spinner = new FNSpinner(this, Size);
				rootControl.Add(spinner.Overlay);
				rootControl.Add(spinner.Spinner);

				// initialize soft keyboard
				softInput = new FNSoftInput(this);
				softInput.Initialize();
				softInput.TextInputControlChanged += HandleSoftInputChanged;
				softInput.SizeChanged += HandleSoftInputChanged;

				// resize to device, must be done after initialization
				Size = new Size(Resources.DisplayMetrics.WidthPixels, Resources.DisplayMetrics.HeightPixels);
			}

			return IsInitialized;
		}

		/// <summary>
		/// Keeps the focused text input above the soft keyboard by moving rootControl up or down,
		/// either scrolling an enclosing scroll area or shifting the whole tree.
		/// softInputCanvasHeight records the total shift so it can be undone when the keyboard goes
		/// away.
		/// </summary>
		private void HandleSoftInputChanged(object sender, EventArgs e)
		{
			// Keyboard gone or no text input: undo the whole shift at once. Example: a shift of
			// 160 moves rootControl.Y from -160 back to 0.
			if (softInput.Size.IsEmpty || softInput.TextInput == null)
			{
				if (softInputCanvasHeight != 0)
				{
					// Finishing the running slide first keeps the animation from writing its own
					// end frame over the Y restored here.
					if (prevSoftInputAnimation != null)
						CompleteAnimation(prevSoftInputAnimation.id);
					rootControl.Y += softInputCanvasHeight;
					softInputCanvasHeight = 0;

					prevSoftInputHeight = 0;
					softInputAnimation = null;
					prevSoftInputAnimation = null;

					Refresh();
				}
				return;
			}
			// Any slide still running is jumped to its end, so the canvas location measured below
			// reflects the final position.
			if (prevSoftInputAnimation != null)
				CompleteAnimation(prevSoftInputAnimation.id);
			softInput.TextInput.Refresh(true);
			// frame.Y becomes the canvas Y of the text input's bottom edge plus the keyboard
			// offset, after the input's SoftInputChange callback may adjust both values.
			var frame = new Point(0, CanvasLocation(softInput.TextInput).Y);

			// point represents where bottom of TextInput is when animation is over, not including offset
			var endPoint = new Point(0, Height - softInput.Size.Height);
			int changeBy = 0;
			int inputOffset = softInput.Offset.Height;
			// With no callback attached, changeBy stays 0 and inputOffset keeps
			// softInput.Offset.Height.
			softInput.TextInput.SoftInputChange?.Invoke(endPoint.Y, softInput.Offset.Height, out changeBy, out inputOffset);
			frame.Y -= changeBy;
			frame.Offset(new Point(0, softInput.TextInput.Height + changeBy + inputOffset));

			// A positive height means the input's bottom lies below the keyboard top. Example:
			// canvas Height 1000, keyboard 400, input at Y 700 with height 50 and offset 10 gives
			// 760 - 600 = 160 to recover.
			var sizeDiff = new Size(0, frame.Y - endPoint.Y);
			
			if (sizeDiff.Height > 0)
			{
				var scroll = softInput.TextInput.GetTopScrollArea();
				int scrollBy = 0;
				// if already scrolled to bottom don't need to do anything
				if (scroll != null)
				{
					// viewBottom is the largest content offset. Example: content 1000 high,
					// visible 600 gives 400; at offset 300, a needed 160 becomes a scroll of 100,
					// and the remaining 60 is left for the shift.
					int viewBottom = scroll.ContentArea.Height - scroll.VisibleContentSize.Height;
					if (scroll.ContentOffset.Y < viewBottom && viewBottom > 0)	// can scroll down
					{
						// make sure current content offset won't make end point go off screen
						if (scroll.ContentOffset.Y + sizeDiff.Height <= viewBottom)
						{
							scrollBy = sizeDiff.Height;
						}
						else
						{
							scrollBy = viewBottom - scroll.ContentOffset.Y;
						}
					}
					scroll.ContentOffset = new Point(scroll.ContentOffset.X, scroll.ContentOffset.Y + scrollBy);
					sizeDiff.Height = sizeDiff.Height - scrollBy;
				}
				// The shift is capped by the keyboard height only when no scrolling happened.
				// Example: 300 already shifted, a 400 keyboard and a need of 160 gives 100.
				if (scrollBy == 0)
				{
					if (softInputCanvasHeight + sizeDiff.Height > softInput.Size.Height)
						sizeDiff.Height = softInput.Size.Height - softInputCanvasHeight;
				}
			} 
			else if (prevSoftInputHeight != 0 && softInput.Size.Height != prevSoftInputHeight)
			{
				if (sizeDiff.Height <= 0 && rootControl.Frame.Y + rootControl.Frame.Height > endPoint.Y)
				{
					sizeDiff.Height = 0;
				}
				else
				{
					sizeDiff.Height = softInput.Size.Height - prevSoftInputHeight;

					if (softInputCanvasHeight + sizeDiff.Height < 0)
						sizeDiff.Height = -softInputCanvasHeight;
				}
			}
			else
			{
				sizeDiff.Height = 0;
			}

			// softInputCanvasHeight is updated before the animation starts, so it already holds
			// the final shift while the slide plays.
			if (sizeDiff.Height != 0)
			{
				softInputCanvasHeight += sizeDiff.Height;
				// Upward moves slide over 0.4 s; downward moves jump immediately.
				if (sizeDiff.Height > 0)
				{
					Rectangle toFrame = rootControl.Frame;
					toFrame.Y -= sizeDiff.Height;
					// Tracked as softInputAnimation, so the next change or dismissal can finish it
					// through CompleteAnimation.
					softInputAnimation = new FNControlAnimation(0.4f, rootControl, FNAnimationFlags.None, rootControl.Frame, toFrame);
					Animate(softInputAnimation);
				}
				else
				{
					rootControl.Y -= sizeDiff.Height;
				}
				Refresh();
			}
			// Remembered so the next change completes this slide before it measures locations.
			prevSoftInputAnimation = softInputAnimation;
			prevSoftInputHeight = softInput.Size.Height;
		}

		/// <summary>
		/// Child controls are disposed only on an explicit dispose, but the shared font, texture
		/// and array managers are closed on either path.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				rootControl?.Dispose();

			rootControl = null;
			IsLoaded = false;
			FNFont.CloseFontManager();
			FNTexture.CloseTextureManager();
			FNArrays.CloseArraysManager();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the fixed layers: clientControl fills the canvas under the menu bar, the
		/// current modal overlay covers the canvas, a centred modal is re-centred, and the spinner
		/// matches the canvas size. It always marks the canvas dirty once initialized.
		/// </summary>
		public virtual void Refresh(bool force = false)
		{
			if (IsInitialized)
			{
				clientControl.Frame = new Rectangle(0, 0, Width, Height);

				if (menuBar != null)
				{
					menuBar.Width = Width;
					menuBar.Refresh(force);

					// Example: Height 1000 and a 60 px menu bar give clientControl Y 60 and height
					// 940.
					clientControl.Y += menuBar.Height;
					clientControl.Height -= menuBar.Height;
				}

				if (currModal != null)
				{
					int topY = 0;

					// While a menu bar submenu is open and the modal does not overlay menus, the
					// overlay starts below the bar so the menu stays reachable.
					if (MenuBar != null && MenuBar.SubMenu != null && !currModal.OverlayMenus)
						topY += MenuBar.Height;

					currModal.Overlay.Frame = new Rectangle(0, topY, Width, Height - topY);
					if (currModal.Center)
						currModal.Control.Location = new Point((Width - currModal.Control.Width) / 2, (Height - currModal.Control.Height) / 2);
				}

				if (spinner != null)
					spinner.Size = Size;

				if (rootControl != null)
				{
					// need to save the frame size after the size has stabilized after a keyboard close
					if (!rootControl.Size.Equals(Size) && !softInput.Visible)
					{
						rootControl.Size = Size;
						rootControl.RefreshAll(force);
					}
				}

				IsDirty = true;
			}
		}

		public bool AutomationEnabled
		{
			get { return automationEnabled; }
			set { automationEnabled = value; }
		}

		public FNCanvasVirtualView VirtualView
		{
			get { return virtualView; }
		}

		public string Vendor
		{
			get { return vendor; }
		}

		public string Version
		{
			get { return version; }
		}

		public string RendererName
		{
			get { return rendererName; }
		}

		public string ShaderVersion
		{
			get { return shaderVersion; }
		}

		public Matrix4 ModelViewMatrix
		{
			get { return modelViewMatrix; }
			set { modelViewMatrix = value; }
		}

		public virtual bool IsLoaded
		{
			get { return initFlags == FNInitFlags.All; }
			// Any assignment, including true, clears every init flag, so IsLoaded and
			// IsInitialized both read false afterwards; Dispose uses it this way.
			set { initFlags = FNInitFlags.None; }
		}

		public virtual bool IsInitialized
		{
			get { return (initFlags & FNInitFlags.Initialized) != 0; }
		}

		/// <summary>
		/// Reads true while redraw requests are pending. Assigning false is ignored, because only
		/// Draw lowers the counter.
		/// </summary>
		public bool IsDirty
		{
			get { return dirty > 0; }
			set { if (value) System.Threading.Interlocked.Increment(ref dirty); }
		}

		public virtual bool DrawingEnabled
		{
			get { return drawingEnabledCount > 0; }
			// Example: two disables after the initial enable leave the count at -1, and two
			// enables are needed before DrawingEnabled reads true again.
			set
			{
				if (value)
					drawingEnabledCount++;
				else
					drawingEnabledCount--;
				FNLogger.Write("drawingEnabledCount = {0}", drawingEnabledCount);
			}
		}

		/// <summary>
		/// Adds to the pending extra renders atomically; the next draw consumes them all in one
		/// pass.
		/// </summary>
		public void AddRepeatDraw(int num)
		{
			System.Threading.Interlocked.Add(ref repeatDrawCount, num);
		}

		public FNMenuBar MenuBar
		{
			get { return menuBar; }
			// Replacing the bar first hides any open submenu of the old bar and removes it from
			// rootControl, then Refresh reflows clientControl around the new bar.
			set
			{
				if (value != menuBar)
				{
					if (menuBar != null)
					{
						if (menuBar.SubMenu != null)
							HideModal(menuBar.SubMenu);
						rootControl.Remove(menuBar);
					}

					menuBar = value;
					if (menuBar != null)
					{
						menuBar.SetNeedsRefresh();
						rootControl.Add(menuBar);
					}

					Refresh();
				}
			}
		}

		public FNControl ClientControl
		{
			get { return clientControl; }
		}

		public virtual FNControl RootControl
		{
			get { return rootControl; }
		}

		public virtual FNControl TouchControl
		{
			get { return touchControl; }
			internal set { touchControl = value; }
		}

		public bool ShowFocus
		{
			get { return showFocus; }
			set { showFocus = value; }
		}

		/// <summary>
		/// Clears touch and focus highlighting without changing which controls TouchControl and
		/// FocusControl point at.
		/// </summary>
		public void RemoveTouchFocus()
		{
			FNControl control = TouchControl;
			if (control != null)
			{
				control.Touching = false;
				control.Refresh();
			}

			control = FocusControl;
			if (control != null)
			{
				control.HasFocus = false;
				control.Refresh();
			}
		}

		public bool IsTouchScreen
		{
			get { return true; }
		}

		/// <summary>
		/// Setting focus to a control outside the current modal is ignored unless the modal is a
		/// menu popup; FocusControlChanged still fires whenever the value differed.
		/// </summary>
		public virtual FNControl FocusControl
		{
			get { return focusControl; }
			set
			{
				if (!settingFocus)
				{
					settingFocus = true;

					if (value != focusControl)
					{
						// don't allow focus to be set to a control outside a modal
						if (value == null || currModal == null || (currModal.Control is FNMenuPopup) || currModal.Control.Contains(value))
						{
							if (focusControl != null)
							{
								// The old control is notified before losing HasFocus and the new
								// one after gaining it, so each handler sees the control's own
								// state at that moment.
								focusControl.FireFocusChanged();
								focusControl.HasFocus = false;
							}
							focusControl = value;
							if (focusControl != null)
							{
								focusControl.HasFocus = true;
								focusControl.FireFocusChanged();
							}
						}

						FocusControlChanged?.Invoke(this, EventArgs.Empty);
					}

					settingFocus = false;
				}
				else
				{
					// Nested assignment from a focus handler: only the field is stored, with no
					// HasFocus change, events or modal check.
					focusControl = value;
				}
			}
		}

		/// <summary>
		/// For a focused text input this toggles editing; otherwise editing is impossible, so any
		/// keyboard attached to another input is detached and hidden.
		/// </summary>
		public void SetFocusControlForEditing(bool editing)
		{
			if (FocusControl is FNTextInput focusControl)
			{
				focusControl.Editing = editing;
			}
			else
			{
				if (softInput.TextInput != null)
				{
					softInput.DetachAndHideKeyboard(softInput.TextInput);
				}
			}
		}

		public FNSoftInput SoftInput
		{
			get { return softInput; }
		}

		public virtual Color BackgroundColor
		{
			get { return (IsInitialized) ? clientControl.BackgroundColor : Color.Transparent; }
			set { if (IsInitialized) clientControl.BackgroundColor = value; }
		}

		public FNBitmap BackgroundImage
		{
			get { return (IsInitialized) ? clientControl.BackgroundImage : null; }
			set { if (IsInitialized) clientControl.BackgroundImage = value; }
		}

		public virtual FNImage BackgroundImageControl
		{
			get { return clientControl.BackgroundImageControl; }
		}

		/// <summary>
		/// Both lists come from rootControl, so modal, menu and spinner controls are included
		/// alongside client content.
		/// </summary>
		public FNControlList GetFocusControls(out int focusedIndex)
		{
			FNControlList focusControls;
			rootControl.GetFocusControls(out focusControls, out focusedIndex);
			return focusControls;
		}

		public FNControlList GetInputFocusControls(out int focusedIndex)
		{
			return rootControl.GetInputFocusControls(out focusedIndex);
		}

		/// <summary>
		/// New client controls go below the first modal, in stack order, whose overlay or control
		/// is a child of clientControl, so they never cover an open modal. With no such modal they
		/// go on top.
		/// </summary>
		public virtual void Add(FNControl control)
		{
			if (IsInitialized)
			{
				for (int ii = 0; ii < modalStack.Count; ++ii)
				{
					int index = clientControl.Controls.IndexOf(modalStack[ii].Overlay);
					if (index != -1)
					{
						clientControl.Insert(index, control);
						return;
					}

					index = clientControl.Controls.IndexOf(modalStack[ii].Control);
					if (index != -1)
					{
						clientControl.Insert(index, control);
						return;
					}
				}
				clientControl.Add(control);
			}
		}

		/// <summary>
		/// Insert and Remove do nothing before initialization; Remove then returns false.
		/// </summary>
		public virtual void Insert(int index, FNControl control)
		{
			if (IsInitialized)
				clientControl.Insert(index, control);
		}

		public virtual void Insert(FNControl beforeControl, FNControl control)
		{
			if (IsInitialized)
			{
				int index = clientControl.Controls.IndexOf(beforeControl);
				if (index != -1)
					clientControl.Insert(index, control);
			}
		}

		public virtual bool Remove(FNControl control)
		{
			return (IsInitialized) ? clientControl.Remove(control) : false;
		}

		/// <summary>
		/// Removing and re-adding through Add means a control brought to front still lands below
		/// any modal held in clientControl.
		/// </summary>
		public virtual void BringToFront(FNControl control)
		{
			int ndx = clientControl.Controls.IndexOf(control);
			if (ndx != -1 && ndx != clientControl.Controls.Count - 1)
			{
				Remove(control);
				Add(control);
			}
		}

		public virtual void SendToBack(FNControl control)
		{
			// Index 0 is already the back, and -1 means the control is not a child, so both are
			// skipped.
			if (clientControl.Controls.IndexOf(control) > 0)
			{
				Remove(control);
				Insert(0, control);
			}
		}

		/// <summary>
		/// Entry point for canvas-coordinate touches. Input is ignored until loaded, and while the
		/// spinner shows or an animation runs, unless a touch is already in progress, so a drag can
		/// finish during an animation.
		/// </summary>
		public virtual void HandleTouchInput(FNTouchInput input)
		{
			if (!IsLoaded) return;
			ShowFocus = false;
			input.Location = new Point(input.Location.X, input.Location.Y);

			int beginSoftInputCanvasHeight = softInputCanvasHeight;

			if (!ShowSpinner && (!Animating || TouchControl != null))
			{
				switch (input.Action)
				{
					case FNInputAction.Down:
						{
							// A Down on a disabled control is dropped entirely; a Down on empty
							// space still runs the focus and offset steps.
							var control = rootControl.HitTest(input.Location, null);
							if (control == null || control.Enabled)
							{
								// Touching a control that cannot take focus clears the current
								// focus highlight, which may detach the soft keyboard.
								if (FocusControl != null && control != null && FocusControl != control && !control.CanFocus)
									FocusControl.HasFocus = false;

								// Shifts every location by the change in softInputCanvasHeight
								// since entry. Example: 160 at entry and 0 now subtracts 160 from
								// each Y.
								for (int ii = 0; ii < input.Locations.Length; ++ii)
									input.Locations[ii].Y -= beginSoftInputCanvasHeight - softInputCanvasHeight;	// adjust for soft input start

								if (control != null)
									HandleTouchInput(control, input);
							}
						}
						break;

					case FNInputAction.Move:
						{
							// Move, Up and Cancel stay with the control that claimed the touch, so
							// a drag that leaves its bounds still reaches it.
							var control = TouchControl ?? rootControl.HitTest(input.Location, null);
							if (control != null && control.Enabled)
								HandleTouchInput(control, input);
						}
						break;

					case FNInputAction.Up:
					case FNInputAction.Cancel:
						{
							var control = TouchControl ?? rootControl.HitTest(input.Location, null);
							// Remembered so the DoubleTap that follows the second Up goes to the
							// same control even though no touch control remains.
							lastUpTouchControl = control;
							if (control != null && control.Enabled)
								HandleTouchInput(control, input);
						}
						break;

					case FNInputAction.DoubleTap:
						if (lastUpTouchControl != null && lastUpTouchControl.Enabled)
							HandleTouchInput(lastUpTouchControl, input);
						lastUpTouchControl = null;
						break;

					default:
						break;
				}
			}
		}

		/// <summary>
		/// Converts all locations into the hit control's coordinates, offers the input to it, then
		/// walks up the parent chain until a control sets Handled. The caller's locations are put
		/// back before returning.
		/// </summary>
		public virtual void HandleTouchInput(FNControl control, FNTouchInput input)
		{
			// convert the input points into control coordinates
			var oldLocations = (Point[])input.Locations.Clone();
			for (int ii = 0; ii < input.Locations.Length; ++ii)
				input.Locations[ii] = ControlLocation(control, input.Locations[ii]);

			// give this control first crack at the input
			control.HandleTouchInput(input);

			// try its parent(s) if it didn't handle the input
			while (!input.Handled && control.Parent != null)
			{
				bool adjustLocation;

				// A pass-through control gives the touch to whichever sibling of its topmost
				// pass-through ancestor lies under the point, and climbs to the parent only when
				// no such sibling exists.
				if (control.PassThrough)
				{
					// special case for pass through controls, find their sibling that isn't pass through
					var child = control;
					Point childLocation = new Point(input.Location.X + child.X, input.Location.Y + child.Y);
					while (child.Parent.PassThrough)
					{
						child = child.Parent;
						childLocation = new Point(childLocation.X + child.X, childLocation.Y + child.Y);
					}

					// get the location in the pass through control coordinate space
					childLocation = new Point(childLocation.X + child.Parent.X, childLocation.Y + child.Parent.Y);

					// look for a sibling of the child who is under the touch point
					FNControl newControl = child.Parent.HitTest(childLocation, child);
					// When a sibling is found, the locations are not shifted before that sibling
					// receives them.
					adjustLocation = newControl == null;

					// if none found use the pass through control's parent
					control = newControl ?? control.Parent;
				}
				else
				{
					control = control.Parent;
					adjustLocation = true;
				}

				// adjust the input point to be in the new control coordinate space
				if (adjustLocation)
				{
					for (int jj = 0; jj < input.Locations.Length; ++jj)
					{
						input.Locations[jj].X += control.X;
						input.Locations[jj].Y += control.Y;
					}
				}
				// Parents that are disabled or not touch-enabled are skipped but still climbed
				// through.
				if (control.Enabled && control.TouchEnabled)
					control.HandleTouchInput(input);
			}

			Array.Copy(oldLocations, input.Locations, oldLocations.Length);	// restore input locations for diags that call Invoke
		}

		/// <summary>
		/// Mouse input goes to the control under the cursor and then up its parents until handled,
		/// with pass-through controls yielding to a sibling under the point. It is ignored entirely
		/// while any animation runs.
		/// </summary>
		public virtual void HandleMouseInput(FNMouseInput input)
		{
			if (!IsLoaded) return;
			if (ShowSpinner) return;

			if (input.Action != FNInputAction.Move)
				ShowFocus = false;

			if (rootControl != null && !Animating)
			{
				// give the control at the point the first crack at handling the input
				var control = rootControl.HitTest(input.Location, null);
				if (control != null)
				{
					// The location is converted once into the hit control's space and stays
					// unchanged while the input climbs to parents.
					input.Location = ControlLocation(control, input.Location);

					while (control != null)
					{
						if (control.Enabled)
						{
							// see if button handled the input
							control.HandleMouseInput(input);
							if (input.Handled)
								break;
						}

						control = control.PassThrough ? control.Parent.HitTest(input.Location, control) ?? control.Parent : control.Parent;
					}
				}
			}
		}

		/// <summary>
		/// Routes a typed character to the focused control chain, or, with no focus, to the
		/// children of the current modal or of rootControl from front to back. Unhandled characters
		/// may then trigger a menu shortcut.
		/// </summary>
		public virtual void HandleCharInput(FNCharInput input)
		{
			if (!IsLoaded) return;
			if (ShowSpinner) return;

			if (statePopup == null)
			{
				// track state keystrokes, while not showing state
				if (stateKey.Length < DefaultStateKey.Length && input.Chr == DefaultStateKey[stateKey.Length])
				{
					stateKey += input.Chr.ToString();
					if (stateKey == DefaultStateKey)
					{
						ShowState();
						stateKey = "";
					}
				}
				else
				{
					stateKey = "";
				}
			}

			if (!Animating)
			{
				if (FocusControl != null)
				{
					// see if any control in the focus hierarchy will handle the input
					var control = FocusControl;
					control.HandleCharInput(input);
					// Bubbling stops at the modal control, so keys never escape an open modal into
					// the content beneath it.
					while (!input.Handled && control.Parent != null && (currModal == null || currModal.Control != control))
					{
						control = control.Parent;
						if (control.Visible && control.Enabled)
							control.HandleCharInput(input);
					}
				}
				else if (currModal != null)
				{
					// give input to controls in the modal first, frontmost down to end
					for (int ii = currModal.Control.Controls.Count - 1; ii >= 0 && !input.Handled; --ii)
					{
						var control = currModal.Control.Controls[ii];
						if (control.Visible && control.Enabled)
							HandleCharInput(input, control);
					}
				}
				else
				{
					// give input to controls in the client area, frontmost down to end
					for (int ii = rootControl.Controls.Count - 1; ii >= 0 && !input.Handled; --ii)
					{
						var control = rootControl.Controls[ii];
						if (control.Visible && control.Enabled)
							HandleCharInput(input, control);
					}
				}

				// if ALT key is pressed and it wasn't handled then see if it's for a main menu item
				if (!input.Handled && currModal == null && menuBar != null)
				{
					// Control characters below space are mapped to letters by adding 64, so a
					// control code of 1 becomes 'A' and matches a shortcut defined on that letter.
					char chr = (char)(input.Chr >= ' ' ? input.Chr : input.Chr + 64);
					var shortcut = FindMenuItem(menuBar.Items, new FNMenuShortcut(chr, input.Modifiers));
					if (shortcut != null)
						shortcut.Tap();
				}
			}
		}

		/// <summary>
		/// Routes a non-character key the same way as HandleCharInput. A Tab also turns on focus
		/// display before routing.
		/// </summary>
		public virtual void HandleKeyInput(FNKeyInput input)
		{
			if (!IsLoaded) return;
			if (ShowSpinner) return;  

			if (input.Key == FNKeyCode.Tab)
				ShowFocus = true;

			if (!Animating)
			{
				if (FocusControl != null)
				{
					// offer input to controls in the focus hierarchy
					if (FocusControl.Visible && FocusControl.Enabled)
						HandleKeyInput(input, FocusControl);
				}
				else if (currModal != null)
				{
					// give input to controls in the modal first, frontmost down to end
					for (int ii = currModal.Control.Controls.Count - 1; ii >= 0 && !input.Handled; --ii)
					{
						var control = currModal.Control.Controls[ii];
						if (control.Visible && control.Enabled)
							HandleKeyInput(input, control);
					}
				}
				else
				{
					// give input to controls in the client area, frontmost down to end
					for (int ii = rootControl.Controls.Count - 1; ii >= 0 && !input.Handled; --ii)
					{
						var control = rootControl.Controls[ii];
						if (control.Visible && control.Enabled)
							HandleKeyInput(input, control);
					}
				}

				// if ALT key is pressed and it wasn't handled then see if it's for a main menu item
				if (!input.Handled && currModal == null && menuBar != null)
				{
					var shortcut = FindMenuItem(menuBar.Items, new FNMenuShortcut(input.Key, input.Modifiers));
					if (shortcut != null)
						shortcut.Tap();
				}
			}
		}

		/// <summary>
		/// Depth-first search of the menu tree for the first visible, enabled item whose shortcut
		/// equals the one given; a hidden or disabled item hides its whole submenu from the search.
		/// </summary>
		private FNMenuItem FindMenuItem(FNMenuItemList items, FNMenuShortcut shortcut)
		{
			foreach (var item in items)
			{
				if (item.Visible && item.Enabled)
				{
					if (item.Shortcut.Equals(shortcut))
						return item;

					var menuItem = FindMenuItem(item.Items, shortcut);
					if (menuItem != null)
						return menuItem;
				}
			}
			return null;
		}

		protected virtual void SetDefaults()
		{
		}

		public string DpiName
		{
			get { return FNRes.Loader.DpiName; }
		}

		public int DPI
		{
			get { return FNRes.Loader.DPI; }
		}

		public int RealDPI
		{
			get { return FNRes.Loader.RealDPI; }
		}

		public float ScaleFactor
		{
			get { return FNRes.Loader.Scale; }
		}

		public float RealScaleFactor
		{
			get { return FNRes.Loader.RealScale; }
		}

		/// <summary>
		/// Scales by the resource loader factor and truncates toward zero. Example: a scale of 1.5
		/// turns 15 into 22.
		/// </summary>
		public static int Scale(int coord)
		{
			return (int)(coord * FNRes.Loader.Scale);
		}

		public static float Scale(float coord)
		{
			return coord * FNRes.Loader.Scale;
		}

		/// <summary>
		/// Offers key input to the control and then its parents until handled, stopping at the
		/// current modal control.
		/// </summary>
		private void HandleKeyInput(FNKeyInput input, FNControl control)
		{
			control.HandleKeyInput(input);
			while (!input.Handled && control.Parent != null && (currModal == null || currModal.Control != control))
			{
				control = control.Parent;
				control.HandleKeyInput(input);
			}
		}

		private void HandleCharInput(FNCharInput input, FNControl control)
		{
			control.HandleCharInput(input);
			while (!input.Handled && control.Parent != null && (currModal == null || currModal.Control != control))
			{
				control = control.Parent;
				control.HandleCharInput(input);
			}
		}

		public Point LastMenuItemTappedLocation
		{
			get { return lastMenuItemTappedLocation; }
			set { lastMenuItemTappedLocation = value; }
		}

		/// <summary>
		/// Clips rootControl's frame by each control from the root down to the given one,
		/// accumulating offsets into canvas coordinates, and returns the part of the control that
		/// all its ancestors leave visible.
		/// </summary>
		public virtual Rectangle VisibleControlRect(FNControl control)
		{
			var controls = new FNControlList(null);
			while (control != null)
			{
				controls.Add(control);
				control = control.Parent;
			}

			Rectangle localR = Rectangle.Empty;
			Rectangle r = rootControl.Frame;

			for (int ii = controls.Count - 1; ii >= 0; --ii)
			{
				var ctrl = controls[ii];
				localR.X += ctrl.X;
				localR.Y += ctrl.Y;
				localR.Size = ctrl.Size;
				r = Rectangle.Intersect(r, localR);
			}

			return r;
		}
		
		/// <summary>
		/// Converts a canvas point into the control's own coordinates by subtracting every frame
		/// offset from the root down. Example: root at (0,-160), client at (0,0), button at
		/// (20,300) turn (30,200) into (10,60).
		/// </summary>
		public virtual Point ControlLocation(FNControl control, Point location)
		{
			var controls = new FNControlList(null);
			while (control != null)
			{
				controls.Add(control);
				control = control.Parent;
			}

			var p = location;

			for (int ii = controls.Count - 1; ii >= 0; --ii)
			{
				p.X -= controls[ii].Frame.X;
				p.Y -= controls[ii].Frame.Y;
			}

			return p;
		}

		/// <summary>
		/// Sums the control's location and all ancestor offsets to give its top-left in canvas
		/// coordinates; a null control gives the origin.
		/// </summary>
		public virtual Point CanvasLocation(FNControl control)
		{
			if (control != null)
			{
				var result = control.Location;

				control = control.Parent;
				while (control != null)
				{
					result.X += control.X;
					result.Y += control.Y;
					control = control.Parent;
				}

				return result;
			}
			return Point.Empty;
		}

		/// <summary>
		/// Like CanvasLocation, but stops before clientControl, so the result omits the offsets of
		/// clientControl and rootControl.
		/// </summary>
		public virtual Point ClientControlLocation(FNControl control)
		{
			if (control != null)
			{
				var result = control.Location;

				control = control.Parent;
				while (control != null && control != clientControl)
				{
					result.X += control.X;
					result.Y += control.Y;
					control = control.Parent;
				}

				return result;
			}
			return Point.Empty;
		}

		/// <summary>
		/// A size of zero or less selects the font manager's default size; bold swaps in the
		/// default bold face.
		/// </summary>
		public virtual FNFont GetFont(float size, bool bold = false, bool underline = false, bool strikeThrough = false, bool preload = true)
		{
			return FNFont.Load(this, (bold) ? FNFont.DefaultBoldFontName : FNFont.DefaultFontName, (size > 0) ? size : FNFont.DefaultFontSize, underline, strikeThrough, preload);
		}

		public virtual FNFont GetTitleFont(float size, bool bold = false, bool underline = false, bool strikeThrough = false, bool preload = true)
		{
			return FNFont.Load(this, (bold) ? FNFont.DefaultTitleBoldFontName : FNFont.DefaultTitleFontName, (size > 0) ? size : FNFont.DefaultTitleFontSize, underline, strikeThrough, preload);
		}

		public virtual bool UnloadFont(FNFont font)
		{
			return FNFont.Unload(font);
		}

		/// <summary>
		/// The attribute asks the runtime to deliver corrupted-state exceptions to the catch block
		/// below, so a failed frame is logged instead of ending the process.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public virtual void Draw(bool force = false)
		{
			// Layout refresh runs on every frame-loop tick, even when nothing ends up being drawn.
			rootControl.RefreshAll(false);

			try
			{
				if (statePopup != null)
					statePopup.Update();

				// Snapshot of the dirty counter; only this count is subtracted after drawing, so
				// requests that arrive during the frame keep the canvas dirty.
				var writeDirty = dirty;
				if (IsLoaded && (writeDirty > 0 || force))
				{
					MakeCurrent();
					Bind();

					var size = Size;
					// Orthographic projection with the top edge at y=0 and the bottom at Height,
					// so control coordinates map directly to pixels with y growing downward.
					FNShader.SetProjectionMatrix(Matrix4.CreateOrthographicOffCenter(0.0f, Width, Height, 0.0f, -1.0f, 1.0f));
					modelViewMatrix = Matrix4.Identity;
					ES20.GL.Enable(ES20.EnableCap.ScissorTest);
					ES20.GL.Enable(ES20.EnableCap.Blend);
					ES20.GL.BlendFuncSeparate(DefaultBlendFactorSrcRGB, DefaultBlendFactorDstRGB, DefaultBlendFactorSrcAlpha, DefaultBlendFactorDstAlpha);
					ES20.GL.Viewport(Size);

					var writeRepeatDraw = repeatDrawCount;
					var repeats = writeRepeatDraw;
					// The do-while draws once plus once per pending repeat. Example: two repeats
					// give three clear, draw and swap passes.
					do
					{
						ES20.GL.Scissor(0, 0, size.Width, size.Height);
						ES20.GL.ClearColor(Color.Black.R, Color.Black.G, Color.Black.B, Color.Black.A);
						ES20.GL.Clear(ES20.ClearBufferMask.ColorBufferBit);

						var state = new FNDrawState(rootControl, rootControl.Size);
						rootControl.DrawControl(rootControl, state);

						SwapBuffers();
					}
					while (repeats-- > 0);

					ES20.GL.Disable(ES20.EnableCap.ScissorTest);
					Unbind();

					System.Threading.Interlocked.Add(ref dirty, writeDirty * -1);
					System.Threading.Interlocked.Add(ref repeatDrawCount, writeRepeatDraw * -1);
				}
			}
			catch (Exception e)
			{
				FNLogger.Error("FNCanvas.Draw: exception {0}", e.StackTrace);
			}
		}

		/// <summary>
		/// Changing the interval restarts the frame loop at the new rate; stopping first
		/// force-completes every pending animation.
		/// </summary>
		public virtual float DrawTimerInterval
		{
			get { return drawTimerInterval; }
			set
			{
				StopDrawTimer();
				drawTimerInterval = value;
				maxFrameDelay = MAX_FRAME_DELAY_MULTIPLIER * drawTimerInterval;
				StartDrawTimer();
			}
		}

		/// <summary>
		/// StartAnimation, ProgressAnimation and EndAnimation call one animation step, and an
		/// exception in that step is printed only when tracing is on, so other animations continue
		/// that frame.
		/// </summary>
		protected void StartAnimation(FNAnimation animation)
		{
			if (animation.trace)
				Console.WriteLine("StartAnimation: {0} begin", animation.id);
			try
			{
				animation.Begin();
			}
			catch (Exception e)
			{
				if (animation.trace)
					Console.WriteLine("StartAnimation: begin EXCEPTION {0}", e.Message);
			}
		}

		protected void ProgressAnimation(FNAnimation animation)
		{
			if (animation.trace)
				Console.WriteLine("ProgressAnimation: {0} {1} animate", animation.id, animation.Percent);
			try
			{
				animation.Animate();
			}
			catch (Exception e)
			{
				if (animation.trace)
					Console.WriteLine("ProgressAnimation: animate EXCEPTION {0}", e.Message);
			}
		}

		protected void EndAnimation(FNAnimation animation)
		{
			if (animation.trace)
				Console.WriteLine("EndAnimation: {0} end", animation.id);
			try
			{
				animation.End();
			}
			catch (Exception e)
			{
				if (animation.trace)
					Console.WriteLine("EndAnimation: end EXCEPTION {0}", e.Message);
			}
		}

		/// <summary>
		/// Advances every queued animation by one frame, starting any that have not begun, ending
		/// expired ones, or ending all when forceComplete is set, then drops those marked complete.
		/// Returns true if any animation was queued when the pass began.
		/// </summary>
		protected bool ProcessAnimations(double animationIncrementSeconds, bool forceComplete = false)
		{
			// Working on a copy lets animation callbacks add or remove animations without changing
			// the list being enumerated or running while the lock is held.
			List<FNAnimation> animateAnims;
			lock (animations)
				animateAnims = new List<FNAnimation>(animations);

			foreach (var animation in animateAnims)
			{
				bool wasStarted = false;

				if (animation.started)
				{
					animation.CurrentTicks++;
					// The step is capped at maxFrameDelay. Example: at 60 Hz the cap is 0.05 s, so
					// a 0.2 s stall advances an animation by only 0.05 s.
					animation.CurrentTime += (float)Math.Min(animationIncrementSeconds, maxFrameDelay);
				}

				if (animation.trace)
				{
					Console.WriteLine($"ProcessAnimations: {animation.id} {animation.flags} {animation.Duration} {animation.CurrentTicks} " +
						$"{animation.TotalTicks} {animation.started} {animation.complete} {System.Environment.TickCount}");
				}

				if (!animation.started)
				{
					wasStarted = true;
					StartAnimation(animation);
				}

				if (forceComplete)
				{
					animation.CurrentTicks = animation.TotalTicks;
					animation.CurrentTime = animation.Duration;
					EndAnimation(animation);
				}
				else if (!wasStarted && animation.Expired)
				{
					EndAnimation(animation);
				}
				else
				{
					ProgressAnimation(animation);
				}
			}

			// remove animations that have ended, do this after progressing so operations on animation complete aren't delayed while loop finishes
			lock (animations)
			{
				for (int ii = animations.Count - 1; ii >= 0; --ii)
				{
					if (animations[ii].complete)
					{
						if (animations[ii].trace)
							Console.WriteLine("ProcessAnimations: {0} remove", animations[ii].id);
						animations.RemoveAt(ii);
					}
				}
			}

			return animateAnims.Count > 0;
		}

		/// <summary>
		/// Per-frame handler called from OnRenderFrame: it measures the time since the last frame,
		/// advances animations by that amount, and forces a draw when any animation ran, while Draw
		/// still redraws on its own when the canvas is dirty.
		/// </summary>
		protected void HandleDrawTimer()
		{
			bool dropFrame = false;

			// if drawing delayed too long, drop subsequent frames until things catch up
			var delay = DateTime.Now - lastDrawTime;

			if (dropDelayedFrames && delay.TotalSeconds > maxFrameDelay)
			{
				numDroppedFrames++;
				if (frameDropDebug)
					Console.WriteLine("HandleDrawTimer: too long between draws {0}ms, drop frame ({1} dropped)", delay.TotalMilliseconds, numDroppedFrames);
				dropFrame = true;
			}

			lastDrawTime = DateTime.Now;

			// make sure we process animations when draw timer is stopped, even when we drop frames
			bool doDraw = !dropFrame && ProcessAnimations(delay.TotalSeconds);

			Draw(doDraw);
		}

		/// <summary>
		/// Keeps a centred modal centred when it changes size; modals that are not centred are left
		/// where they are.
		/// </summary>
		private void HandleModalResized(object sender, EventArgs e)
		{
			if (sender != null)
			{
				var modalControl = (FNControl)sender;
				FNModalInfo info = null;
				foreach (var modal in modalStack)
				{
					if (modalControl == modal.Control)
					{
						info = modal;
						break;
					}
				}
				if (info != null && info.Center)
					modalControl.Location = new Point((Width - modalControl.Width) / 2, (Height - modalControl.Height) / 2);
			}
		}

		/// <summary>
		/// Pushes a modal onto the stack, adds its overlay and then the control to rootControl so
		/// the overlay sits directly beneath it, optionally centres it, and moves focus to its
		/// first focusable control. EnterModal fires only when the stack goes from empty to one.
		/// </summary>
		public virtual void ShowModal(FNControl control, Color overlayColor, bool overlayMenus = true, bool hideOnTapOutside = false, bool center = true, EventHandler dismissHandler = null, bool noOverlay = false)
		{
			if (control != null)
			{
				// don't allow touch drags to continue through a modal
				if (TouchControl != null)
					TouchControl.Touching = false;

				currModal = new FNModalInfo(this, control, hideOnTapOutside, center, overlayMenus, overlayColor, HandleModalOverlayTouched, dismissHandler, noOverlay);
				modalStack.Add(currModal);

				control.Resized += HandleModalResized;

				if (!noOverlay)
				{
					rootControl.Add(currModal.Overlay);
				}

				if (center)
					control.Location = new Point((rootControl.Width - control.Width) / 2, (rootControl.Height - control.Height) / 2);
				control.Visible = true;
				rootControl.Add(control);
				control.RecalculateAllDescendantVirtualViews();

				if (!SetFocus(control))
					FocusControl = null;

				IsDirty = true;

				// don't signal that we entered modal if we were already in a modal
				if (modalStack.Count == 1)
				{
					EnterModal?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public virtual void ShowModal(FNControl control, bool hideOnTapOutside = false, bool center = true, EventHandler dismissHandler = null, bool noOverlay = false)
		{
			ShowModal(control, DefaultModalOverlayColor, true, hideOnTapOutside, center, dismissHandler, noOverlay);
		}

		/// <summary>
		/// Removes the given modal, or the topmost when control is null, raises ModalHidden and the
		/// dismiss handler, restores focus, and disposes the overlay and usually the control.
		/// Returns the removed control, or null when nothing matched.
		/// </summary>
		public virtual FNControl HideModal(FNControl control = null)
		{
			bool resetFocus = true;
			FNModalInfo info = null;

			if (control == null)
			{
				info = currModal;
			}
			else
			{
				for (int ii = 0; ii < modalStack.Count; ++ii)
				{
					if (modalStack[ii].Control == control)
					{
						info = modalStack[ii];
						// Hiding a modal from the middle of the stack hands its saved focus
						// control to the modal above it and leaves current focus alone.
						if (ii + 1 < modalStack.Count)
						{
							modalStack[ii + 1].FocusControl = modalStack[ii].FocusControl;
							resetFocus = false;
						}
						break;
					}
				}
			}

			if (info != null)
			{
				info.Control.Visible = false;
				rootControl.Remove(info.Control);

				info.Overlay.Touching = false;
				rootControl.Remove(info.Overlay);

				modalStack.Remove(info);
				info.Control.Resized -= HandleModalResized;

				ModalHidden?.Invoke(this, new FNModalHiddenEventArgs(info.Control));
				info.DismissHandler?.Invoke(info.Control, null);

				currModal = (modalStack.Count > 0) ? modalStack[modalStack.Count - 1] : null;
				if (currModal == null)
				{
					ExitModal?.Invoke(this, EventArgs.Empty);
				}

				if (resetFocus)
				{
					// Focus is restored only if nothing has focus or the focused control belonged
					// to the removed modal: first to the control saved in its info, otherwise to
					// the next modal down.
					if (FocusControl == null || info.Control.Contains(FocusControl))
					{
						if (info.FocusControl != null)
						{
							info.FocusControl.HasFocus = true;
							SetFocusControlForEditing(true);
						}
						else if (currModal == null || !SetFocus(currModal.Control))
						{
							FocusControl = null;
						}
					}
				}

				info.Overlay.Dispose();
				// A control without container info is always disposed; one with info is kept for
				// reuse unless its DisposeOnClose flag is set.
				if (info.Control.ContainerInfo == null || info.Control.ContainerInfo.DisposeOnClose)
				{
					info.Control.Dispose();
					if (info.Control == statePopup)
						statePopup = null;
				}
				IsDirty = true;
			}

			return (info != null) ? info.Control : null;
		}

		/// <summary>
		/// Pops the topmost modal repeatedly until HideModal returns null for an empty stack.
		/// </summary>
		public void HideAllModals()
		{
			while (HideModal() != null)
			{ }
		}

		/// <summary>
		/// Depth-first search for the first control that can take focus: the control itself, then
		/// its default focus control, then each child subtree in order. Returns false when none is
		/// found.
		/// </summary>
		protected virtual bool SetFocus(FNControl control)
		{
			if (control != null)
			{
				if (control.CanFocus)
				{
					control.HasFocus = true;
					return true;
				}
				if (control.DefaultFocusControl != null)
				{
					control.DefaultFocusControl.HasFocus = true;
					SetFocusControlForEditing(true);
					return true;
				}
				if (control.Controls != null)
				{
					for (int ii = 0; ii < control.Controls.Count; ++ii)
					{
						if (SetFocus(control.Controls[ii]))
							return true;
					}
				}
			}
			return false;
		}

		private void HandleModalOverlayTouched(object sender, EventArgs e)
		{
			if (currModal != null && currModal.HideOnTapOutside)
				HideModal(currModal.Control);
		}

		public virtual FNControl ModalControl
		{
			get { return (currModal != null) ? currModal.Control : null; }
		}

		public virtual FNModalInfo ModalInfo
		{
			get { return currModal; }
		}

		/// <summary>
		/// Scans the whole stack and keeps the last match, so the modal shown most recently of type
		/// T wins.
		/// </summary>
		public FNControl FindTopMostModalOfType<T>()
		{
			FNControl typeControl = null;
			foreach (var info in modalStack)
			{
				if (info.Control is T)
					typeControl = info.Control;
			}
			return typeControl;
		}

		public virtual void SetModalFocusControl(FNControl control, FNControl focusControl)
		{
			foreach (var info in modalStack)
			{
				if (info.Control == control)
				{
					info.FocusControl = focusControl;
					return;
				}
			}
		}

		public virtual void SetModalFocusControl(FNControl focusControl)
		{
			if (currModal != null)
				currModal.FocusControl = focusControl;
		}

		/// <summary>
		/// Clears the saved focus in every modal that saved this control, so a later HideModal does
		/// not restore focus to it.
		/// </summary>
		public virtual void UnsetModalFocusControl(FNControl focusControl)
		{
			foreach (var info in modalStack)
			{
				if (info.FocusControl == focusControl)
					info.FocusControl = null;
			}
		}

		public virtual bool Animating
		{
			get
			{
				lock (animations)
				{
					return animations.Count > 0;
				}
			}
		}

		public virtual bool IsControlBeingAnimated(FNControl control)
		{
			return ControlAnimation(control) != null;
		}

		public virtual FNAnimation ControlAnimation(FNControl control)
		{
			FNAnimation result = null;

			lock (animations)
			{
				foreach (var animation in animations)
				{
					if (animation.control == control)
					{
						result = animation;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Queues an animation with its tick count set from the frame interval. Example: 0.4 s at a
		/// 1/60 s interval gives 24 ticks. With drawing disabled the animation begins and ends at
		/// once instead.
		/// </summary>
		public virtual int Animate(FNAnimation animation)
		{
			lock (animations)
			{
				if (DrawingEnabled)
				{
					animation.TotalTicks = (int)Math.Round(animation.Duration / drawTimerInterval);
					animations.Add(animation);
				}
				else
				{
					// if drawing not enabled execute the animation immediately
					animation.Begin();
					animation.End();
				}
			}

			// make sure animation actually executes if timer isn't running
			if (!running)
			{
				BeginInvoke(new Action(() =>
				{
					ProcessAnimations(0, true);
				}));
			}

			return animation.id;
		}

		/// <summary>
		/// Jumps one queued animation straight to its end state and removes it; an id that is not
		/// queued is ignored.
		/// </summary>
		public virtual void CompleteAnimation(int id)
		{
			lock (animations)
			{
				foreach (var anim in animations)
				{
					if (anim.id == id)
					{
						anim.Begin();
						anim.End();
						animations.Remove(anim);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Removes the animation without calling End, so its control keeps whatever state the last
		/// frame gave it.
		/// </summary>
		public virtual void AbortAnimation(int id)
		{
			lock (animations)
			{
				foreach (var anim in animations)
				{
					if (anim.id == id)
					{
						animations.Remove(anim);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Ends every queued animation in reverse order without calling Begin, so an animation
		/// never started still receives End.
		/// </summary>
		public virtual void CompleteAllAnimations()
		{
			lock (animations)
			{
				for (int ii = animations.Count - 1; ii >= 0; --ii)
				{
					animations[ii].End();
					animations.Remove(animations[ii]);
				}
			}
		}

		/// <summary>
		/// Showing the spinner raises both its layers above every other child of rootControl, stops
		/// any drag, and raises EnterModal; hiding raises ExitModal only if the spinner was
		/// visible.
		/// </summary>
		public virtual bool ShowSpinner
		{
			get { return spinner.Visible; }
			set
			{
				if (value)
				{
					// don't allow touch drags to continue through a modal
					if (TouchControl != null)
						TouchControl.Touching = false;

					rootControl.Controls.BringToFront(spinner.Overlay);
					rootControl.Controls.BringToFront(spinner.Spinner);

					spinner.Visible = true;
					spinner.Spinner.Start();

					// treat this as a modal
					EnterModal?.Invoke(this, EventArgs.Empty);
				}
				else
				{
					if (spinner.Visible)
					{
						spinner.Visible = false;
						spinner.Spinner.Stop();

						// treat this as a modal
						ExitModal?.Invoke(this, EventArgs.Empty);
					}
				}
			}
		}

		public virtual void ShowState()
		{
			statePopup = new FNStatePopup(this);
			ShowModal(statePopup);
		}

		/// <summary>
		/// Back first hides the soft keyboard if it is showing; otherwise the current modal's
		/// escape handler decides whether the back action was handled.
		/// </summary>
		public virtual bool HandleBackButtonTapped()
		{
			bool handled = false;

			if (softInput.Visible)
			{
				softInput.DetachAndHideKeyboard(softInput.TextInput);
				handled = true;
			}
			else if (currModal != null)
			{
				handled = currModal.Control.TriggerEscapeHandler();
				softInput.DetachAndHideKeyboard(softInput.TextInput);
			}

			return handled;
		}

		/// <summary>
		/// Returns false when no handler is set; otherwise the handler's result.
		/// </summary>
		public bool OpenUri(string uri)
		{
			return (OpenUriHandler != null && OpenUriHandler(uri));
		}

		/// <summary>
		/// Walks from the control under the point up through its parents to find a pan recognizer
		/// for the given finger count. For a pass-through control, a sibling under the point is
		/// tried before the parent.
		/// </summary>
		private FNPanGestureRecognizer FindPanRecognizer(Point startLocation, int numFingers)
		{
			FNPanGestureRecognizer recognizer = null;
			var control = RootControl.HitTest(startLocation, null);

			while (control != null)
			{
				recognizer = control.Recognizers.FindPan(numFingers);
				if (recognizer != null)
					break;

				if (control.PassThrough)
				{
					var cloc = CanvasLocation(control.Parent);
					// The canvas point is converted into the parent's space before hit-testing the
					// parent's children.
					var loc = new Point(startLocation.X - cloc.X, startLocation.Y - cloc.Y);
					control = control.Parent.HitTest(loc, control) ?? control.Parent;
				}
				else
				{
					control = control.Parent;
				}
			}

			return recognizer;
		}

		private FNPinchGestureRecognizer FindPinchRecognizer(Point startLocation)
		{
			FNPinchGestureRecognizer recognizer = null;
			var control = RootControl.HitTest(startLocation, null);

			while (control != null)
			{
				recognizer = control.Recognizers.FindPinch();
				if (recognizer != null)
					break;

				if (control.PassThrough)
				{
					var cloc = CanvasLocation(control.Parent);
					var loc = new Point(startLocation.X - cloc.X, startLocation.Y - cloc.Y);
					control = control.Parent.HitTest(loc, control) ?? control.Parent;
				}
				else
				{
					control = control.Parent;
				}
			}

			return recognizer;
		}

		/// <summary>
		/// Posted to the main looper from OnLoad. It resumes the managers paused since
		/// construction, refreshes every control's GL state, and raises CanvasReady once the load
		/// flags are complete.
		/// </summary>
		private void PrepareCanvas()
		{
			if (loaded)
			{
				MakeCurrent();

				// resume things that were paused until the context was ready
				FNShader.Resume();
				FNTexture.Resume();
				FNFont.Resume();
				FNControl.RecontextAll();
				// frames drawn while they were paused lack images and text
				IsDirty = true;

				initFlags |= FNInitFlags.Loaded;
				if (IsLoaded)
					CanvasReady?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The first load after the frame buffer is created reads the GL vendor, version, renderer
		/// and shader-language strings while the new context is current, then defers PrepareCanvas
		/// to the main thread.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (!loaded && creatingFrameBuffer)
			{
				MakeCurrent();

				vendor = ES20.GL.GetString(ES20.StringName.Vendor);
				version = ES20.GL.GetString(ES20.StringName.Version);
				FNLogger.Debug("================================================================");
				FNLogger.Debug("Vendor: " + vendor + " - " + version);
				rendererName = ES20.GL.GetString(ES20.StringName.Renderer);
				shaderVersion = ES20.GL.GetString(ES20.StringName.ShadingLanguageVersion);
				FNLogger.Debug("Shader: " + rendererName + " - " + shaderVersion);
				FNLogger.Debug("Loader: " + FNRes.Loader.DpiName + "," + FNRes.Loader.DPI + "," + FNRes.Loader.Scale);

				loaded = true;
				new Handler(Looper.MainLooper).Post(PrepareCanvas);
			}
		}

		/// <summary>
		/// Pauses the GL-backed managers and force-completes animations, because no frames will be
		/// drawn to finish them.
		/// </summary>
		protected override void OnUnload(EventArgs e)
		{
			base.OnUnload(e);

			if (loaded)
			{
				FNShader.Pause();
				FNTexture.Pause();
				FNFont.Pause();
				loaded = false;
				running = false;

				// make sure final animations hit their mark and call completion handlers
				ProcessAnimations(0, true);
			}
		}

		public void Bind()
		{
			MakeCurrent();
		}

		public void Unbind()
		{
		}

		/// <summary>
		/// Rebuilds GL state after the EGL context was replaced: shaders, arrays, textures and
		/// controls are invalidated first, then arrays, controls and fonts are recreated and
		/// controls reload their content. The invalidation steps must run before the recreation
		/// steps.
		/// </summary>
		protected void RecreateContext()
		{
			FNLogger.Info("+FNCanvas.RecreateContext: initialized = " + IsLoaded);

			if (IsLoaded)
			{
				MakeCurrent();
				FNShader.InvalidateContext(this);

				FNLogger.Info("FNCanvas.RecreateContext: deallocate all arrays");
				FNArrays.InvalidateContext();

				FNLogger.Info("FNCanvas.RecreateContext: deallocate all textures");
				FNTexture.DeallocateAll();

				FNLogger.Info("FNCanvas.RecreateContext: invalidate all controls");
				FNControl.InvalidateContextAll();

				FNLogger.Info("FNCanvas.RecreateContext: recontext all arrays");
				FNArrays.Recontext();

				FNLogger.Info("FNCanvas.RecreateContext: recontext all controls");
				FNControl.RecontextAll();

				FNLogger.Info("FNCanvas.RecreateContext: recontext all fonts");
				FNFont.Recontext();

				FNLogger.Info("FNCanvas.RecreateContext: reload all controls");
				FNControl.ReloadAll();

				FNLogger.Info("FNCanvas.RecreateContext: Done!");
			}
		}

		/// <summary>
		/// Resetting lastDrawTime keeps the first frame after a restart from counting the whole
		/// stopped period as frame delay.
		/// </summary>
		public void StartDrawTimer()
		{
			lastDrawTime = DateTime.Now;
			Run();
		}

		public void StopDrawTimer()
		{
			Stop();
			running = false;

			// make sure final animations hit their mark and call completion handlers
			ProcessAnimations(0, true);
		}

		/// <summary>
		/// Requests an ES 2.0 context with 8-bit RGBA colour and a 16-bit depth buffer;
		/// creatingFrameBuffer turns true only once the configuration is set, which unlocks
		/// MakeCurrent.
		/// </summary>
		protected override void CreateFrameBuffer()
		{
			try
			{
				creatingFrameBuffer = false;

				ContextRenderingApi = GLVersion.ES2;
				GraphicsMode = new GraphicsMode(new ColorFormat(8, 8, 8, 8), 16);
				SurfaceFormat = Format.Rgba8888;

				creatingFrameBuffer = true;
				base.CreateFrameBuffer();
			}
			catch (InvalidOperationException ex)
			{
				Console.WriteLine(ex.ToString());
				throw new Exception("Can't load egl, aborting");
			}
		}

		/// <summary>
		/// Runnable posted to the main looper: it calls the delegate, stores its return value, then
		/// pulses any thread waiting in Invoke on this object.
		/// </summary>
		private class MainInvoker : Java.Lang.Object, Java.Lang.IRunnable
		{
			private Delegate myDelegate;
			private object[] myParams;
			private object result;

			public object Result
			{
				get { return result; }
			}

			public MainInvoker(Delegate d, object[] p)
			{
				myDelegate = d;
				myParams = p;
			}

			public void Run()
			{
				if (myDelegate != null)
					result = myDelegate.DynamicInvoke(myParams);

				// Pulse needs the monitor, and the waiting Invoke holds it until Monitor.Wait
				// releases it, so the pulse cannot fire before the wait starts.
				lock (this)
				{
					System.Threading.Monitor.Pulse(this);
				}
			}
		}

		/// <summary>
		/// Starts continuous rendering only once loaded. The rate is rounded up: the default 0.033
		/// s interval gives 1/0.033 ≈ 30.3, so 31 frames per second.
		/// </summary>
		public override void Run()
		{
			if (IsLoaded)
			{
				// continuous rendering
				var frequency = Math.Ceiling(1 / drawTimerInterval);
				Console.WriteLine("FNCanvas.Run: start draw timer for interval {0} ({1} per second)", drawTimerInterval, frequency);
				base.Resume();
				base.Run(frequency);
				running = true;
			}
		}

		protected override void OnRenderFrame(FrameEventArgs e)
		{
			base.OnRenderFrame(e);
			HandleDrawTimer();
		}

		/// <summary>
		/// Animations are force-completed because no frames will be drawn while paused.
		/// </summary>
		public override void Pause()
		{
			base.Pause();
			running = false;

			// make sure drawing doesn't stop because animations aren't done or are waiting for another frame draw to complete
			ProcessAnimations(0, true);
		}

		public virtual void Hide()
		{
			if (softInput.Visible)
				softInput.DetachAndHideKeyboard(softInput.TextInput);
		}

		/// <summary>
		/// Re-attaches the accessibility view, requests a redraw and restarts the frame loop.
		/// </summary>
		public override void Resume()
		{
			base.Resume();
			VirtualView?.Attach();
			IsDirty = true;
			StartDrawTimer();
		}

		/// <summary>
		/// Every event goes to the scale detector, the gesture detector and the press-and-tap
		/// handler in that order; writing each call before the || keeps every one of them running.
		/// </summary>
		public override bool OnTouchEvent(MotionEvent e)
		{
			FNAndroidUtils.LogDebug(DEBUG_TOUCH, TAG_AND, "OnTouchEvent " + e);

			bool result = scaleDetector.OnTouchEvent(e);
			result = gestureDetector.OnTouchEvent(e) || result;
			result = HandlePressAndTap(e) || result;

			// After a scroll the canvas ends the gesture itself when the tracked pointer lifts or
			// the gesture is cancelled, which sends Up input and ends any pan.
			if (needTapUp == true && e.GetPointerId(e.ActionIndex) == pointerId)
			{
				if (e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.PointerUp || e.ActionMasked == MotionEventActions.Cancel)
				{
					result = OnSingleTapUp(e);
				}
			}
			return (result || base.OnTouchEvent(e));
		}

		/// <summary>
		/// True when this canvas's EGL context is the one current on the calling thread; false
		/// after a context loss clears the fields.
		/// </summary>
		public bool IsCurrent
		{
			get { return graphicsContext != null && graphicsContext.EGLContext != null && graphicsContext.EGLContext.Equals(egl.EglGetCurrentContext()); }
		}

		/// <summary>
		/// Does nothing until CreateFrameBuffer has run, and exceptions from the base call are
		/// logged rather than thrown.
		/// </summary>
		public override void MakeCurrent()
		{
			try
			{
				if (creatingFrameBuffer)
					base.MakeCurrent();
			}
			catch (Exception e)
			{
				FNLogger.Error("MakeCurrent: {0}", e.ToString());
			}
		}

		/// <summary>
		/// Captures the EGL interface and graphics context for IsCurrent, then ties the frame
		/// interval to the display. Example: 60 Hz gives 1/60 s per frame and a 0.05 s
		/// maxFrameDelay.
		/// </summary>
		protected override void OnContextSet(EventArgs e)
		{
			base.OnContextSet(e);

			egl = Javax.Microedition.Khronos.Egl.EGLContext.EGL.JavaCast<Javax.Microedition.Khronos.Egl.IEGL10>();
			graphicsContext = GraphicsContext as AndroidGraphicsContext;

			var windowManager = Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
			var display = windowManager.DefaultDisplay;
			drawTimerInterval = 1.0f / display.RefreshRate;
			maxFrameDelay = MAX_FRAME_DELAY_MULTIPLIER * drawTimerInterval;

			if (contextLost == true)
			{
				FNLogger.Info("**************************************************");
				FNLogger.Info("FNCanvas.OnContextSet: context was lost and has been recreated, try to recreate context");
				FNLogger.Info("**************************************************");
				RecreateContext();
			}

			contextLost = false;
		}

		protected override void OnContextLost(EventArgs e)
		{
			base.OnContextLost(e);
			FNLogger.Warning("FNCanvas.OnContextLost: EGL context has been destroyed!");

			egl = null;
			graphicsContext = null;
			contextLost = true;
		}

		/// <summary>
		/// Two repeat draws are queued, so the first dirty draw after a resize renders and swaps
		/// three times.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (IsInitialized)
				Refresh();
			AddRepeatDraw(2);
			IsDirty = true;
			Resized?.Invoke(this, e);
		}

		/// <summary>
		/// The soft-input handler listens for global layout changes on the activity's decor view,
		/// so changing the activity moves that listener from the old window to the new one.
		/// </summary>
		public Activity Activity
		{
			get { return activity; }
			set
			{
				if (activity != null && softInput != null)
					activity.Window.DecorView.ViewTreeObserver.RemoveOnGlobalLayoutListener(softInput);
				activity = value;
				if (activity != null && softInput != null)
					activity.Window.DecorView.ViewTreeObserver.AddOnGlobalLayoutListener(softInput);
			}
		}

		public override int Width
		{
			get { return Size.Width; }
		}

		public override int Height
		{
			get { return Size.Height; }
		}

		public override Point Location
		{
			get { return new Point(0, 0); }
		}

		/// <summary>
		/// Starts a touch: the tracked pointer id is recorded and a Down goes to the control tree.
		/// An invalid pointer leaves pointerId at -1, so later moves and ups are ignored.
		/// </summary>
		public bool OnDown(MotionEvent e)
		{
			FNAndroidUtils.LogDebug(DEBUG_TOUCH, TAG_AND, "OnDown " + e);

			if (e.PointerCount > 0)
			{
				try
				{
					pointerId = e.GetPointerId(e.ActionIndex);
					HandleTouchInput(new FNTouchInput(FNInputAction.Down, new Point((int)e.GetX(pointerId), (int)e.GetY(pointerId))));
				}
				catch (Java.Lang.IllegalArgumentException)
				{
					pointerId = -1;
				}
			}

			return true;
		}

		/// <summary>
		/// A fling during an active pan becomes that pan's fling. Otherwise, if at least
		/// SWIPE_DELAY ms have passed since the last pan or pinch ended, it fires the first swipe
		/// recognizer found above the start point.
		/// </summary>
		public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
		{
			FNAndroidUtils.LogDebug(DEBUG_TOUCH, TAG_AND, "OnFling");

			if (panRecognizer != null && panRecognizer.Control.Canvas != null)
			{
				if (panRecognizer.RemoveTouchFocus)
					RemoveTouchFocus();
				panRecognizer.StartFling(new PointF(velocityX, velocityY));
				return true;
			}
			// Treat like a swipe if the gap between OnDown and OnScroll event is sufficiently wide.
			// If gag is too short, OnFling is erroneously triggered for some cases of very quick
			// swiping back and forth on old devices.
			else if (Math.Abs((DateTime.Now - lastPanOrScale).TotalMilliseconds) > SWIPE_DELAY)
			{
				// find a swipe gesture recognizer
				var startLocation = new Point((int)e1.GetX(e1.ActionIndex), (int)e1.GetY(e1.ActionIndex));
				var control = RootControl.HitTest(startLocation, null);
				FNSwipeGestureRecognizer recognizer = null;

				while (control != null)
				{
					recognizer = control.Recognizers.FindSwipe();
					if (recognizer != null)
						break;

					if (control.PassThrough)
					{
						var cloc = CanvasLocation(control.Parent);
						var loc = new Point(startLocation.X - cloc.X, startLocation.Y - cloc.Y);
						control = control.Parent.HitTest(loc, control) ?? control.Parent;
					}
					else
					{
						control = control.Parent;
					}
				}

				if (recognizer != null)
				{
					// get current location and distances
					var currLocation = new Point((int)e2.GetX(e2.ActionIndex), (int)e2.GetY(e2.ActionIndex));
					float vertDist = e2.GetY() - e1.GetY();
					float horzDist = e2.GetX() - e1.GetX();

					// set gesture fields
					recognizer.State = FNGestureState.Moved;
					recognizer.StartLocation = startLocation;
					recognizer.PreviousLocation = startLocation;
					recognizer.CurrentLocation = currLocation;
					// The dominant axis decides the direction. Example: 120 px right and 40 px up
					// gives Right; a tie counts as vertical.
					if (Math.Abs(horzDist) > Math.Abs(vertDist))
					{
						recognizer.Direction = (horzDist > 0) ? FNSwipeDirection.Right : FNSwipeDirection.Left;
					}
					else
					{
						recognizer.Direction = (vertDist > 0) ? FNSwipeDirection.Down : FNSwipeDirection.Up;
					}

					recognizer.FireRecognized();
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Press-and-tap: while the tracked pointer is held on a control with the recognizer, another
		/// pointer goes down and up on that control.
		/// </summary>
		private bool HandlePressAndTap(MotionEvent e)
		{
			// Move events never affect press-and-tap, and every other event clears the pending
			// recognizer, so only a PointerUp that directly follows its PointerDown can complete
			// the gesture.
			var action = e.ActionMasked;
			if (action == MotionEventActions.Move)
				return false;
			var recognizer = pressAndTapRecognizer;
			pressAndTapRecognizer = null;
			int held = e.FindPointerIndex(pointerId);
			// Fails when the tracked pointer is not down, or when this event concerns the tracked
			// pointer itself rather than a second finger.
			if (held < 0 || held == e.ActionIndex)
				return false;
			var location = new Point((int)e.GetX(e.ActionIndex), (int)e.GetY(e.ActionIndex));
			bool OnControl(FNGestureRecognizer r) => new Rectangle(CanvasLocation(r.Control), r.Control.Size).Contains(location);
			if (action == MotionEventActions.PointerDown)
			{
				var startLocation = new Point((int)e.GetX(held), (int)e.GetY(held));
				recognizer = null;
				// The recognizer is looked up from the held finger's location through the plain
				// parent chain; the new finger must also fall inside that recognizer's control.
				for (var control = RootControl.HitTest(startLocation, null); control != null && recognizer == null; control = control.Parent)
					recognizer = control.Recognizers.FindPressAndTap();
				if (recognizer == null || !recognizer.Control.Enabled || !OnControl(recognizer))
					return false;
				recognizer.State = FNGestureState.Started;
				recognizer.StartLocation = startLocation;
				recognizer.PreviousLocation = location;
				recognizer.CurrentLocation = location;
				pressAndTapRecognizer = recognizer;
				return true;
			}
			if (action != MotionEventActions.PointerUp || recognizer == null || !OnControl(recognizer))
				return false;
			recognizer.State = FNGestureState.Ended;
			recognizer.PreviousLocation = recognizer.CurrentLocation;
			recognizer.CurrentLocation = location;
			recognizer.FireRecognized();
			return true;
		}

		public void OnLongPress(MotionEvent e)
		{
			FNAndroidUtils.LogDebug(DEBUG_TOUCH, TAG_AND, "OnLongPress");
		}

		/// <summary>
		/// The first scroll whose pointer count matches a pan recognizer starts a pan, and later
		/// scrolls continue it. A single tracked finger also gets Move input, so controls can drag
		/// without a recognizer.
		/// </summary>
		public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
		{
			FNAndroidUtils.LogDebug(DEBUG_TOUCH, TAG_AND, "OnScroll e1: " + e1 + " e2: " + e2 + " x: " + distanceX + " y: " + distanceY);

			// see if this is a gesture with the same number of fingers
			bool result = false;
			var startLocation = new Point((int)e1.GetX(e1.ActionIndex), (int)e1.GetY(e1.ActionIndex));
			var recognizer = panRecognizer;
			if (recognizer == null)
			{
				// find a pan gesture recognizer for any number of fingers
				var control = RootControl.HitTest(startLocation, null);

				while (control != null)
				{
					// A finger count of 0 asks for a pan recognizer regardless of its count; the
					// pointer-count check below then decides whether it starts.
					recognizer = control.Recognizers.FindPan(0);
					if (recognizer != null)
						break;

					if (control.PassThrough)
					{
						var cloc = CanvasLocation(control.Parent);
						var loc = new Point(startLocation.X - cloc.X, startLocation.Y - cloc.Y);
						control = control.Parent.HitTest(loc, control) ?? control.Parent;
					}
					else
					{
						control = control.Parent;
					}
				}
			}

			if (panRecognizer != null || (recognizer != null && recognizer.PointerCount == e2.PointerCount))
			{
				var currLocation = new Point((int)e2.GetX(e2.ActionIndex), (int)e2.GetY(e2.ActionIndex));
				if (panRecognizer == null)
				{
					// start pan gesture
					panRecognizer = recognizer;
					if (panRecognizer.Control.Enabled)
					{
						if (panRecognizer.RemoveTouchFocus)
							RemoveTouchFocus();
						panRecognizer.State = FNGestureState.Moved;
						panRecognizer.StartLocation = startLocation;
						panRecognizer.PreviousLocation = startLocation;
						panRecognizer.CurrentLocation = currLocation;
						panRecognizer.FireRecognized();
						result = true;
					}
				}
				else
				{
					// continue pan gesture
					panRecognizer.State = FNGestureState.Moved;
					panRecognizer.PreviousLocation = panRecognizer.CurrentLocation;
					panRecognizer.CurrentLocation = currLocation;
					panRecognizer.FireRecognized();
					result = true;
				}
			}
			if (e2.PointerCount == 1 && e2.GetPointerId(e2.ActionIndex) == pointerId)
			{
				HandleTouchInput(new FNTouchInput(FNInputAction.Move, new Point((int)e2.GetX(pointerId), (int)e2.GetY(pointerId))));
				result = true;
			}

			needTapUp = true;
			return result;
		}

		public void OnShowPress(MotionEvent e)
		{
			FNAndroidUtils.LogDebug(DEBUG_TOUCH, TAG_AND, "OnShowPress " + e);
		}

		/// <summary>
		/// Shared end of a touch: sends Up for the tracked pointer and clears it, ends any moving
		/// pan and stamps the time for the swipe gap, then drops both recognizers.
		/// </summary>
		private bool OnTapUp(MotionEvent e)
		{
			bool result = false;

			if (e.GetPointerId(e.ActionIndex) == pointerId)
			{
				HandleTouchInput(new FNTouchInput(FNInputAction.Up, new Point((int)e.GetX(pointerId), (int)e.GetY(pointerId))));
				pointerId = -1;
				result = true;
			}
			if (panRecognizer != null && panRecognizer.State == FNGestureState.Moved)
			{
				panRecognizer.State = FNGestureState.Ended;
				panRecognizer.PreviousLocation = panRecognizer.CurrentLocation;
				panRecognizer.FireRecognized();
				lastPanOrScale = DateTime.Now;
			}
			panRecognizer = null;
			pinchRecognizer = null;
			needTapUp = false;
			return result;
		}

		public bool OnSingleTapUp(MotionEvent e)
		{
			FNAndroidUtils.LogDebug(DEBUG_TOUCH, TAG_AND, "OnSingleTapUp " + e);
			return OnTapUp(e);
		}

		public bool OnDoubleTap(MotionEvent e)
		{
			FNAndroidUtils.LogDebug(DEBUG_TOUCH, TAG_AND, "OnDoubleTap " + e);
			return true;
		}

		/// <summary>
		/// GestureDetector calls this for the down, moves and up of the second tap; only the up of
		/// the tracked pointer sends a DoubleTap and then ends the touch.
		/// </summary>
		public bool OnDoubleTapEvent(MotionEvent e)
		{
			// sent for events on the second and third taps two for two taps, three for three
			FNAndroidUtils.LogDebug(DEBUG_TOUCH, TAG_AND, "OnDoubleTapEvent " + e);

			if (e.Action == MotionEventActions.Up && e.GetPointerId(e.ActionIndex) == pointerId)
			{
				HandleTouchInput(new FNTouchInput(FNInputAction.DoubleTap, new Point((int)e.GetX(pointerId), (int)e.GetY(pointerId))));
				OnTapUp(e);
			}

			return true;
		}

		/// <summary>
		/// OnSingleTapUp has usually already cleared pointerId, so this call does not send a second
		/// Up.
		/// </summary>
		public bool OnSingleTapConfirmed(MotionEvent e)
		{
			FNAndroidUtils.LogDebug(DEBUG_TOUCH, TAG_AND, "OnSingleTapConfirmed " + e);
			return OnTapUp(e);
		}

		/// <summary>
		/// True on any thread other than the main looper's.
		/// </summary>
		public bool InvokeRequired
		{
			get { return Looper.MainLooper.Thread != Java.Lang.Thread.CurrentThread(); }
		}

		/// <summary>
		/// Always posts, even from the main thread, so the action runs on a later loop turn and
		/// never inside the caller.
		/// </summary>
		public void BeginInvoke(Action action)
		{
			Handler screenUpdater = new Handler(Looper.MainLooper);
			screenUpdater.Post(new MainInvoker(action, null));
		}

		/// <summary>
		/// Off the main thread it posts and blocks until the action has run; on the main thread it
		/// runs directly, because waiting there would block the looper that has to run the action.
		/// </summary>
		public void Invoke(Action action)
		{
			if (InvokeRequired)
			{
				Handler screenUpdater = new Handler(Looper.MainLooper);
				var runnable = new MainInvoker(action, null);
				lock (runnable)
				{
					screenUpdater.Post(runnable);
					System.Threading.Monitor.Wait(runnable);
				}
			}
			else
			{
				action.Invoke();
			}
		}

		public void BeginInvoke(Delegate del, params object[] par)
		{
			Handler screenUpdater = new Handler(Looper.MainLooper);
			screenUpdater.Post(new MainInvoker(del, par));
		}

		/// <summary>
		/// Returns the delegate's result, or null when the delegate is null.
		/// </summary>
		public object Invoke(Delegate del, params object[] par)
		{
			if (InvokeRequired)
			{
				Handler screenUpdater = new Handler(Looper.MainLooper);
				var runnable = new MainInvoker(del, par);
				lock (runnable)
				{
					screenUpdater.Post(runnable);
					System.Threading.Monitor.Wait(runnable);
				}
				return runnable.Result;
			}

			return (del != null) ? del.DynamicInvoke(par) : null;
		}

		#region ScaleGestureDetector.IOnScaleGestureListener

		/// <summary>
		/// Finds the pinch recognizer for the control under the pinch focus and starts the gesture
		/// with that control's current zoom. Returning false tells the scale detector that no pinch
		/// started.
		/// </summary>
		public bool OnScaleBegin(ScaleGestureDetector detector)
		{
			FNAndroidUtils.LogDebug(DEBUG_TOUCH, TAG_AND, "OnScaleBegin");

			// find a pinch gesture recognizer
			var startLocation = new Point((int)detector.FocusX, (int)detector.FocusY);
			var control = RootControl.HitTest(startLocation, null);
			pinchRecognizer = null;

			while (control != null)
			{
				pinchRecognizer = control.Recognizers.FindPinch();
				if (pinchRecognizer != null)
					break;

				if (control.PassThrough)
				{
					var cloc = CanvasLocation(control.Parent);
					var loc = new Point(startLocation.X - cloc.X, startLocation.Y - cloc.Y);
					control = control.Parent.HitTest(loc, control) ?? control.Parent;
				}
				else
				{
					control = control.Parent;
				}
			}

			if (control != null && control.Enabled && pinchRecognizer != null)
			{
				// start pinch gesture
				pinchRecognizer.State = FNGestureState.Moved;
				pinchRecognizer.StartLocation = startLocation;
				pinchRecognizer.StartZoom = control.Zoom;
				pinchRecognizer.CurrentLocation = startLocation;
				pinchRecognizer.PreviousLocation = startLocation;
				pinchRecognizer.CurrDistance = (int)detector.CurrentSpan;
				pinchRecognizer.PreviousDistance = (int)detector.PreviousSpan;
				pinchRecognizer.FireRecognized();

				// swallow indicate we processed the touch
				return true;
			}

			// indicate we didn't process the touch
			return false;
		}

		/// <summary>
		/// Continues only a pinch that OnScaleBegin started, giving the recognizer the current and
		/// previous finger spans and the moved focus point.
		/// </summary>
		public bool OnScale(ScaleGestureDetector detector)
		{
			FNAndroidUtils.LogDebug(DEBUG_TOUCH, TAG_AND, "OnScale " + detector);

			if (pinchRecognizer != null)
			{
				// continue pinch gesture
				pinchRecognizer.State = FNGestureState.Moved;
				pinchRecognizer.CurrDistance = (int)detector.CurrentSpan;
				pinchRecognizer.PreviousDistance = (int)detector.PreviousSpan;
				pinchRecognizer.PreviousLocation = pinchRecognizer.CurrentLocation;
				pinchRecognizer.CurrentLocation = new Point((int)detector.FocusX, (int)detector.FocusY);
				pinchRecognizer.FireRecognized();

				// swallow indicate we processed the touch
				return true;
			}

			// indicate we didn't process the touch
			return false;
		}

		/// <summary>
		/// The pinch recognizer is kept until OnTapUp clears it; the stamp delays swipe detection
		/// after the pinch.
		/// </summary>
		public void OnScaleEnd(ScaleGestureDetector detector)
		{
			FNAndroidUtils.LogDebug(DEBUG_TOUCH, TAG_AND, "OnScaleEnd");

			if (pinchRecognizer != null)
			{
				pinchRecognizer.State = FNGestureState.Ended;
				pinchRecognizer.CurrDistance = (int)detector.CurrentSpan;
				pinchRecognizer.PreviousDistance = (int)detector.PreviousSpan;
				pinchRecognizer.PreviousLocation = pinchRecognizer.CurrentLocation;
				pinchRecognizer.CurrentLocation = new Point((int)detector.FocusX, (int)detector.FocusY);
				pinchRecognizer.FireRecognized();
				lastPanOrScale = DateTime.Now;
			}
		}

		#endregion

		/// <summary>
		/// The soft-input handler supplies the input connection while it has one; otherwise the
		/// view's default is used.
		/// </summary>
		public override IInputConnection OnCreateInputConnection(EditorInfo outAttrs) 
		{ 
			var ic = (softInput != null) ? softInput.OnCreateInputConnection(outAttrs) : null;
			return (ic != null) ? ic : base.OnCreateInputConnection(outAttrs);
		}

		public override bool OnCheckIsTextEditor()
		{
			return (softInput == null) ? false : softInput.OnCheckIsTextEditor();
		}

		public bool HideKeyboardOnKeyPreIme
		{
			get { return hideKeyboardOnKeyPreIme; }
			set { hideKeyboardOnKeyPreIme = value; }
		}

		/// <summary>
		/// With the flag set, Back is consumed before the input method sees it, whether or not the
		/// keyboard is showing.
		/// </summary>
		public override bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			// handle BACK key by hiding keyboard, BackButtonTapped is for system back button
			if (hideKeyboardOnKeyPreIme && keyCode == KeyEvent.KeyCodeFromString("KEYCODE_BACK"))
			{
				if (softInput.Visible)
					softInput.DetachAndHideKeyboard(softInput.TextInput);
				return true;
			}

			return base.OnKeyPreIme(keyCode, e);
		}

		/// <summary>
		/// Each repeat is replayed as a separate OnKeyDown, so held keys such as delete repeat
		/// while the soft keyboard is in use.
		/// </summary>
		public override bool OnKeyMultiple([GeneratedEnum] Keycode keyCode, int repeatCount, KeyEvent e)
		{
			// Workaround for not repeating send of delete character when soft input has focus and delete key is presses
			for (int ii = 0; ii < repeatCount; ++ii)
				OnKeyDown(keyCode, e);

			return base.OnKeyMultiple(keyCode, repeatCount, e);
		}

		/// <summary>
		/// Converts Android key events into framework key or character input. Navigation and
		/// editing keys become key input; with no modal, Alt plus a letter opens the matching menu;
		/// other printing keys become characters. All keys are swallowed while an animation runs.
		/// </summary>
		public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			if (Animating)
				return true;		// swallow all keyboard events

			var key = FNKeyCode.None;
			var mods = FNKeyModifiers.None;

			if (e.IsShiftPressed)
				mods |= FNKeyModifiers.Shift;
			if (e.IsCtrlPressed)
				mods |= FNKeyModifiers.Control;
			if (e.IsAltPressed)
				mods |= FNKeyModifiers.Alt;

			switch (e.KeyCode)
			{
				case Keycode.Del:
					key = FNKeyCode.Back;		// Android's Del is backspace
					break;

				case Keycode.Back:
					key = FNKeyCode.Back;
					break;
				case Keycode.DpadLeft:
					key = FNKeyCode.Left;
					break;
				case Keycode.DpadRight:
					key = FNKeyCode.Right;
					break;
				case Keycode.DpadUp:
					key = FNKeyCode.Up;
					break;
				case Keycode.DpadDown:
					key = FNKeyCode.Down;
					break;
				case Keycode.PageUp:
					key = FNKeyCode.PageUp;
					break;
				case Keycode.PageDown:
					key = FNKeyCode.PageDown;
					break;
				case Keycode.MoveHome:
					key = FNKeyCode.Home;
					break;
				case Keycode.MoveEnd:
					key = FNKeyCode.End;
					break;
				case Keycode.DpadCenter:
				case Keycode.Enter:
					key = FNKeyCode.Enter;
					break;
				case Keycode.Tab:						// same thing
				case Keycode.NavigateNext:
					key = FNKeyCode.Tab;
					break;
				case Keycode.NavigatePrevious:
					key = FNKeyCode.Tab;
					mods |= FNKeyModifiers.Shift;
					break;
				case Keycode.Escape:
					key = FNKeyCode.Escape;
					break;

				default:
					// check if this is the alt key a-z
					if (currModal == null && e.IsAltPressed && e.KeyCode >= Keycode.A && e.KeyCode <= Keycode.Z)
					{
						if (menuBar != null)
						{
							var chr = (char)('A' + (e.KeyCode - Keycode.A));
							foreach (var item in menuBar.Items)
							{
								if (item.QuickAccessChar == chr)
								{
									// deselect all other menu items
									foreach (var mitem in menuBar.Items)
									{
										mitem.Selected = false;
									}
									item.Selected = true;
									item.Tap();
									// After opening the submenu, GetNextMenuItem is called with -1
									// as the starting position.
									item.Menu.SubMenu.GetNextMenuItem(item.Menu.SubMenu.Items, -1);
									break;
								}
							}
						}
					}
					else if (e.IsPrintingKey)
					{
						// GetUnicodeChar with the event's meta state applies shift and other
						// modifiers, so Shift+a yields 'A'.
						var chr = (char)e.GetUnicodeChar(e.MetaState);
						var input = new FNCharInput(chr, mods);
						HandleCharInput(input);
					}
					break;
			}

			if (key != FNKeyCode.None)
			{
				var input = new FNKeyInput(key, mods);
				HandleKeyInput(input);
			}

			// The base handler always runs after the canvas has handled the key, and its result is
			// returned.
			return base.OnKeyDown(keyCode, e);
		}
	}
}
