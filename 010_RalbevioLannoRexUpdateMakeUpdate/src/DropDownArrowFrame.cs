using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms;
using System.ComponentModel;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    /// <summary>
    /// Implements a frame that hosts an inner control and draws a drop-down
    /// arrow button beside it, optionally showing a popup attached to its bounds.
    /// </summary>
    [DefaultEvent("Click")]
    internal class DropDownArrowFrame : UserControl
    {
        private static Size mButtonSize = new Size(17, 17);
        
        private Image mArrowImage;
        private bool mReverseArrow;
        private bool mIsMouseOver;
        private MouseButtons mMouseButtonsDown;
        private bool mIsEnterDown;
        private bool mIsSpaceDown;
        private bool mLastIsMouseOver;
        private bool mLastIsMouseButtonDown;
        private bool mLastIsEnterOrSpaceDown;
        private Control mInnerControl;
        private bool mAllowClick;
        private bool mDropDownEnabled;
        private PopupForm mOpenPopupForm;
        private bool mIsResizing;
        private int mSetWidth;
        private int mSetHeight;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Initializes a new instance of the <see cref="DropDownArrowFrame"/> class.
        /// </summary>
        public DropDownArrowFrame()
        {
            InitializeComponent();
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor, true);
            mDropDownEnabled = true;
            recreateImage();
        }

        /// <summary>
        /// Called by Windows Forms to dispose of the control.
        /// </summary>
        /// <param name="disposing">Set to <b>true</b> if managed resources should be discarded.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mArrowImage != null)
                    mArrowImage.Dispose();
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets or sets whether to show the arrow upside-down.
        /// </summary>
        [DefaultValue(false)]
        public bool ReverseArrow
        {
            get { return mReverseArrow; }
            set 
            {
                if (value != mReverseArrow)
                {
                    mReverseArrow = value;
                    recreateImage();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the control to display in the button.
        /// </summary>
        [DefaultValue(null)]
        public Control InnerControl
        {
            get { return mInnerControl; }
            set
            {
                if (value == mInnerControl)
                    return;

                if (mInnerControl != null)
                    unhookInnerControl();
                // All child controls are removed, not just the previous inner control, so the
                // frame only ever hosts one child.
                Controls.Clear();

                mInnerControl = value;

                if (mInnerControl != null)
                {
                    Controls.Add(mInnerControl);
                    hookInnerControl();
                }

                if (AutoSize)
                    resize();
            }
        }

        /// <summary>
        /// Gets or sets whether the dropdown is enabled.
        /// </summary>
        [DefaultValue(true)]
        public bool DropDownEnabled
        {
            get { return mDropDownEnabled; }
            set 
            {
                if (value == mDropDownEnabled)
                    return;

                mDropDownEnabled = value;
                recreateImage();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets whether the popup (if any) is currently showing.
        /// </summary>
        public bool IsShowingPopup
        {
            get { return mOpenPopupForm != null; }
        }

        #region UserControl

        /// <summary>
        /// Gets or sets whether to automatically resize the control to fit its content.
        /// </summary>
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        public override bool AutoSize
        {
            get { return base.AutoSize; }
            set 
            {
                base.AutoSize = value;
                resize();
            }
        }

        /// <summary>
        /// Gets whether the mouse is currently over the arrow button.
        /// </summary>
        private bool IsMouseOver
        {
            // The stored flag alone can be stale after a popup or capture change, so the live
            // cursor position is checked as well.
            get { return mIsMouseOver && checkMouseOver(PointToClient(Cursor.Position)); }
        }

        /// <summary>
        /// Raises the <see cref="UserControl.EnabledChanged"/> event.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
		{
            base.OnEnabledChanged(e);
            recreateImage();
            Invalidate();
		}

        #endregion

        /// <summary>
        /// Returns the rectangle of the button.
        /// </summary>
        private Rectangle ButtonRect
        {
            get
            {
                if (mButtonSize.Height != 0)
                    return new Rectangle(ClientSize.Width - mButtonSize.Width, ClientSize.Height - mButtonSize.Height, mButtonSize.Width, mButtonSize.Height);
                else
                    return new Rectangle(ClientSize.Width - mButtonSize.Width, 0, mButtonSize.Width, ClientSize.Height);
            }
        }

        /// <summary>
        /// Returns the area above the button.
        /// </summary>
        private Rectangle BlankRect
        {
            // This is the strip above the button; clicks here count as outside the button, so only
            // the bottom-right square reacts.
            get { return new Rectangle(ClientSize.Width - mButtonSize.Width, 0, mButtonSize.Width, ClientSize.Height - mButtonSize.Height); }
        }

        /// <summary>
        /// Shows the specified popup attached to this control's bounds.
        /// </summary>
        /// <param name="popup">The popup to display.</param>
        public void ShowPopup(PopupForm popup)
        {
            if (popup == null)
                throw new ArgumentNullException("popup");
            // Only one popup is tracked at a time; a second request while one is open is ignored.
            if (IsShowingPopup)
                return;

            mOpenPopupForm = popup;
            popup.PopupClosed += new EventHandler<PopupClosedEventArgs>(popup_PopupClosed);
            // The popup is anchored to this control's whole screen bounds, not just the button.
            popup.ShowPopup(FindForm(), RectangleToScreen(new Rectangle(Point.Empty, this.Size)));
            Invalidate();
        }

        /// <summary>
        /// Resizes this control to take up all available space.
        /// </summary>
        private void resize()
        {
            // Guards against recursion, since setting Size calls SetBoundsCore, which calls back
            // into resize when auto-sizing.
            if (mIsResizing)
                return;
            try
            {
                mIsResizing = true;
                if (AutoSize)
                {
                    // Setting Size re-enters SetBoundsCore, which would overwrite the remembered
                    // requested size with the preferred size; saving and restoring keeps the
                    // user-requested size for when AutoSize is switched off.
                    int width = mSetWidth;
                    int height = mSetHeight;
                    Size = PreferredSize;
                    mSetWidth = width;
                    mSetHeight = height;
                }
                else
                    Size = new Size(mSetWidth, mSetHeight);
            }
            finally
            {
                mIsResizing = false;
            }
        }
        
        /// <summary>
        /// Called after a popup (if any) is closed.
        /// </summary>
        private void popup_PopupClosed(object sender, PopupClosedEventArgs e)
        {
            // The handler is removed before the reference is cleared so the popup no longer calls
            // back into this frame.
            this.mOpenPopupForm.PopupClosed -= new EventHandler<PopupClosedEventArgs>(popup_PopupClosed);
            mOpenPopupForm = null;
        }

        /// <summary>
        /// Hooks the <see cref="mInnerControl"/>.
        /// </summary>
        private void hookInnerControl()
        {
            // Fill docking, together with the 17-pixel right padding from InitializeComponent,
            // keeps the inner control clear of the button column.
            mInnerControl.Dock = DockStyle.Fill;
            mInnerControl.GotFocus += new EventHandler(mInnerControl_GotFocus);
            mInnerControl.LostFocus += new EventHandler(mInnerControl_LostFocus);
            mInnerControl.MouseDown += new MouseEventHandler(mInnerControl_MouseDown);
            mInnerControl.MouseUp += new MouseEventHandler(mInnerControl_MouseUp);
            mInnerControl.MouseEnter += new EventHandler(mInnerControl_MouseEnter);
            mInnerControl.MouseLeave += new EventHandler(mInnerControl_MouseLeave);
            mInnerControl.MouseMove += new MouseEventHandler(mInnerControl_MouseMove);
            mInnerControl.KeyDown += new KeyEventHandler(mInnerControl_KeyDown);
            mInnerControl.KeyUp += new KeyEventHandler(mInnerControl_KeyUp);
        }
        
        /// <summary>
        /// Unhooks the <see cref="mInnerControl"/>.
        /// </summary>
        private void unhookInnerControl()
        {
            mInnerControl.Dock = DockStyle.None;
            // The detached control is handed to this frame's parent before its handlers are
            // removed, so it leaves this frame.
            mInnerControl.Parent = Parent;
            mInnerControl.GotFocus -= new EventHandler(mInnerControl_GotFocus);
            mInnerControl.LostFocus -= new EventHandler(mInnerControl_LostFocus);
            mInnerControl.MouseDown -= new MouseEventHandler(mInnerControl_MouseDown);
            mInnerControl.MouseUp -= new MouseEventHandler(mInnerControl_MouseUp);
            mInnerControl.MouseEnter -= new EventHandler(mInnerControl_MouseEnter);
            mInnerControl.MouseLeave -= new EventHandler(mInnerControl_MouseLeave);
            mInnerControl.MouseMove -= new MouseEventHandler(mInnerControl_MouseMove);
            mInnerControl.KeyDown -= new KeyEventHandler(mInnerControl_KeyDown);
            mInnerControl.KeyUp -= new KeyEventHandler(mInnerControl_KeyUp);
        }

        /// <summary>
        /// Recreates the arrow image.
        /// </summary>
        private void recreateImage()
        {
            if (mArrowImage != null)
                mArrowImage.Dispose();
            // The source bitmap is disposed after copying, so the kept image is a separate bitmap
            // that this control owns.
            using (Bitmap sourceBitmap = Properties.Resources.TinyDownArrow)
            {
                mArrowImage = new Bitmap(sourceBitmap.Width, sourceBitmap.Height);
                using (Graphics graphics = Graphics.FromImage(mArrowImage))
                using (ImageAttributes remapImageAttributes = new ImageAttributes())
                {
                    ColorMap colorMap = new ColorMap();
                    // Only pure black pixels are recoloured; other colours in the resource are
                    // drawn unchanged.
                    colorMap.OldColor = Color.Black;
                    
                    if (Enabled && mDropDownEnabled)
                        colorMap.NewColor = SystemColors.ControlText;
                    else
                        colorMap.NewColor = SystemColors.GrayText;

                    remapImageAttributes.SetRemapTable(new ColorMap[] { colorMap }, ColorAdjustType.Bitmap);

                    graphics.DrawImage
                    (
                        sourceBitmap, 
                        new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), 
                        0,
                        0,
                        sourceBitmap.Width, 
                        sourceBitmap.Height, 
                        GraphicsUnit.Pixel, 
                        remapImageAttributes
                    );
                }

                if (mReverseArrow)
                    mArrowImage.RotateFlip(RotateFlipType.Rotate180FlipX);
            }           
        }

        /// <summary>
        /// Also raises the Click event.
        /// </summary>
        private void raiseClick()
        {
            // OnClick ignores calls unless mAllowClick is set, so only mouse-up or key-up on the
            // button can raise Click; plain control clicks are suppressed.
            try
            {
                mAllowClick = true;
                OnClick(EventArgs.Empty);
            }
            finally
            {
                mAllowClick = false;
            }
        }

        /// <summary>
        /// Raises the <see cref="Control.Click"/> event if <see cref="DropDownEnabled"/> is true.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            // Key-down state is cleared on every click attempt so the pushed look does not stick.
            mIsEnterDown = mIsSpaceDown = false;
            if (mAllowClick && mDropDownEnabled && Enabled)
                base.OnClick(e);
        }

        /// <summary>
        /// Raises the <see cref="Control.SystemColorsChanged"/> event.
        /// </summary>
        protected override void OnSystemColorsChanged(EventArgs e)
        {
            base.OnSystemColorsChanged(e);
            recreateImage();
        }

        /// <summary>
        /// Retrieves the size of a rectangular area into which a control can be fitted.
        /// </summary>
        /// <param name="proposedSize">The custom-sized area for the control.</param>
        /// <returns>The button size widened by the inner control's width.</returns>
        public override Size GetPreferredSize(Size proposedSize)
        {
            // The button rectangle depends on the current client size, so the preferred size
            // includes that height unless the button size is fixed.
            Size size = ButtonRect.Size;
            if (InnerControl != null)
            {
                // Example: a 60x20 inner control with a 17x17 button gives a preferred size of
                // 77x20.
                size.Width += InnerControl.Width;
                size.Height = Math.Max(size.Height, InnerControl.Height);
            }
            return size;
        }

        /// <summary>
        /// Records the requested size and applies the bounds, resizing to fit when auto-sizing.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // The requested width and height are remembered even while auto-sizing, so turning
            // AutoSize off can return to them.
            if ((specified & BoundsSpecified.Width) == BoundsSpecified.Width)
                this.mSetWidth = width;
            if ((specified & BoundsSpecified.Height) == BoundsSpecified.Height)
                this.mSetHeight = height;

            // While resize is running, the bounds pass straight through; otherwise the auto-size
            // path would recurse.
            if (!AutoSize || mIsResizing)
                base.SetBoundsCore(x, y, width, height, specified);
            else
            {
                resize();
                // Only the location is taken from the caller; the size stays as resize computed
                // it.
                base.SetBoundsCore(x, y, Width, Height, specified & BoundsSpecified.Location);
            }
        }

        /// <summary>
        /// Raises the <see cref="Control.Paint"/> event.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle buttonRect = ButtonRect;

            bool mouseOver = IsMouseOver;
            bool mouseDown = mMouseButtonsDown != MouseButtons.None;
            bool keyboardDown = mIsEnterDown || mIsSpaceDown;
            
            // With the drop-down disabled, no button face is drawn, only the greyed arrow.
            if (Enabled && mDropDownEnabled)
            {
                if (mouseOver)
                {
                    if (mouseDown || keyboardDown)
                        drawButton(e.Graphics, buttonRect, ButtonState.Pushed, true);
                    else
                        drawButton(e.Graphics, buttonRect, ButtonState.Normal, true);
                }
                else if (keyboardDown)
                    drawButton(e.Graphics, buttonRect, ButtonState.Pushed, true);
                else if (mouseDown)
                    drawButton(e.Graphics, buttonRect, ButtonState.Normal, false);
            }

            // Centred in the button, nudged one pixel down; integer division rounds odd leftovers
            // toward the top-left.
            e.Graphics.DrawImageUnscaled(mArrowImage, buttonRect.X + (buttonRect.Width - mArrowImage.Width) / 2, buttonRect.Y + (buttonRect.Height - mArrowImage.Height) / 2 + 1);

            if (mDropDownEnabled && Enabled)
            {
                if (this.Focused || (mInnerControl != null && mInnerControl.Focused))
                {
                    // The focus rectangle is drawn 3 pixels inside the button edge and also
                    // appears when the inner control holds focus.
                    buttonRect.Inflate(-3, -3);
                    ControlPaint.DrawFocusRectangle(e.Graphics, buttonRect);
                }
            }

            // Saved so checkRepaint only invalidates when the visible state actually changes.
            mLastIsMouseOver = mouseOver;
            mLastIsMouseButtonDown = mouseDown;
            mLastIsEnterOrSpaceDown = keyboardDown;
        }

        /// <summary>
        /// Helper method to draw the button.
        /// </summary>
        private static void drawButton(Graphics graphics, Rectangle buttonRect, ButtonState buttonState, bool hot)
        {
            if (VisualStyleInformation.IsEnabledByUser)
            {
                VisualStyleElement element;
                if (buttonState == ButtonState.Normal)
                {
                    if (hot)
                        element = VisualStyleElement.Button.PushButton.Hot;
                    else
                        element = VisualStyleElement.Button.PushButton.Normal;
                }
                else
                    element = VisualStyleElement.Button.PushButton.Pressed;
                // Some themes lack the element, and creating a renderer can still throw; either
                // way it falls back to classic drawing.
                if (VisualStyleRenderer.IsElementDefined(element))
                {
                    VisualStyleRenderer renderer = null;
                    try
                    {
                        if (VisualStyleRenderer.IsElementDefined(element))
                            renderer = new VisualStyleRenderer(element);
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    if (renderer != null)
                    {
                        renderer.DrawBackground(graphics, buttonRect);
                        return;
                    }
                }
            }
            ControlPaint.DrawButton(graphics, buttonRect, buttonState);
        }
        
        /// <summary>
        /// Raises the <see cref="Control.Enter"/> event.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            Invalidate();
        }
        
        /// <summary>
        /// Raises the <see cref="Control.Leave"/> event.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            Invalidate();
        }

        /// <summary>
        /// Raises the <see cref="Control.KeyDown"/> event.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Return)
            {
                mIsEnterDown = true;
                checkRepaint();
            }
            else if (e.KeyCode == Keys.Space)
            {
                mIsSpaceDown = true;
                checkRepaint();
            }           
        }

        /// <summary>
        /// Raises the <see cref="Control.KeyUp"/> event.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.KeyCode == Keys.Return)
            {
                bool lastState = mIsEnterDown;
                mIsEnterDown = false;
                checkRepaint();
                // Click fires only if this control also saw the matching key-down, so a key
                // released after focus arrives does not click.
                if (lastState)
                    raiseClick();
            }
            else if (e.KeyCode == Keys.Space)
            {
                bool lastState = mIsSpaceDown;
                mIsSpaceDown = false;
                checkRepaint();
                if (lastState)
                    raiseClick();
            }
        }

        /// <summary>
        /// Raises the <see cref="Control.MouseDown"/> event.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
		{
            base.OnMouseDown(e);
            // A mouse press while a popup is open only closes it and is not counted as a button
            // press.
            if (IsShowingPopup)
            {
                mOpenPopupForm.Close();
                return;
            }
            if ((e.Button == MouseButtons.Left) && IsMouseOver)
            {
                mMouseButtonsDown |= e.Button;
                checkRepaint();
            }
		}

        /// <summary>
        /// Raises the <see cref="Control.MouseUp"/> event.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
		{
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                // A click needs both the press and the release over the button; pressing elsewhere
                // and releasing over it raises nothing.
                bool lastState = (mMouseButtonsDown & MouseButtons.Left) == MouseButtons.Left;
                mMouseButtonsDown &= ~e.Button;
                mIsMouseOver = checkMouseOver(new Point(e.X, e.Y));
                checkRepaint();
                if (mIsMouseOver && lastState)
                    raiseClick();
            }
		}
        
        /// <summary>
        /// Raises the <see cref="Control.MouseLeave"/> event.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
		{
            base.OnMouseLeave(e);
            mIsMouseOver = false;
            checkRepaint();
		}
        
        /// <summary>
        /// Raises the <see cref="Control.MouseMove"/> event.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
		{
            base.OnMouseMove(e);
            bool mouseOver = checkMouseOver(new Point(e.X, e.Y));
            if (mouseOver != mIsMouseOver)
            {
                mIsMouseOver = mouseOver;
                checkRepaint();
            }
        }

        /// <summary>
        /// Handles <see cref="mInnerControl"/>'s <see cref="Control.MouseUp"/> event.
        /// </summary>
        private void mInnerControl_MouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUp(e);
        }

        /// <summary>
        /// Handles <see cref="mInnerControl"/>'s <see cref="Control.MouseDown"/> event.
        /// </summary>
        private void mInnerControl_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        /// <summary>
        /// Handles <see cref="mInnerControl"/>'s <see cref="Control.KeyDown"/> event.
        /// </summary>
        private void mInnerControl_KeyDown(object sender, KeyEventArgs e)
        {
            OnKeyDown(e);
        }
        
        /// <summary>
        /// Handles <see cref="mInnerControl"/>'s <see cref="Control.KeyUp"/> event.
        /// </summary>
        private void mInnerControl_KeyUp(object sender, KeyEventArgs e)
        {
            OnKeyUp(e);
        }
        
        /// <summary>
        /// Handles <see cref="mInnerControl"/>'s <see cref="Control.MouseEnter"/> event.
        /// </summary>
        private void mInnerControl_MouseEnter(object sender, EventArgs e)
        {
            OnMouseEnter(e);
        }
        
        /// <summary>
        /// Handles <see cref="mInnerControl"/>'s <see cref="Control.MouseLeave"/> event.
        /// </summary>
        private void mInnerControl_MouseLeave(object sender, EventArgs e)
        {
            OnMouseLeave(e);
        }
        
        /// <summary>
        /// Handles <see cref="mInnerControl"/>'s <see cref="Control.MouseMove"/> event.
        /// </summary>
        private void mInnerControl_MouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(e);
        }

        /// <summary>
        /// Handles <see cref="mInnerControl"/>'s <see cref="Control.LostFocus"/> event.
        /// </summary>
        private void mInnerControl_LostFocus(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// Handles <see cref="mInnerControl"/>'s <see cref="Control.GotFocus"/> event.
        /// </summary>
        private void mInnerControl_GotFocus(object sender, EventArgs e)
        {
            Invalidate();
        }
        
        /// <summary>
        /// Returns whether the mouse is over the arrow button.
        /// </summary>
        private bool checkMouseOver(Point point)
        {
            bool mouseOver = ClientRectangle.Contains(point);
            if (mouseOver && mButtonSize.Height != 0)
            {
                if (BlankRect.Contains(point))
                    mouseOver = false;
            }
            return mouseOver;
        }
        
        /// <summary>
        /// Invalidates the control if the hover or pressed state has changed
        /// since the last paint.
        /// </summary>
        private void checkRepaint()
        {
            if 
            (
                IsMouseOver != mLastIsMouseOver ||
                (MouseButtons.None != mMouseButtonsDown) != mLastIsMouseButtonDown ||
                (mIsEnterDown || mIsSpaceDown) != mLastIsEnterOrSpaceDown
            )
            {
                Invalidate();
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DropDownArrowFrame
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "DropDownArrowFrame";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 17, 0);
            this.Size = new System.Drawing.Size(80, 64);
            this.ResumeLayout(false);

        }
    }
}
