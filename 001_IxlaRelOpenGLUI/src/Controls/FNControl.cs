using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using OpenTK.Graphics.ES20;
using OpenTK;
using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI.Controls;
using IxlaRel.OpenGL.UI.Settings;

namespace IxlaRel.OpenGL.UI.Controls
{
    public class FNControl : IDisposable
    {
		public static int DefaultMaxTouchDistance = FNCanvas.Scale(10);

		private const float DoubleClickTimeMs = 500;
		protected const double LongPressTimeout = 1.0;

        protected static int idCount = 0;
        protected static Dictionary<int, FNControl> controlsList = new Dictionary<int, FNControl>();
        protected static int refreshCount = 0;
        protected static int setNeedsRefreshCount = 0;
                                                
        protected FNCanvas canvas;
        protected FNControl parent;
        protected FNControl defaultFocusControl;
        protected Rectangle frame;
        protected Rectangle lastViewPort;
        protected FNControlList controls;
        protected FNContainerInfo containerInfo = new FNContainerInfo();
        protected FNGestureRecognizerList recognizers = new FNGestureRecognizerList();
        protected FNRectangle background;
        protected FNImage backgroundImage;
        protected float alpha = 1;
        protected bool zoomEnabled = false;
        protected bool canZoom = true;
        protected float zoom = 1;
        protected float minZoom = 0.1f;
        protected float maxZoom = 10;
        protected bool panning = false;
        protected Size pan = Size.Empty;
        protected Size startPan;
        protected Point startLocation;
        protected float rotation = 0;
        protected bool touchEnabled = true;
        protected bool enabled = true;
        protected bool visible = true;
        protected bool touching = false;
        protected int tag = 0;
        protected Point touchDownPoint;
        protected float touchDistance;
        protected bool canFocus = false;
        protected FNInputType inputTypes = FNInputType.None;
        protected bool needsRefresh = true;
        protected FNTimer doubleTapTimer;
        protected FNTimer longPressTimer;
        protected bool generateTapAfterLongPress;
        protected bool tapFired = false;
        protected bool ignoreTap = false;
        protected bool dump = false;
        protected int sizeToFitMargin = 0;
        protected Point sizeToFitPoint = Point.Empty;
        protected int id;
        protected string name = "";
        protected IxlaRel.OpenGL.UI.Automation.FNVirtualView virtualView;
        protected string automationId;

		protected bool useParentClipping = false;
		protected bool passThrough = false;

        public event EventHandler Tapped;
		public event EventHandler Resizing;
		public event EventHandler Resized;
		public event EventHandler Moving;
		public event EventHandler Moved;
        public event EventHandler VisibleChanged;
        public event EventHandler TouchingChanged;
        public event EventHandler FocusChanged;
        public event EventHandler CanvasLocationChanged;

        public event InputEventHandler TouchInput;
        public event InputEventHandler MouseInput;
        public event InputEventHandler CharInput;
        public event InputEventHandler KeyInput;
        protected event EventHandler doubleTapped;
        protected event EventHandler longPressed;

        public FNControl(FNCanvas canvas, string name, Rectangle frame, int cornerRadius, Color topColor, Color bottomColor)
        {
            // assign a unique id to each FNControl instance
            id = Interlocked.Increment(ref idCount);

            // save the canvas, frame, background color and the list to contain the subcontrols
            this.name = string.IsNullOrEmpty(name) ? "ctrl" + id : name;
            if (canvas == null)
            {
                throw new ArgumentNullException("FNControl: The canvas cannot be null.");
            }
            this.canvas = canvas;
            this.controls = new FNControlList(this);
            this.background = new FNRectangle(Rectangle.Empty, cornerRadius, topColor, bottomColor);
            this.Frame = frame;

#if !__IOS__
            // remember the control
            lock (controlsList)
            {
                controlsList.Add(id, this);
            }
#endif
            if (Canvas.AutomationEnabled)
            {
                virtualView = new IxlaRel.OpenGL.UI.Automation.FNVirtualViewGroup(this);
            }
        }

        public FNControl(FNCanvas canvas, string name, Rectangle frame, int cornerRadius, Color backgroundColor) :
            this(canvas, name, frame, cornerRadius, backgroundColor, backgroundColor)
        {
        }

        public FNControl(FNCanvas canvas, string name, Rectangle frame, Color topColor, Color bottomColor) :
            this(canvas, name, frame, 0, topColor, bottomColor)
        {
        }

        public FNControl(FNCanvas canvas, string name, Rectangle frame, Color backgroundColor) :
            this(canvas, name, frame, 0, backgroundColor, backgroundColor)
        {
        }

        public FNControl(FNCanvas canvas, string name, Rectangle frame) :
            this(canvas, name, frame, Color.Transparent)
        {
        }

        public FNControl(FNCanvas canvas, string name) :
            this(canvas, name, Rectangle.Empty, Color.Transparent)
        {
        }

        ~FNControl()
        {
            Dispose(false);
        }

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
#if !__IOS__
                // forget the control
                lock (controlsList)
                {
                    controlsList.Remove(id);
                }
#endif

                // remove and dispose of the subcontrols
                if (controls != null)
                {
                    for (int i = controls.Count - 1; i >= 0; i--)
                    {
                        FNControl control = controls[i];
                        controls.RemoveAt(i);
                        control.Dispose();
                    }
                }

                // dispose of the control background
                if (background != null)
                {
                    background.Dispose();
                }

                // dispose of the control background image
                if (backgroundImage != null)
                {
                    backgroundImage.Dispose();
                }

                // dispose of the container info
                if (containerInfo != null)
                {
                    containerInfo.Dispose();
                }

				// clear the recognizers
				if (recognizers != null)
				{
					recognizers.Clear();
				}

                // remove references to long press timer instances
                if (longPressTimer != null)
                {
                    longPressTimer.Stop();
                    longPressTimer = null;
                }
            }

            VirtualView?.Recycle();
            VirtualView = null;

