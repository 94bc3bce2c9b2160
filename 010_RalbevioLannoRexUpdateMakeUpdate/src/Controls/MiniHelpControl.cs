using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
    /// <summary>
    /// This control displays an Image with a Tooltip that shows on mouse hover.
    /// It is intended to replace the Label controls in the footer of the Update Wizard.
    /// </summary>
    [DefaultProperty("HelpText")]
    internal class MiniHelpControl : Control
    {

        //member variables
        private static readonly Image DefaultImage = Resources.AboutImage;
        /// <summary>
        /// Guards every start, stop and frame update of the animated image, since ImageAnimator
        /// raises its frame event on a worker thread while property setters run on the UI thread.
        /// </summary>
        private object mImageLock;
        /// <summary>
        /// Set from GetScaledBounds; both the preferred size and the painted image size are
        /// multiplied by it, so a 16x16 image at a factor of 1.5 becomes 24x24.
        /// </summary>
        private SizeF mScaleFactor = new SizeF(1f, 1f);
        private IContainer components;
        private ToolTip toolTip;

        //constants
        private const int MarginSize = 4;
        private const int ImageMarginSize = 2;
        private const int FadedAlpha = 100;
        /// <summary>
        /// Shared by all instances and changed in place by getAlphaMatrix, so it holds whatever
        /// alpha was last requested.
        /// </summary>
        private static ColorMatrix mAlphaMatrix;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MiniHelpControl()
        {

            //initialize
            InitializeComponent();
            mImageLock = new object();

            //configure control
            base.AutoSize = true;
            // Double buffering with AllPaintingInWmPaint keeps the per-frame invalidations of an
            // animated image from flickering, and ResizeRedraw repaints when scaling changes the
            // size.
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.BackColor = Color.Transparent;
            // The fields are set directly so the property setters, which resize and restart
            // animation, do not run before the control is set up.
            this.mShowImageInTooltip = true;
            this.mFadeImage = true;
            this.mUseDefaultImage = true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Animation must stop before disposal so ImageAnimator no longer holds the frame
                // handler, which would keep this control reachable.
                stopAnimating();
                toolTip.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Properties

        private bool mFadeImage;
        [DefaultValue(true)]
        [Category("Appearance")]
        [RefreshProperties(RefreshProperties.All)]
        public bool FadeImage
        {
            get { return mFadeImage; }
            set
            {
                mFadeImage = value;
                // A faded image does not animate; only an image shown at full strength runs its
                // frames.
                if (mFadeImage)
                    stopAnimating();
                else
                    startAnimating();
                Invalidate();
            }
        }

        private bool mUseDefaultImage;
        [DefaultValue(true)]
        [Category("Appearance")]
        [RefreshProperties(RefreshProperties.All)]
        public bool UseDefaultImage
        {
            get { return mUseDefaultImage; }
            set
            {
                mUseDefaultImage = value;
                // The custom image only animates while it is the one in use.
                stopAnimating();
                if (!mUseDefaultImage)
                    startAnimating();
                // The preferred size depends on which image is in use, so switching between the
                // default and custom image changes the control size.
                resize();
                Invalidate();
            }
        }

        private Image mImage;
        [Category("Appearance")]
        public Image Image
        {
            //used to return the default image when UseDefaultImage is true
            get
            {
                // While UseDefaultImage is true the stored custom image is kept but never
                // returned, painted or measured.
                if (mUseDefaultImage) return DefaultImage;
                return mImage;
            }

            set
            {
                // The old image's frame handler is removed before the field is replaced, otherwise
                // it could never be stopped later.
                stopAnimating();
                mImage = value;
                // A custom image assigned while the default is in use is only stored; size and
                // animation stay as they are.
                if (!mUseDefaultImage)
                {
                    resize();
                    startAnimating();
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Designer serialization hook: the custom image is only written when it is actually used
        /// and set.
        /// </summary>
        private bool ShouldSerializeImage() { return !mUseDefaultImage && mImage != null; }
        private void ResetImage() { mImage = null; }

        [DefaultValue(typeof(Color), "Transparent")]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        private string mHelpText;
        [DefaultValue(null)]
        [Category("Appearance")]
        [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        public string HelpText
        {
            get { return mHelpText; }
            set
            {
                mHelpText = value;
                // The owner-drawn tooltip needs some non-empty text to appear at all; the real
                // help text is measured and drawn in the Popup and Draw handlers.
                toolTip.SetToolTip(this, "placeholder");
            }
        }

        private bool mShowImageInTooltip;
        [DefaultValue(true)]
        [Category("Appearance")]
        public bool ShowImageInTooltip
        {
            get { return mShowImageInTooltip; }
            set { mShowImageInTooltip = value; }
        }

        /// <summary>
        /// This property will always return true and cannot be changed.
        /// </summary>
        [DefaultValue(true)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool AutoSize
        {
            get { return base.AutoSize; }
            // Setter is ignored so the size always follows the image; see SetBoundsCore.
            set { }
        }

        /// <summary>
        /// This property will always return empty string and cannot be changed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get { return base.Text; }
            set { }
        }

        /// <summary>
        /// This property cannot be changed from outside the control.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Size Size
        {
            get { return base.Size; }
            set { }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool TabStop
        {
            get { return base.TabStop; }
            set { }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new int TabIndex
        {
            get { return base.TabIndex; }
            set { }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Helper method used to stop animation when not visible. If we don't do this, 
        /// then the control will prevent the Container from ever collecting it.
        /// </summary>
        private void stopAnimating()
        {
            lock (mImageLock)
            {
                // ImageAnimator is only used for images with several frames; still images skip it.
                if (mImage != null && ImageAnimator.CanAnimate(mImage))
                {
                    ImageAnimator.StopAnimate(mImage, new EventHandler(mImage_Animated));
                }
            }
        }

        /// <summary>
        /// Helper method used to start animation.
        /// </summary>
        private void startAnimating()
        {
            lock (mImageLock)
            {
                if (mImage != null && ImageAnimator.CanAnimate(mImage))
                {
                    ImageAnimator.Animate(mImage, new EventHandler(mImage_Animated));
                }
            }
        }

        /// <summary>
        /// Event handler for Image animation method
        /// </summary>
        private void mImage_Animated(object sender, EventArgs e)
        {
            lock (mImageLock)
            {
                if (!IsDisposed)
                {
                    // Frame events arrive off the UI thread and are re-posted to it; after
                    // disposal no invoke is attempted, since the handle is gone.
                    if (this.InvokeRequired)
                    {
                        BeginInvoke(new EventHandler(mImage_Animated), sender, e);
                        return;
                    }
                }
            }

            // The lock is taken again because the first block may have returned after posting, and
            // the posted call runs this method again on the UI thread.
            lock (mImageLock)
            {
                if (mImage != null)
                {
                    ImageAnimator.UpdateFrames(mImage);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Helper method overridden for design-time support.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            Size sz = PreferredSize;
            // Width and height requested by callers or the designer are ignored and replaced by
            // the preferred size; only the specified location bits are kept.
            base.SetBoundsCore(x, y, sz.Width, sz.Height, specified & BoundsSpecified.Location);
        }

        /// <summary>
        /// Overrides the core GetPreferredSize method.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size imageSize;
            if (this.Image != null)
            {
                imageSize = this.Image.Size;
            }
            else
            {
                // Without any image the control keeps a 16x16 footprint before scaling.
                imageSize = new Size(16, 16);
            }
            return new Size((int)Math.Round(imageSize.Width * mScaleFactor.Width), (int)Math.Round(imageSize.Height * mScaleFactor.Height));
        }

        /// <summary>
        /// Override of this method to make sure the control resizes when scaling
        /// </summary>
        protected override Rectangle GetScaledBounds(Rectangle bounds, SizeF factor, BoundsSpecified specified)
        {
            // The factor is stored before resize so PreferredSize already reflects the new scale.
            mScaleFactor = factor;
            resize();
            return base.GetScaledBounds(bounds, factor, specified);
        }

        private bool mIsResizing;
        private void resize()
        {
            // Setting base.Size goes through SetBoundsCore and layout, which can lead back here;
            // the flag stops that re-entry.
            if (mIsResizing) return;
            try
            {
                mIsResizing = true;
                base.Size = PreferredSize;
            }
            finally
            {
                mIsResizing = false;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Overriden OnClick event.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            toolTip.Show(mHelpText, this);
        }

        /// <summary>
        /// Overriden OnMouseLeave event.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Clearing and resetting the tooltip makes it show again on the next hover after a
            // mouse leave or a click-triggered show; with no help text it stays cleared.
            toolTip.SetToolTip(this, null);
            if (!string.IsNullOrEmpty(mHelpText))
                toolTip.SetToolTip(this, "placeholder");
            Invalidate();
        }

        /// <summary>
        /// Overriden OnMouseEnter event.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            Invalidate();
        }

        /// <summary>
        /// Overriden OnPaint event.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {

            //pass to base
            base.OnPaint(e);

            //draw image
            if (this.Image != null)
            {
                // The image is drawn at full strength while the mouse is over the control or
                // fading is off, otherwise at reduced alpha.
                if (!mFadeImage || ClientRectangle.Contains(PointToClient(Control.MousePosition)))
                {
                    //draw normal full image
                    e.Graphics.DrawImage(Image,
                        new Rectangle(0, 0, (int)Math.Round(Image.Width * mScaleFactor.Width), (int)Math.Round(Image.Height * mScaleFactor.Height)), 0, 0, Image.Width, Image.Height,
                        GraphicsUnit.Pixel
                        );
                }
                else
                {
                    //draw image with fading
                    //configure color matrix for alpha
                    using (ImageAttributes attr = new ImageAttributes())
                    {
                        // FadedAlpha of 100 gives an alpha scale of 100 / 255, about 0.39.
                        attr.SetColorMatrix(getAlphaMatrix(FadedAlpha));
                        e.Graphics.DrawImage(Image,
                            new Rectangle(0, 0, (int)Math.Round(Image.Width * mScaleFactor.Width), (int)Math.Round(Image.Height * mScaleFactor.Height)),0,0,Image.Width,Image.Height,
                            GraphicsUnit.Pixel,
                            attr);
                    }

                }

            }

        }

        private static ColorMatrix getAlphaMatrix(int alpha)
        {
            // The alpha byte is turned into the 0-1 scale used by the matrix: 255 gives 1.0, 0
            // gives 0.
            float a = alpha / 255f;
            if (mAlphaMatrix == null)
            {
                mAlphaMatrix = new ColorMatrix(new float[][]{
                        new float[]{1,0,0,0,0},
                        new float[]{0,1,0,0,0},
                        new float[]{0,0,1,0,0},
                        new float[]{0,0,0,1,0},
                        new float[]{0,0,0,0,1}});
            }
            // Element [3,3] scales only the alpha channel; the other diagonal entries keep the
            // colour unchanged.
            mAlphaMatrix[3, 3] = a;
            return mAlphaMatrix;
        }

        #endregion

        #region Tooltip Event Handlers

        /// <summary>
        /// Event handler for the tooltip popup.  This method is used to manualy size the tool tip.
        /// </summary>
        private void toolTip_Popup(object sender, PopupEventArgs e)
        {

            //get width of image and image margin (if there is an image)
            int imageWidth;
            int imageHeight;
            int imageMargin;
            // The tooltip size must match what toolTip_Draw paints, so both use the same image and
            // margin rules.
            if (this.Image != null && this.mShowImageInTooltip)
            {
                imageWidth = this.Image.Width;
                imageMargin = ImageMarginSize;
                imageHeight = this.Image.Height;
            }
            else
            {
                imageWidth = 0;
                imageMargin = 0;
                imageHeight = 0;
            }

            //get dimensions of text (+ or - marginsize so the text has padding)
            Size suggestedSize = TextRenderer.MeasureText((mHelpText ?? string.Empty), this.Font, new Size(300, 0),
                TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);

            //manually specify the size of the tooltip
            e.ToolTipSize = new Size(suggestedSize.Width + imageWidth + (MarginSize * 2) + imageMargin,
                Math.Max(imageHeight, suggestedSize.Height) + (MarginSize * 2));

        }

        /// <summary>
        /// Event handler for when the tooltip is being drawn.
        /// </summary>
        private void toolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            e.DrawBackground();
            e.DrawBorder();

            //draw image
            int textLeft = MarginSize;
            if (this.Image != null && this.mShowImageInTooltip)
            {

                e.Graphics.DrawImage(this.Image, MarginSize, MarginSize,
                    this.Image.Width,this.Image.Height);
                // Text starts right of the image plus ImageMarginSize, the same spacing counted in
                // toolTip_Popup.
                textLeft = MarginSize + this.Image.Width + ImageMarginSize;
            }

            //draw text (+ or - marginsize so that we have padding)
            // TextFormatFlags.NoClipping is good for debugging to see if text will not fit
            TextRenderer.DrawText(e.Graphics, (mHelpText ?? string.Empty), this.Font,
                new Rectangle(textLeft, MarginSize, e.Bounds.Width - textLeft - MarginSize, e.Bounds.Height - MarginSize * 2),
                SystemColors.InfoText,SystemColors.Info,
                TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);

        }

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new Container();
            this.toolTip = new ToolTip(this.components);
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 30000;
            this.toolTip.InitialDelay = 500;
            this.toolTip.OwnerDraw = true;
            this.toolTip.ReshowDelay = 100;
            this.toolTip.ToolTipIcon = ToolTipIcon.Info;
            this.toolTip.Popup += new PopupEventHandler(this.toolTip_Popup);
            this.toolTip.Draw += new DrawToolTipEventHandler(this.toolTip_Draw);
            // 
            // MiniHelpControl
            // 
            this.Size = new Size(16, 16);
            this.ResumeLayout(false);
        }

        #endregion

    }
}