            canvas = null;
            parent = null;
            controls = null;
            background = null;
            backgroundImage = null;
            containerInfo = null;
            defaultFocusControl = null;
            recognizers = null;
        }
        
        protected void CleanupAutomationObjects()
        {
            VirtualView?.Recycle();
            VirtualView = null;
        }

        public static void RecontextAll()
        {
            lock (controlsList)
            {
                FNLogger.Debug("FNControl.RecontextAll");
                var controlArray = new FNControl[controlsList.Values.Count];
                controlsList.Values.CopyTo(controlArray, 0);
                for (int i = controlArray.Length - 1; i >= 0; i--)
                {
                    controlArray[i].Recontext();
                }
            }
        }

        public static void InvalidateContextAll()
        {
            lock (controlsList)
            {
                FNLogger.Debug("FNControl.InvalidateContextAll");
                var controlArray = new FNControl[controlsList.Values.Count];
                controlsList.Values.CopyTo(controlArray, 0);
                for (int i = controlArray.Length - 1; i >= 0; i--)
                {
                    controlArray[i].InvalidateContext();
                }
            }
        }

        public static void ReloadAll()
        {
            lock (controlsList)
            {
                FNLogger.Debug("FNControl.ReloadAll");
                var controlArray = new FNControl[controlsList.Values.Count];
                controlsList.Values.CopyTo(controlArray, 0);
                for (int i = controlArray.Length - 1; i >= 0; i--)
                {
                    controlArray[i].RefreshAll(false);
                }
            }
        }

        protected virtual void Recontext()
        {
        }

        protected virtual void InvalidateContext()
        {
        }

        public virtual void SetScissor(ref Rectangle scissor)
        {
            var yOrigin = scissor.Y;
            if (canvas != null) 
            {
                yOrigin = canvas.Size.Height - scissor.Y - scissor.Height;
            }
            var scissorAdj = new Rectangle(scissor.X, yOrigin, scissor.Width, scissor.Height);
            GL.Scissor(scissorAdj.X, scissorAdj.Y, scissorAdj.Width, scissorAdj.Height);
        }

        public void SetDrawState(FNDrawState drawState, bool drawBackground = false, bool useZoomPan = true)
        {
            SetScissor(ref drawState.Scissor);
            var modelMatrix = Matrix4.CreateTranslation(drawState.Location.X, drawState.Location.Y, 0);
            if (drawState.Rotation != 0)
            {
                modelMatrix = Matrix4.CreateTranslation(Width / 2, Height / 2, 0) * modelMatrix;
                modelMatrix = Matrix4.CreateRotationZ((float)Math.PI / 180 * drawState.Rotation) * modelMatrix;
                modelMatrix = Matrix4.CreateTranslation(-Width / 2, -Height / 2, 0) * modelMatrix;
            }
            if (drawBackground && background != null)
            {
                background.Draw(modelMatrix);
            }
            if (useZoomPan)
            {
                if (drawState.Zoom != 1)
                {
                    modelMatrix = Matrix4.CreateTranslation(Width / 2, Height / 2, 0) * modelMatrix;
                    modelMatrix = Matrix4.Scale(drawState.Zoom, drawState.Zoom, 1) * modelMatrix;
                    modelMatrix = Matrix4.CreateTranslation(-Width / 2, -Height / 2, 0) * modelMatrix;
                }
                if ((pan.Width != 0) || (pan.Height != 0))
                {
                    modelMatrix = Matrix4.CreateTranslation(pan.Width, pan.Height, 0) * modelMatrix;
                }
            }
            canvas.ModelViewMatrix = modelMatrix;
            if (dump)
            {
                Console.WriteLine("SetDrawState: Frame = {0}  {1}", Frame, drawState);
            }
        }

        public virtual FNDrawState DrawBegin(FNDrawState parentState)
        {
            // run the canvas location changed event handler if the viewport has changed size
            Rectangle viewPort = new Rectangle(parentState.Location.X + X, parentState.Location.Y + Y, Width, Height);
            if (!lastViewPort.Equals(viewPort))
            {
                lastViewPort = viewPort;
                CanvasLocationChanged?.Invoke(this, EventArgs.Empty);
            }

            // compute the draw state for this control
            FNDrawState drawState = new FNDrawState(this, parentState, useParentClipping);
            if (drawState.IsValid)
            {
                // set the model view and background based on the draw state
                SetDrawState(drawState, true);
            }

            return drawState;
        }

        public virtual void DrawEnd(FNDrawState drawState)
        {
        }

        public virtual void DrawBackground(FNDrawState drawState)
        {
            if (backgroundImage != null)
            {
                DrawControl(backgroundImage, drawState);
                SetDrawState(drawState);
            }
        }

        public virtual void DrawUnder(FNDrawState drawState)
        {
        }

        public virtual void DrawOver(FNDrawState drawState)
        {
        }

        public virtual void DrawControls(FNDrawState drawState)
        {
            if (controls != null)
            {
                foreach (FNControl control in controls)
                {
                    DrawControl(control, drawState);
                }
            }
        }

        public virtual void DrawControl(FNControl control, FNDrawState drawState)
        {
            if (control.Visible)
            {
                // compute the draw state for the subcontrol and bail out if it's completely clipped
                FNDrawState childDrawState = control.DrawBegin(drawState);
                if (!childDrawState.IsValid)
                {
                    return;
                }

                // have the subcontrol draw its background
                control.DrawBackground(childDrawState);
                if (!childDrawState.IsValid)
                {
                    return;
                }

                // have the subcontrol to draw what ever it wants under its sub-subcontrols
                control.DrawUnder(childDrawState);
                if (!childDrawState.IsValid)
                {
                    return;
                }

                // have the subcontrol to draw all its sub-subcontrols
                control.DrawControls(childDrawState);
                if (!childDrawState.IsValid)
                {
                    return;
                }

                // re-setup the drawState since sub-sub-subcontrols may have changed it
                control.SetDrawState(childDrawState, false, false);

                // have the subcontrol draw the rest of its stuff
                control.DrawOver(childDrawState);
                if (!childDrawState.IsValid)
                {
                    return;
                }

                // done drawing
                control.DrawEnd(childDrawState);
            }
        }

        public virtual int Id
        {
            get { return id; }
        }

        public virtual string Name
        {
            get { return name; }
            set
            {
                if ((value != name) && (value != null))
                {
                    name = value;
                    if (backgroundImage != null)
                        backgroundImage.name = name + "Background";
                    VirtualView?.RaiseNameChange();
                }
            }
        }

        public virtual FNCanvas Canvas
        {
            get { return canvas; }
            set
            {
                canvas = value;
                foreach (FNControl control in controls)
                {
                    control.Canvas = canvas;
                }
            }
        }

        public virtual FNControlList Controls
        {
            get { return controls; }
        }

        public virtual int CornerRadius
        {
            get { return background.CornerRadius; }
            set
            {
                background.CornerRadius = value;
                SetNeedsRefresh();
            }
        }

        public virtual int TopLeftCornerRadius
        {
            get { return background.TopLeftCornerRadius; }
            set { background.TopLeftCornerRadius = value; }
        }

        public virtual int TopRightCornerRadius
        {
            get { return background.TopRightCornerRadius; }
            set { background.TopRightCornerRadius = value; }
        }

        public virtual int BottomRightCornerRadius
        {
            get { return background.BottomRightCornerRadius; }
            set { background.BottomRightCornerRadius = value; }
        }

        public virtual int BottomLeftCornerRadius
        {
            get { return background.BottomLeftCornerRadius; }
            set { background.BottomLeftCornerRadius = value; }
        }

        public virtual void SetCornerRadii(int topLeftCornerRadius, int topRightCornerRadius,
            int bottomRightCornerRadius, int bottomLeftCornerRadius)
        {
            background.SetCornerRadii(topLeftCornerRadius, topRightCornerRadius, bottomRightCornerRadius,
                bottomLeftCornerRadius);
        }

        public virtual Color TopColor
        {
            get { return background.TopColor; }
            set
            {
                if (value != background.TopColor)
                {
                    background.TopColor = value;
                    SetNeedsRefresh();
                }
            }
        }

        public virtual Color BottomColor
        {
            get { return background.BottomColor; }
            set
            {
                if (value != background.BottomColor)
                {
                    background.BottomColor = value;
                    SetNeedsRefresh();
                }
            }
        }

        public virtual Color BackgroundColor
        {
            get { return background.Color; }
            set
            {
                if (value != background.Color)
                {
                    background.Color = value;
                    SetNeedsRefresh();
                }
            }
        }

        public virtual FNRectangle BackgroundRectangle
        {
            get { return background; }
        }

        public virtual FNBitmap BackgroundImage
        {
            get { return (backgroundImage == null) ? null : backgroundImage.Image; }
            set
            {
                if (value != BackgroundImage)
                {
                    if (value != null)
                    {

                        if (backgroundImage == null)
                        {
                            backgroundImage = new FNImage(canvas, name + "Background", value, false);
                            backgroundImage.Rotation = rotation;
                        }
                        else
                        {
                            backgroundImage.Image = value;
                        }
                    }
                    else
                    {
                        backgroundImage.Dispose();
                        backgroundImage = null;
                    }
                    SetNeedsRefresh();
                }
            }
        }

        public virtual FNImage BackgroundImageControl
        {
            get { return backgroundImage; }
        }

        public virtual FNContainerInfo ContainerInfo
        {
            get { return containerInfo; }
        }

        public virtual float Alpha
        {
            get { return alpha; }
            set
            {
                var newAlpha = (value < 0) ? 0 : (value > 1) ? 1 : value;
                if (newAlpha != alpha)
                {
                    alpha = newAlpha;
                    SetNeedsRefresh();
                }
            }
        }

        public virtual bool ZoomEnabled
        {
            get { return zoomEnabled; }
            set { zoomEnabled = value; }
        }

        public virtual bool CanZoom
        {
            get { return canZoom; }
            set { canZoom = value; }
        }

        public virtual float MinZoom
        {
            get { return minZoom; }
            set { minZoom = value; }
        }

        public virtual float MaxZoom
        {
            get { return maxZoom; }
            set { maxZoom = value; }
        }

        public virtual float Zoom
        {
            get { return zoom; }
            set
            {
                if (CanZoom)
                {
                    var newZoom = value;
                    if (newZoom < minZoom)
                    {
                        newZoom = minZoom;
                    }
                    else if (newZoom > maxZoom)
                    {
                        newZoom = maxZoom;
                    }
                    if (newZoom != zoom)
                    {
                        float zoomDelta = newZoom / zoom;
                        zoom = newZoom;
                        canvas.IsDirty = true;
                        if (!IsValidPan(pan))
                        {
                            Pan = new Size((int)(pan.Width * zoomDelta), (int)(pan.Height * zoomDelta));
                        }
                    }
                }
            }
        }

        public virtual Size Pan
        {
            get { return pan; }
            set
            {
                var newPan = value;
                var maxPan = MaxPan;
                if (maxPan.Width == 0)
                {
                    newPan.Width = 0;
                }
                else if (newPan.Width < -maxPan.Width)
                {
                    newPan.Width = -maxPan.Width;
                }
                else if (newPan.Width > maxPan.Width)
                {
                    newPan.Width = maxPan.Width;
                }
                if (maxPan.Height == 0)
                {
                    newPan.Height = 0;
                }
                else if (newPan.Height < -maxPan.Height)
                {
                    newPan.Height = -maxPan.Height;
                }
                else if (newPan.Height > maxPan.Height)
                {
                    newPan.Height = maxPan.Height;
                }
                if (newPan != pan)
                {
                    pan = newPan;
                    if (canvas != null)
                    {
                        canvas.IsDirty = true;
                    }
                }
            }
        }

        public virtual Size MaxPan
        {
            get
            {
                return new Size((int)Math.Max(Math.Round(-((Width / Zoom) - Width) / 2), 0),
                    (int)Math.Max(Math.Round(-((Height / Zoom) - Height) / 2), 0));
            }
        }

        public virtual bool CanPan
        {
            get { return zoomEnabled && MaxPan != Size.Empty; }
        }

        public virtual float Rotation
        {
            get { return rotation; }
            set
            {
                if (value != rotation)
                {
                    rotation = value;
                    if (backgroundImage != null)
                    {
                        backgroundImage.Rotation = rotation;
                    }
                    SetNeedsRefresh();
                }
            }
        }

        public virtual Rectangle Frame
        {
            get { return frame; }
            set
            {
                var newFrame = value;
                if (newFrame.Width < 0) newFrame.Width = 0;
                if (newFrame.Height < 0) newFrame.Height = 0;
				bool moved = newFrame.X != frame.X || newFrame.Y != frame.Y;
				bool resized = newFrame.Width != frame.Width || newFrame.Height != frame.Height;
				if (moved) BeforeMove();
				if (resized) BeforeResize();
                frame = newFrame;
				if (moved) AfterMove();
				if (resized) AfterResize();
                if ((moved || resized) && !Animating)
                {
                    RecalculateAllDescendantVirtualViews();
                }
            }
        }

        public virtual Point Location
        {
            get { return frame.Location; }
            set { Frame = new Rectangle(value, frame.Size); }
        }

        public virtual Size Size
        {
            get { return frame.Size; }
            set { Frame = new Rectangle(frame.Location, value); }
        }

        public virtual int X
        {
            get { return frame.X; }
            set { Frame = new Rectangle(value, frame.Y, frame.Width, frame.Height); }
        }

        public virtual int Y
        {
            get { return frame.Y; }
            set { Frame = new Rectangle(frame.X, value, frame.Width, frame.Height); }
        }

        public virtual int Width
        {
            get { return frame.Width; }
            set { Frame = new Rectangle(frame.X, frame.Y, value, frame.Height); }
        }

        public virtual int Height
        {
            get { return frame.Height; }
            set { Frame = new Rectangle(frame.X, frame.Y, frame.Width, value); }
        }

        public virtual int Right
        {
            get { return frame.X + frame.Width; }
        }

        public virtual int Bottom
        {
            get { return frame.Y + frame.Height; }
        }

        public virtual Point Center
        {
            get { return new Point(frame.X + frame.Width / 2, frame.Y + frame.Height / 2); }
            set { Location = new Point(value.X - frame.Width / 2, value.Y - frame.Height / 2); }
        }

        public bool IsSizeToFit
        {
            get { return sizeToFitMargin != 0 || !sizeToFitPoint.Equals(Point.Empty); }
        }

        public virtual void SizeToFit(int margin = 0)
        {
            // make sure the margin is valid
            if (margin < 0)
            {
                margin = 0;
            }

            // remove the existing margin if there is one
            int oldMargin = sizeToFitMargin;

            // compute the extents of all the subcontrols
            Point topLeft = Point.Empty;
            Point bottomRight = Point.Empty;
            foreach (FNControl control in controls)
            {
                if (control != BackgroundImageControl)
                {
                    if (control.X < topLeft.X)
                    {
                        topLeft.X = control.X;
                    }
                    if (control.Y < topLeft.Y)
                    {
                        topLeft.Y = control.Y;
                    }
                    if (control.Right > bottomRight.X)
                    {
                        bottomRight.X = control.Right;
                    }
                    if (control.Bottom > bottomRight.Y)
                    {
                        bottomRight.Y = control.Bottom;
                    }
                }
            }

            // reposition the subcontrols so they're up against the top-left control corner
            foreach (FNControl control in controls)
            {
                if (control != BackgroundImageControl)
                {
                    control.Location = new Point(control.X - topLeft.X - oldMargin + margin,
                        control.Y - topLeft.Y - oldMargin + margin);
                }
            }

            // set to size to the bounding rectangle plus the margin
            Size = new Size(bottomRight.X - topLeft.X - oldMargin + margin * 2, bottomRight.Y - topLeft.Y - oldMargin + margin * 2);

            // save the top-left point and margin for later reference
            sizeToFitPoint = topLeft;
            sizeToFitMargin = margin;
        }

        public virtual int Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        public virtual bool Visible
        {
            get { return visible; }
            set
            {
                if (value != visible)
                {
                    if (visible)
                    {
                        SetNeedsRefresh();
                    }
                    visible = value;
                    if (!visible)
                    {
                        Touching = false;
                    }
                    if (visible)
                    {
                        SetNeedsRefresh();
                    }
                    VirtualView?.RaiseVisibilityChange();
                    VisibleChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public virtual bool Enabled
        {
            get { return enabled; }
            set
            {
                if (value != enabled)
                {
                    enabled = value;
                    if (!enabled)
                    {
                        Touching = false;
                        if (HasFocus)
                        {
                            HasFocus = false;
                        }
                    }
                    foreach (FNControl control in controls)
                    {
                        control.Enabled = enabled;
                    }
                    SetNeedsRefresh();
                    VirtualView?.RaiseEnabledChange();
                }
            }
        }

        public virtual bool TouchEnabled
        {
            get { return touchEnabled; }
            set
            {
                if (value != touchEnabled)
                {
                    touchEnabled = value;
                    if (!touchEnabled)
                    {
                        Touching = false;
                    }
                    SetNeedsRefresh();
                }
            }
        }

        public virtual bool Touching
        {
            get { return touching; }
            set
            {
                bool changed = (touching != value);
                touching = value;
                if (touching)
                {
                    canvas.TouchControl = this;
                }
                else if (canvas != null && canvas.TouchControl == this)
                {
                    canvas.TouchControl = null;
                    longPressTimer?.Stop();
                }
                if (changed)
                {
                    TouchingChanged?.Invoke(this, EventArgs.Empty);
                    VirtualView?.PressedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public virtual bool CanFocus
        {
            get { return canFocus && enabled; }
            set
            {
                canFocus = value;
                if (!canFocus && HasFocus)
                {
                    HasFocus = false;
                }
            }
        }

        public virtual bool HasFocus
        {
            get { return canvas == null ? false : canvas.FocusControl == this; }
            set
            {
                if (value != HasFocus)
                {
                    if (CanFocus)
                    {
                        if (canvas != null)
                        {
                            if (value)
                            {
                                canvas.FocusControl = this;
                            }
                            else if (HasFocus)
                            {
                                canvas.FocusControl = null;
                            }
                        }
                        SetNeedsRefresh();
                    }
                    else if (defaultFocusControl != null)
                    {
                            defaultFocusControl.HasFocus = value;
                        if (canvas != null)
                        {
                            canvas.SetFocusControlForEditing(value);
                        }
                    }
                    else if (canvas != null)
                    {
                        canvas.FocusControl = null;
                    }
                }
            }
        }

        public void FireFocusChanged() { FocusChanged?.Invoke(this, EventArgs.Empty); }

        public FNControl DefaultFocusControl
        {
            get { return defaultFocusControl; }
            set
            {
                defaultFocusControl = value;
            }
        }

        public void SetDefaultFocusControl(FNControl[] controls)
        {
        }

        public void SetDefaultFocusControl(FNControlList controls)
        {
        }

        public virtual FNInputType InputTypes
        {
            get { return inputTypes; }
            set
            {
                if (value != inputTypes)
                {
                    inputTypes = value;
                    SetNeedsRefresh();
                }
            }
        }

        public virtual bool Animating
        {
            get { return canvas != null && canvas.IsControlBeingAnimated(this); }
        }

		public virtual void BeforeResize()
		{
			Resizing?.Invoke(this, EventArgs.Empty);
		}

		public virtual void AfterResize()
        {
            SetNeedsRefresh();
            Resized?.Invoke(this, EventArgs.Empty);
        }

		public virtual void BeforeMove()
		{
			Moving?.Invoke(this, EventArgs.Empty);
		}

		public virtual void AfterMove()
        {
            if (canvas != null)
            {
                canvas.IsDirty = true;
            }
            Moved?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Refresh(bool force = false)
        {
            if (needsRefresh || force)
            {
                // refresh the background rectangle
                if (background != null)
                {
                    background.Frame = new Rectangle(Point.Empty, Size);
                    background.Refresh(force);
                }
                
                // refresh the background image
                if (backgroundImage != null)
                {
                    backgroundImage.Size = Size;
                    if (backgroundImage.Insets.IsEmpty)
                    {
                        backgroundImage.Fill();
                    }
                    else
                    {
                        backgroundImage.Zoom = 1;
                    }
                    backgroundImage.Refresh(force);
                }
                
                // all done
                refreshCount++;
                needsRefresh = false;
            }
        }

        public virtual void RefreshAll(bool force = false)
        {
            if ((controls != null) && (visible || force))
            {
                // refresh the control itself
                Refresh(force);
    
                // refresh child controls
                foreach (FNControl control in controls)
                {
                    control.RefreshAll(force);
                }
    
                // refresh the background rectangle
                if (background != null)
                {
                    background.Refresh(force);
                }
    
                // refresh the background image
                if (backgroundImage != null)
                {
                    backgroundImage.Refresh(force);
                }

                // refresh columns
                foreach (FNControl control in containerInfo.LeftControls)
                {
                    control.RefreshAll(force);
                }

                // refresh columns
                foreach (FNControl control in containerInfo.RightControls)
                {
                    control.RefreshAll(force);
                }
            }
        }

        public virtual void SetNeedsRefresh()
        {
            needsRefresh = true;
            if (background != null)
            {
                background.SetNeedsRefresh();
            }
            if (backgroundImage != null)
            {
                backgroundImage.SetNeedsRefresh();
            }
            if (canvas != null && Parent != null)
            {
                FNControl parent = this;
                while (parent != null && parent != canvas.RootControl && parent.Visible)
                {
                    parent = parent.Parent;
                }
                if (parent != null && parent.Visible)
                {
                    canvas.IsDirty = true;
                }
            }
            setNeedsRefreshCount++;
        }
        
        public static int IdCount
        {
            get { return idCount; }
        }
        
        public static int RefreshCount
        {
            get { return refreshCount; }
        }

        public static int SetNeedsRefreshCount
        {
            get { return setNeedsRefreshCount; }
        }
        
        public virtual FNControl Parent
        {
            get { return parent; }
            set
            {
                parent = value;
                if ((virtualView != null) && (parent != null))
                {
                    virtualView.UpdateParent(parent);
                }
            }
        }

        public virtual void Add(FNControl control)
        {
            if (controls != null)
            {
                controls.Add(control);
                if (IsSizeToFit)
                {
                    if (control != BackgroundImageControl)
                    {
                        if (control.X < sizeToFitPoint.X)
                        {
                            sizeToFitPoint.X = control.X;
                        }
                        if (control.Y < sizeToFitPoint.Y)
                        {
                            sizeToFitPoint.Y = control.Y;
                        }
                        control.Location = new Point(control.X - sizeToFitPoint.X + sizeToFitMargin,
                            control.Y - sizeToFitPoint.Y + sizeToFitMargin);
                    }
                    SizeToFit(sizeToFitMargin);
                }
                if (virtualView != null && virtualView.IsViewGroup)
                {
                    ((IxlaRel.OpenGL.UI.Automation.FNVirtualViewGroup)virtualView).AddChild(control, -1);
                }
            }
        }

        public virtual void Insert(int index, FNControl control)
        {
            controls.Insert(index, control);
            if (IsSizeToFit)
            {
                if (control != BackgroundImageControl)
                {
                    if (control.X < sizeToFitPoint.X)
                    {
                        sizeToFitPoint.X = control.X;
                    }
                    if (control.Y < sizeToFitPoint.Y)
                    {
                        sizeToFitPoint.Y = control.Y;
                    }
                    control.Location = new Point(control.X - sizeToFitPoint.X + sizeToFitMargin,
                        control.Y - sizeToFitPoint.Y + sizeToFitMargin);
                }
                SizeToFit(sizeToFitMargin);
            }
            if (VirtualView != null && VirtualView.IsViewGroup)
            {
                ((IxlaRel.OpenGL.UI.Automation.FNVirtualViewGroup)virtualView).AddChild(control, index);
            }
        }

        public virtual bool Remove(FNControl control)
        {
            if (VirtualView != null && VirtualView.IsViewGroup && control != null)
            {
                ((IxlaRel.OpenGL.UI.Automation.FNVirtualViewGroup)VirtualView).RemoveChild(control);
            }
            var result = (controls == null) || controls.Remove(control);
            if (IsSizeToFit)
            {
                SizeToFit(sizeToFitMargin);
            }
            return result;
        }

        public virtual bool Contains(FNControl control)
        {
            if (controls != null)
            {
                foreach (FNControl child in controls)
                {
                    if (child == control || child.Contains(control))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

		public virtual FNControl HitTest(Point location, FNControl ignore = null)
		{
			if (Visible && TouchEnabled)
			{
				if (Frame.Contains(location) && controls != null)
				{
					var subLocation = new Point(location.X - Frame.X, location.Y - Frame.Y);
					for (int z = controls.Count - 1; z >= 0; z--)
					{
						if (controls[z] != ignore)
						{
							var control = controls[z].HitTest(subLocation, null);
							if (control != null)
							{
								location.X = subLocation.X;
								location.Y = subLocation.Y;
								return control;
							}
						}
					}
					return this;
				}
			}
			return null;
		}

        public virtual void Tap()
        {
            tapFired = false;
            FireTapped();
            tapFired = false;
        }

        protected virtual void FireTapped()
        {
            if (!tapFired)
            {
                tapFired = true;
                Tapped?.Invoke(this, EventArgs.Empty);
            }
        }

        public virtual void DoubleTap()
        {
            doubleTapped?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler DoubleTapped
        {
            add
            {
                doubleTapped += value;
                if (doubleTapped != null && doubleTapTimer == null)
                {
                    doubleTapTimer = new FNTimer(DoubleClickTimeMs / 1000, HandleDoubleTapTimer);
                }
            }
            remove
            {
                doubleTapped -= value;
                if (doubleTapped == null && doubleTapTimer != null)
                {
                    doubleTapTimer.Stop();
					doubleTapTimer = null;
                }
            }
        }

        private void HandleDoubleTapTimer(object sender, EventArgs e)
        {
            if (doubleTapTimer != null)
            {
                doubleTapTimer.Stop();
                FireTapped();
            }
        }

        readonly object LongPressEventLock = new object();
        public virtual void LongPress()
        {
            var handler = longPressed;
            if (handler != null)
            {
                if (!generateTapAfterLongPress)
                {
                    tapFired = true;
                }
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler LongPressed
        {
            add
            {
                // the corresponding remove should be able to be called
                // from any thread at anytime, thus need thread safety
                lock (LongPressEventLock)
                {
                    longPressed += value;
                    if (longPressed != null && longPressTimer == null)
                    {
                        longPressTimer = new FNTimer(LongPressTimeout, HandleLongPressTimer);
                    }
                }
            }
            remove
            {
                lock (LongPressEventLock)
                {
                    longPressed -= value;
                    if (longPressed == null && longPressTimer != null)
                    {
                        longPressTimer.Stop();
                        longPressTimer = null;
                    }
                }
            }
        }

        private void HandleLongPressTimer(object sender, EventArgs e)
        {
            var timer = longPressTimer;
            if (timer != null)
            {
                timer.Stop();
                if (touchDistance < DefaultMaxTouchDistance)
                {
                    LongPress();
                }
            }
        }

        public bool GenerateTapAfterLongPress
        {
            get { return generateTapAfterLongPress; }
            set { generateTapAfterLongPress = value; }
        }

        public FNGestureRecognizerList Recognizers
        {
            get { return recognizers; }
        }

        public virtual void HandleTouchInput(FNTouchInput input)
        {
			if (PassThrough)
			{
				return;
			}

            if (TouchEnabled)
            {
                FireTouchInput(input);
            }
            switch (input.Action)
            {
            case FNInputAction.Down:
                tapFired = false;
                touchDownPoint = input.Location;
                touchDistance = 0;
                if (TouchEnabled)
                {
                    Touching = true;
                    longPressTimer?.Start();
                    if (CanFocus)
                    {
                        HasFocus = true;
                    }
                    else
                    {
                        FNControl control = this;
                        while (control.Parent != null)
                        {
                            control = control.Parent;
                            if (control.CanFocus)
                            {
                                control.HasFocus = true;
                                break;
                            }
                        }
                    }
                    input.Handled = true;
                }
                break;

            case FNInputAction.Move:
                if (TouchEnabled && Touching)
                {
                    var xDistance = input.Location.X - touchDownPoint.X;
                    var yDistance = input.Location.Y - touchDownPoint.Y;
                    touchDistance = (int)Math.Sqrt(xDistance * xDistance + yDistance * yDistance);
                    input.Handled = true;
                }
                break;

            case FNInputAction.Up:
                if (TouchEnabled && Touching)
                {
                    longPressTimer?.Stop();
                    if (input.NumTouches == 1)
                    {
                        if (touchDistance < DefaultMaxTouchDistance ||
                            (canvas != null && canvas.TouchControl is FNButton))
                        {
                            if (input.Location.X >= 0 && input.Location.X < Frame.Width &&
                                input.Location.Y >= 0 && input.Location.Y < Frame.Height)
                            {
                                if (doubleTapTimer != null)
                                {
                                    if (ignoreTap)
                                    {
                                        ignoreTap = false;
                                    }
                                    else
                                    {
                                        doubleTapTimer.Start();
                                    }
                                }
                                else
                                {
                                    FireTapped();
                                }
                            }
                        }
                    }
                    input.Handled = true;
                }
                Touching = false;
                break;

            case FNInputAction.DoubleTap:
                if (doubleTapTimer != null)
                {
                    if (input.NumTouches == 1)
                    {
                        if (input.Location.X >= 0 && input.Location.X < Frame.Width &&
                            input.Location.Y >= 0 && input.Location.Y < Frame.Height)
                        {
                            ignoreTap = true;
                            doubleTapTimer.Stop();
                            DoubleTap();
                        }
                    }
                    input.Handled = true;
                }
                break;

            case FNInputAction.Cancel:
                Touching = false;
                break;
            }
        }

        public virtual void HandleMouseInput(FNMouseInput input)
        {
			if (PassThrough)
			{
				return;
			}

			FireMouseInput(input);
			if (zoomEnabled)
            {
                if (input.Action == FNInputAction.Wheel)
                {
                    Zoom += input.Delta * 0.1f / 120.0f;
                    input.Handled = true;
                }
                else if (input.Button == FNMouseButton.Right && CanPan)
                {
                    switch (input.Action)
                    {
                    case FNInputAction.Down:
                        panning = true;
                        startPan = Pan;
                        startLocation = input.Location;
                        input.Handled = true;
                        break;

                    case FNInputAction.Move:
                        if (panning)
                        {
                            var move = new Point((int)Math.Round((input.Location.X - startLocation.X) / Zoom),
                                (int)Math.Round((input.Location.Y - startLocation.Y) / Zoom));
                            Pan = new Size(startPan.Width + move.X, startPan.Height + move.Y);
                        }
                        input.Handled = true;
                        break;

                    case FNInputAction.Up:
                        if (panning)
                        {
                            var move = new Point((int)Math.Round((input.Location.X - startLocation.X) / Zoom),
                                (int)Math.Round((input.Location.Y - startLocation.Y) / Zoom));
                            Pan = new Size(startPan.Width + move.X, startPan.Height + move.Y);
                        }
                        panning = false;
                        input.Handled = true;
                        break;
                    }
                }
            }
        }

        public virtual void HandleMouseExit()
        {
        }

        public virtual void HandleMouseEnter()
        {
        }

        public virtual void HandleCharInput(FNCharInput input)
        {
            FireCharInput(input);
        }

        public virtual void HandleKeyInput(FNKeyInput input)
        {
            FireKeyInput(input);
            switch (input.Key)
            {
            case FNKeyCode.Tab:
                if ((inputTypes & FNInputType.Tab) != 0)
                {
                    if (input.Modifiers == FNKeyModifiers.None || input.Modifiers == FNKeyModifiers.Shift)
                    {
                        FNControlList controls;
                        int focusedIndex;
                        GetFocusControls(out controls, out focusedIndex);
                        if (controls.Count > 0)
                        {
                            if (input.Modifiers == FNKeyModifiers.None)
                            {
                                focusedIndex = (focusedIndex == -1) ? 0 : (focusedIndex + 1) % controls.Count;
                            }
                            else
                            {
                                focusedIndex = (focusedIndex == -1) ? controls.Count - 1 : (focusedIndex + controls.Count - 1) % controls.Count;
                            }
                            var control = controls[focusedIndex];
                            control.HasFocus = true;
                            var parent = control.Parent;
                            while (parent != null && !(parent is FNScrollArea))
                            {
                                parent = parent.Parent;
                            }
                            if (parent != null && parent is FNScrollArea)
                            {
                                ((FNScrollArea)parent).ScrollTo(control);
                            }
                            input.Handled = true;
                            return;
                        }
                    }
                }
                break;

            case FNKeyCode.Enter:
                if (input.Modifiers == FNKeyModifiers.None)
                {
                    TapEnterHandler(input);
                    return;
                }
                break;

            case FNKeyCode.Escape:
                if (input.Modifiers == FNKeyModifiers.None)
                {
                    TapEscapeHandler(input);
                }
                break;
            }
        }

        public void GetFocusControls(out FNControlList controls, out int focusedIndex)
        {
            controls = new FNControlList(null);
            focusedIndex = -1;
            var control = this;
            while (control != canvas.ModalControl && (control.InputTypes & FNInputType.Tab) == 0 && control.Parent != null)
            {
                control = control.Parent;
            }
            if ((control.InputTypes & FNInputType.Tab) != 0)
            {
                while (control != canvas.ModalControl && control.Parent != null && (control.Parent.InputTypes & FNInputType.Tab) != 0)
                {
                    control = control.Parent;
                }
                GetFocusControls(control, controls, ref focusedIndex);
            }
        }

        public virtual void GetFocusControls(FNControl control, FNControlList controls, ref int focusedIndex)
        {
            if (control != null && (control.InputTypes & FNInputType.Tab) != 0)
            {
                var modalOverlayIndex = control.Controls.Count - 1;
                while (modalOverlayIndex >= 0)
                {
                    if (control.Controls[modalOverlayIndex] is FNModalOverlay && control.Controls[modalOverlayIndex].Visible)
                    {
                        break;
                    }
                    modalOverlayIndex--;
                }
                for (int controlIndex = modalOverlayIndex + 1; controlIndex < control.Controls.Count; controlIndex++)
                {
                    var child = control.Controls[controlIndex];
                    var textInput = child as FNTextInput;
                    var settingsText = child as FNTextInputItem;
                    if (child.Enabled && child.Visible && (textInput == null || !textInput.ReadOnly) && (settingsText == null || !settingsText.ReadOnly))
                    {
                        if (child.CanFocus)
                        {
                            if (child.HasFocus)
                            {
                                focusedIndex = controls.Count;
                            }
                            controls.Add(child);
                        }
                        GetFocusControls(child, controls, ref focusedIndex);
                    }
                }
            }
        }

        public FNControlList GetInputFocusControls(out int focusedIndex)
        {
            var controls = new FNControlList(null);
            focusedIndex = -1;
            GetInputFocusControls(this, controls, ref focusedIndex, true);
            return controls;
        }

        static void GetInputFocusControls(FNControl control, FNControlList controls, ref int focusedIndex, bool down)
        {
            foreach (FNControl child in control.Controls)
            {
                var textInput = child as FNTextInput;
                var settingsText = child as FNTextInputItem;
                if (child.Enabled && child.Visible && (textInput == null || !textInput.ReadOnly) && (settingsText == null || !settingsText.ReadOnly))
                {
                    if (child.HasFocus && (textInput != null || settingsText != null))
                    {
                        focusedIndex = controls.Count;
                        controls.Add(child);
                    }
                    else if (child.CanFocus && (textInput != null || settingsText != null))
                    {
                        controls.Add(child);
                    }
                    else if (down)
                    {
                        GetInputFocusControls(child, controls, ref focusedIndex, down);
                    }
                }
            }
        }

        public FNScrollArea GetTopScrollArea()
        {
            FNScrollArea result = null;
            if (parent != null)
            {
                result = parent.GetTopScrollArea();
            }
            if (result == null && this is FNScrollArea)
            {
                result = this as FNScrollArea;
            }
            return result;
        }

        public virtual Point ControlLocation(FNControl control)
        {
            if (control != null && Contains(control))
            {
                var location = control.Location;
                control = control.Parent;
                while (control != null && control != this)
                {
                    location.X += control.X;
                    location.Y += control.Y;
                    control = control.Parent;
                }
                return location;
            }
            return Point.Empty;
        }

        protected void FireTouchInput(FNTouchInput input)
        {
            TouchInput?.Invoke(this, new InputEventArgs(input));
        }

        protected void FireMouseInput(FNMouseInput input)
        {
            MouseInput?.Invoke(this, new InputEventArgs(input));
        }

        protected void FireCharInput(FNCharInput input)
        {
            CharInput?.Invoke(this, new InputEventArgs(input));
        }

        protected void FireKeyInput(FNKeyInput input)
        {
            KeyInput?.Invoke(this, new InputEventArgs(input));
        }

        protected void TapEnterHandler(FNKeyInput input)
        {
            FNControlList controls;
            int focusedIndex;
            GetFocusControls(out controls, out focusedIndex);
            foreach (FNControl control in controls)
            {
                var button = control as FNButton;
                if (button != null && button.Enabled && button.Visible && button.EnterHandler)
                {
                    button.Tap();
                    input.Handled = true;
                    return;
                }
            }
        }

        protected void TapEscapeHandler(FNKeyInput input)
        {
            FNControlList controls;
            int focusedIndex;
            GetFocusControls(out controls, out focusedIndex);
            foreach (FNControl control in controls)
            {
                var button = control as FNButton;
                if (button != null && button.Enabled && button.Visible && button.EscapeHandler)
                {
                    button.Tap();
                    input.Handled = true;
                    return;
                }
            }
        }

        public bool TriggerEscapeHandler()
        {
            var eInput = new FNKeyInput(FNKeyCode.Escape, FNKeyModifiers.None);
            TapEscapeHandler(eInput);
            return eInput.Handled;
        }

        public void Dump(FNControl control, bool onlyVisible = false, string indent = "")
        {
            if (indent.Length == 0)
            {
                Console.WriteLine("=====================================================================");
            }
            if (!onlyVisible || control.Visible)
            {
                Console.WriteLine("{0}{1}  {2}  {3}  {4}", indent, control.Frame, control.Visible, control.Name, control.ToString());
                foreach (FNControl child in control.Controls)
                {
                    Dump(child, onlyVisible, indent + "  ");
                }
            }
        }

        private bool IsValidPan(Size panToCheck)
        {
            var maxPan = MaxPan;
            bool result = true;
            if (maxPan.Width == 0 || panToCheck.Width < -maxPan.Width || panToCheck.Width > maxPan.Width)
            {
                result = false;
            }
            else if (maxPan.Height == 0 || panToCheck.Height < -maxPan.Height || panToCheck.Height > maxPan.Height)
            {
                result = false;
            }
            return result;
        }

        public FNStackContainer Stack
        {
            get { return containerInfo.Container as FNStackContainer; }
        }

        public virtual bool UseParentClipping
        {
            get { return useParentClipping; }
            set
            {
                if (value != useParentClipping)
                {
                    useParentClipping = value;
                    SetNeedsRefresh();
                }
            }
        }

        public virtual bool PassThrough
        {
            get { return passThrough; }
            set { passThrough = value; }
        }

        public IxlaRel.OpenGL.UI.Automation.FNVirtualView VirtualView
        {
            get { return virtualView; }
            set
            {
                virtualView?.Recycle();
                virtualView = value;
            }
        }

        internal virtual System.Drawing.Rectangle BoundingRectangle
        {
            get
            {
                if (!Visible)
                    return Rectangle.Empty;
                var boundingPoint = canvas.CanvasLocation(this);
                return new Rectangle(boundingPoint.X, boundingPoint.Y, Width, Height);
            }
        }

        delegate Point GetCanvasScreenOriginDelegate();
        internal Point GetCanvasScreenOrigin()
        {
            if (canvas.InvokeRequired)
            {
                if (getCanvasScreenOrigin == null)
                {
                    getCanvasScreenOrigin = new GetCanvasScreenOriginDelegate(GetCanvasScreenOrigin);
                }
                return (Point)canvas.Invoke(getCanvasScreenOrigin, null);
            }
            return canvas.PointToScreen(canvas.Location);
        }
        private GetCanvasScreenOriginDelegate getCanvasScreenOrigin;

        public void RecalculateAllDescendantVirtualViews()
        {
            if (this.VirtualView != null)
            {
                this.VirtualView.RaiseLayoutChange();
                foreach (var child in this.Controls)
                {
                    child.RecalculateAllDescendantVirtualViews();
                }
            }
        }

        internal bool AllAncestorsVisible()
        {
            bool allVisible;
            var control = this;
            do
            {
                allVisible = control.Visible;
                control = control.Parent;
            }
            while (allVisible && control != null);
            return allVisible;
        }

        public string AutomationId
        {
            get { return automationId; }
            set 
            {
                automationId = value;
                this.VirtualView?.RaiseNameChange();
            }
        }
    }
}
