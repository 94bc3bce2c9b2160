/*
 * Renders a list box whose rows are owner-drawn into an off-screen bitmap and then copied to the
 * screen. Each row can get a rounded, translucent gradient highlight when selected or hovered, a
 * border chosen by focus, selection and hover, and a separator below it. Subclasses paint row
 * content by overriding DrawItemCore, which receives bounds inset by a DPI-scaled corner padding
 * that SetCoreItemHeight adds to the row height. The path, brushes and pens are cached per row
 * size and discarded together by updateKnownBounds when that size changes, the system colors
 * change or the control is disposed. LockSelection and UnlockSelection freeze a snapshot of the
 * selection: while locked, selection changes are undone, drawing uses the snapshot and hover
 * tracking stops.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;


namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    /// <summary>
    /// OnDrawItem is sealed, so the only painting hook left to subclasses is DrawItemCore, and
    /// ItemHeight can't be assigned directly.
    /// </summary>
    internal class GradientSelectionListBox : ListBox
    {
        // Constants
        private const float CornerRadius = 5;

        // Alpha amounts
        private const float GradientMiddleFactor = 0.3f;

        /// <summary>
        /// Alpha values, out of 255 for Color.FromArgb, for the top, middle and bottom stops of the
        /// selected gradient over SystemColors.Highlight; the middle stop sits at
        /// GradientMiddleFactor, 30% of the way down the row.
        /// </summary>
        private const int SelectedGradientTopAmount = 32;

        private const int SelectedGradientMiddleAmount = 8;

        private const int SelectedGradientBottomAmount = 88;

        /// <summary>
        /// The same three alpha stops for the hover gradient, much fainter than the selected ones.
        /// </summary>
        private const int HoverGradientTopAmount = 8;

        private const int HoverGradientMiddleAmount = 2;

        private const int HoverGradientBottomAmount = 22;

        /// <summary>
        /// Amounts passed to GraphicsUtility.CombineColors with BackColor and
        /// SystemColors.Highlight for the focused border, the selected border while the control
        /// lacks focus, and the hover border.
        /// </summary>
        private const int SelectedBorderAmount = 255;

        private const int SelectedUnfocusedBorderAmount = 128;

        private const int HoverBorderAmount = 40;

        /// <summary>
        /// Amount for the separator line below each row, mixed the same way.
        /// </summary>
        private const int LineAmount = 120;


        /// <summary>
        /// Makes getPath build a rounded outline instead of a plain rectangle; the constructor sets
        /// it to true.
        /// </summary>
        private bool mRounded;


        // Specific fill brushes

        private Rectangle mKnownBounds;

        /// <summary>
        /// This path and the brushes and pens below all belong to the row size in mKnownBounds;
        /// each is created lazily by its get method and all are disposed together by
        /// updateKnownBounds.
        /// </summary>
        private GraphicsPath mKnownPath;

        private Brush mKnownSelectedBackgroundBrush;

        private Brush mKnownHoverBackgroundBrush;

        private Pen mKnownSelectedBorderPen;

        private Pen mKnownSelectedUnfocusedBorderPen;

        private Pen mKnownHoverBorderPen;

        private Pen mKnownLinePen;

        /// <summary>
        /// Client size at the previous WM_ERASEBKGND; (-1, -1) until the first erase, which makes
        /// eraseBackground fill the whole client area once and lets it detect newly exposed width
        /// afterwards.
        /// </summary>
        private Size mSizeWhenLastErased;

        /// <summary>
        /// Row under the mouse, or -1 for none; kept current by updateMouseOverIndex and compared
        /// in drawItem to choose the hover fill and border.
        /// </summary>
        private int mMouseOverIndex;

        // State

        private List<int> mLockedSelection;

        /// <summary>
        /// SelectedIndex captured by the outermost LockSelection call; while locked, drawItem
        /// treats only this row as focused.
        /// </summary>
        private int mLockedSelectionSelectedIndex;

        /// <summary>
        /// Nesting count of LockSelection calls; the snapshot is taken when it goes from 0 to 1 and
        /// dropped when it returns to 0.
        /// </summary>
        private int mLockedSelectionCount;

        /// <summary>
        /// True while OnSelectedIndexChanged is putting the snapshot back, so the change events
        /// raised by its own SelectedIndices edits are ignored instead of handled recursively.
        /// </summary>
        private bool mUpdatingLockedSelection;


        /// <summary>
        /// ResizeRedraw repaints the whole control on every resize, and OwnerDrawFixed routes
        /// painting of each row through OnDrawItem with one shared ItemHeight.
        /// </summary>
        public GradientSelectionListBox() : base()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);

            DrawMode = DrawMode.OwnerDrawFixed;
            // The size (-1, -1) can never equal a cached row size, because drawItem stops before
            // caching any row 1 pixel or less in either dimension.
            mKnownBounds = new Rectangle(0, 0, -1, -1);

            mMouseOverIndex = -1;


            mRounded = true;

            mSizeWhenLastErased = new Size(-1, -1);
        }




        /// <summary>
        /// Only the outermost call records the selection, so nested calls keep the first snapshot;
        /// each call must be matched by UnlockSelection.
        /// </summary>
        public void LockSelection()
        {
            mLockedSelectionCount++;
            if (mLockedSelectionCount == 1)
            {
                // Capture a list of the locked selected indexes
                // This is important so that we can override OnSelectedIndexChanged to mutate
                // the current selection (e.g. when you mouse down on an item that is not already selected)
                // and restore the selection when you release the mouse.
                mLockedSelection = new List<int>(SelectedIndices.Count);
                foreach (int index in SelectedIndices)
                {
                    mLockedSelection.Add(index);
                }

                mLockedSelectionSelectedIndex = SelectedIndex;
            }
        }


        /// <summary>
        /// Calls made when the count is already 0 do nothing. Releasing the last lock clears the
        /// snapshot and repaints at once, because rows were drawn from the snapshot and may not
        /// match the real selection.
        /// </summary>
        public void UnlockSelection()
        {
            if (mLockedSelectionCount > 0)
            {
                mLockedSelectionCount--;
                if (mLockedSelectionCount == 0)
                {
                    mLockedSelection = null;

                    // Now that the selection is unlocked, redraw ourselves so that the newly unselected items don't look wrong until we redraw
                    Refresh();
                }
            }
        }


        /// <summary>
        /// The sentinel bounds differ from any cached row size, so updateKnownBounds disposes every
        /// cached path, brush and pen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose all the brushes
                updateKnownBounds(new Rectangle(0, 0, -1, -1));
            }

            base.Dispose(disposing);
        }

        // The item height can only be set through SetCoreItemHeight.
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override int ItemHeight
        {
            get
            {
                return base.ItemHeight;
            }
            set
            {
                // Throwing here makes callers use SetCoreItemHeight, so the corner padding is
                // always part of the real row height.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Inverse of SetCoreItemHeight: subtracts the DPI-scaled corner padding. At 144 DPI the
        /// padding is ceil(5 × 144 / 96) = ceil(7.5) = 8, so an ItemHeight of 40 gives a core
        /// height of 32.
        /// </summary>
        internal int GetCoreItemHeight(Graphics g)
        {
            return base.ItemHeight - (int)Math.Ceiling(CornerRadius * g.DpiY / 96);
        }


        /// <summary>
        /// Adds the corner padding, scaled by the vertical DPI of a Graphics created from the
        /// control, to the requested content height; at 96 DPI a value of 20 becomes an ItemHeight
        /// of 25.
        /// </summary>
        public void SetCoreItemHeight(int value)
        {
            using (Graphics g = this.CreateGraphics())
            {
                base.ItemHeight = value + (int)Math.Ceiling(CornerRadius * g.DpiY / 96);
            }
        }

        /// <summary>
        /// Draw just the content of the core, not including highlights on it.
        /// </summary>
        /// <param name="g">The graphics with which to paint.</param>
        /// <param name="bounds">The inner bounds of the item, inset by the corner padding.</param>
        /// <param name="outerBounds">
        /// The outer bounds, exactly the width of the item, exactly the height of the row of this index.
        /// </param>
        /// <param name="foreColor">This.ForeColor or HighlightText.</param>
        /// <param name="backColor">This.BackColor or Highlight.</param>
        /// <param name="state">The draw state of the item.</param>
        /// <param name="index">The index of the item.</param>
        protected virtual void DrawItemCore(
            Graphics g,
            Rectangle bounds,
            Rectangle outerBounds,
            Color foreColor,
            Color backColor,
            DrawItemState state,
            int index)
        {
        }


        /// <summary>
        /// The cached brushes and pens bake in SystemColors and the high-contrast choice, so the
        /// sentinel bounds are passed to discard them.
        /// </summary>
        protected override void OnSystemColorsChanged(EventArgs e)
        {
            base.OnSystemColorsChanged(e);

            // Dispose all the brushes (they'll be re-sized and regenerated next time they are needed)
            updateKnownBounds(new Rectangle(0, 0, -1, -1));
        }


        /// <summary>
        /// -1 clears the hover highlight when the pointer leaves the control.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // Update Mouse Over
            updateMouseOverIndex(-1);
        }


        /// <summary>
        /// IndexFromPoint maps the pointer to a row; updateMouseOverIndex repaints only when that
        /// row differs from the current one.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Update Mouse Over
            updateMouseOverIndex(IndexFromPoint(e.X, e.Y));
        }


        /// <summary>
        /// Handles WM_ERASEBKGND, whose wParam is the device context to paint; a nonzero result
        /// tells Windows the background is already erased, so the default handler is not run for
        /// this message.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_ERASEBKGND = 0x0014;

            if (m.Msg == WM_ERASEBKGND)
            {
                // Erase the background ourselves
                eraseBackground(m.WParam);

                // Report the background as erased
                m.Result = new IntPtr(1);
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Fills with BackColor the client area below the visible rows, plus the strip exposed when
        /// the control has grown wider since the last erase; the rows themselves are left to
        /// OnDrawItem.
        /// </summary>
        private void eraseBackground(IntPtr hdc)
        {
            // Starts from the whole client area; on the first erase, or with no items, it stays
            // whole.
            Rectangle bounds = ClientRectangle;

            // Skip the area covered by the visible items
            if (Items.Count > 0 && mSizeWhenLastErased != new Size(-1, -1))
            {
                int croppedBottomAmount;

                // With IntegralHeight the rows are counted at ItemHeight each from TopIndex down:
                // 10 items, TopIndex 3 and ItemHeight 20 crop 140 pixels, so filling starts at y =
                // 140.
                if (this.IntegralHeight)
                {
                    // Count the number of items that can display
                    croppedBottomAmount = ItemHeight * (Items.Count - TopIndex);
                }
                else
                {
                    // Add up all the item heights until we bottomed out
                    croppedBottomAmount = 0;
                    // Otherwise the actual rectangle heights of rows TopIndex through the last
                    // item are summed.
                    for (int index = Items.Count, i = TopIndex; i < index; i++)
                    {
                        croppedBottomAmount += GetItemRectangle(i).Height;
                    }
                }

                // If the rows reach past the bottom of the client area the height becomes zero or
                // negative and the fill below is skipped.
                bounds.Height -= croppedBottomAmount;
                bounds.Y += croppedBottomAmount;
            }


            // Erase the background of the client bounds
            Graphics g = null;
            SolidBrush brush = null;
            try
            {
                // The Graphics and brush are created only if some fill is needed, and the finally
                // block releases whichever were made.
                if (bounds.Width > 0 && bounds.Height > 0)
                {
                    g = Graphics.FromHdc(hdc);
                    brush = new SolidBrush(BackColor);
                    g.FillRectangle(brush, bounds);
                }

                Size clientSize = ClientSize;
                // Only growth in width is handled: an old width of 150 and a new width of 200 fill
                // a strip 50 pixels wide from x = 150, over the full height, rows included. An old
                // width of -1 means no earlier erase.
                if (mSizeWhenLastErased.Width >= 0 && mSizeWhenLastErased.Width < clientSize.Width)
                {
                    // Erase the width difference
                    int extraErasing = clientSize.Width - mSizeWhenLastErased.Width;

                    if (g == null)
                    {
                        g = Graphics.FromHdc(hdc);
                        brush = new SolidBrush(BackColor);
                    }

                    g.FillRectangle(brush, new Rectangle(clientSize.Width - extraErasing, 0, extraErasing, clientSize.Height));
                }

                // Recorded on every erase, whether or not anything was filled, so the next erase
                // compares against this size.
                mSizeWhenLastErased = clientSize;
            }
            finally
            {
                if (g != null)
                {
                    g.Dispose();
                }

                if (brush != null)
                {
                    brush.Dispose();
                }
            }
        }

        // Draw the item into a backing bitmap, then copy it to the screen.
        protected sealed override void OnDrawItem(DrawItemEventArgs e)
        {
            // Skips indices outside Items, such as -1, and rows of zero size, since a Bitmap needs
            // a positive width and height.
            if (e.Index >= 0 && e.Index < Items.Count && e.Bounds.Width > 0 && e.Bounds.Height > 0)
            {
                int width = e.Bounds.Width;
                Rectangle bounds = e.Bounds;

                // The bitmap starts with transparent pixels, which is why drawItem fills BackColor
                // before anything else.
                using (Bitmap backingStore = new Bitmap(width, bounds.Height, PixelFormat.Format32bppPArgb))
                {
                    using (Graphics g = Graphics.FromImage(backingStore))
                    {
                        // The row is drawn at the bitmap origin, so every row of the same size
                        // yields identical bounds and shares the cached path, brushes and pens.
                        drawItem(g, e.Index, new Rectangle(Point.Empty, e.Bounds.Size), e.State);
                    }

                    e.Graphics.DrawImageUnscaled(backingStore, e.Bounds.Location);
                }
            }
        }

        /// <summary>
        /// Paints one row in layers: BackColor fill, content, highlight, border and separator.
        /// Selection and focus come from the draw state normally but from the locked snapshot while
        /// locked, so rows keep their look while the real selection is being changed underneath.
        /// </summary>
        private void drawItem(Graphics g, int index, Rectangle bounds, DrawItemState state)
        {
            if (index < 0 || index >= Items.Count)
            {
                return;
            }
            bool selected;
            bool focused;
            if (mLockedSelection == null)
            {
                selected = (state & DrawItemState.Selected) == DrawItemState.Selected;
                focused = (state & DrawItemState.Focus) == DrawItemState.Focus;
            }
            else
            {
                selected = mLockedSelection.Contains(index);
                focused = (mLockedSelectionSelectedIndex == index);
            }

            // Rows 1 pixel or less in either dimension are left with only the BackColor fill,
            // before the cache is touched.
            if (bounds.Width <= 1 || bounds.Height <= 1)
            {
                return;
            }

            Brush brush;
            GraphicsPath path;

            using (brush = new SolidBrush(BackColor))
            {
                g.FillRectangle(brush, bounds);
            }
            // The cache is rebuilt only when this row's size differs from the last row drawn.
            updateKnownBounds(bounds);
            path = getPath(g);

            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
            g.SmoothingMode = SmoothingMode.HighQuality;

            // Item content
            g.SetClip(bounds);

            // Normally content is drawn under the highlight, which is translucent so the content
            // shows through.
            if (SystemInformation.HighContrast == false)
            {
                this.drawUserItemContent(bounds, g, state, index, selected);
            }

            // Highlight
            if (selected)
            {
                g.FillPath(getSelectedBackgroundBrush(), path);
            }
            else if (mMouseOverIndex == index)
            {
                g.FillPath(getHoverBackgroundBrush(), path);
            }

            // Item content on top of the highlight in high contrast
            if (SystemInformation.HighContrast == true)
            {
                // In high contrast the selected highlight is a solid SystemColors.Highlight fill,
                // so content is drawn on top of it, using HighlightText as its fore color.
                this.drawUserItemContent(bounds, g, state, index, selected);
            }

            // Border
            if (focused)
            {
                // The focused row gets the strongest border, a selected row in an unfocused
                // control a weaker one and the hovered row the faintest; any other row gets none.
                g.DrawPath(getSelectedBorderPen(), path);
            }
            else if (selected && Focused == false)
            {
                g.DrawPath(getSelectedUnfocusedBorderPen(), path);
            }
            else if (mMouseOverIndex == index)
            {
                g.DrawPath(getHoverBorderPen(), path);
            }

            // Separator line below
            if (index < Items.Count - 1)
            {
                // The last item gets no separator.
                g.DrawLine(getLinePen(), bounds.X, bounds.Bottom, bounds.Right, bounds.Bottom);
            }
        }

        /// <summary>
        /// Insets the row by half the DPI-scaled corner padding on each side: at 96 DPI the padding
        /// is 5, so a 200×30 row at the origin gives inner bounds (2, 2, 195, 25), integer halving
        /// leaving the extra pixel at the right and bottom.
        /// </summary>
        private void drawUserItemContent(Rectangle bounds, Graphics g, DrawItemState state, int index, bool selected)
        {
            int paddingX = (int)Math.Ceiling(CornerRadius * g.DpiX / 96);
            int paddingY = (int)Math.Ceiling(CornerRadius * g.DpiY / 96);

            Rectangle innerBounds = new Rectangle(
                            bounds.X + paddingX / 2,
                            bounds.Y + paddingY / 2,
                            bounds.Width - paddingX,
                            bounds.Height - paddingY);
            Color foreColor;
            Color backColor;
            // Selected rows switch to HighlightText and Highlight only in high contrast; otherwise
            // both states pass ForeColor and BackColor.
            if (selected)
            {
                foreColor = getSelectedForeColor();
                backColor = getSelectedBackColor();
            }
            else
            {
                foreColor = getUnselectedForeColor();
                backColor = getUnselectedBackColor();
            }
            DrawItemCore(g, innerBounds, bounds, foreColor, backColor, state, index);
            // Resets the clip in case DrawItemCore changed it, since the highlight and border are
            // drawn afterwards.
            g.SetClip(bounds);
        }

        /// <summary>
        /// While locked, any selection change, such as a mouse-down on an unselected row, is undone
        /// by rewriting SelectedIndices from the snapshot, and the base handler that notifies
        /// subscribers is not called.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (mUpdatingLockedSelection)
            { // Ignore the changes we cause ourselves while restoring the locked selection
                return;
            }

            // While the selection is locked, restore the locked selection instead of
            // passing the change on.
            if (mLockedSelection != null)
            {
                try
                {
                    this.mUpdatingLockedSelection = true;

                    // BeginUpdate holds off repainting during Clear and the re-adds; the finally
                    // block also runs on the return below, ending the update and clearing the
                    // guard flag.
                    BeginUpdate();

                    SelectedIndices.Clear();
                    foreach (int index in mLockedSelection)
                    {
                        SelectedIndices.Add(index);
                    }
                    return; // Skip base.OnSelectedIndexChanged();
                }
                finally
                {
                    EndUpdate();

                    this.mUpdatingLockedSelection = false;
                }
            }

            base.OnSelectedIndexChanged(e);
        }





        // Update the known bounds, refresh specific caches
        private void updateKnownBounds(Rectangle newBounds)
        {
            // A changed size disposes and nulls every cached path, brush and pen, and the get
            // methods recreate each on demand from the new bounds; the same size keeps them all.
            if (mKnownBounds != newBounds)
            {
                // Dispose more stuff
                if (mKnownPath != null)
                {
                    mKnownPath.Dispose();
                    mKnownPath = null;
                }

                if (mKnownSelectedBackgroundBrush != null)
                {
                    mKnownSelectedBackgroundBrush.Dispose();
                    mKnownSelectedBackgroundBrush = null;
                }

                if (mKnownHoverBackgroundBrush != null)
                {
                    mKnownHoverBackgroundBrush.Dispose();
                    mKnownHoverBackgroundBrush = null;
                }

                if (mKnownSelectedBorderPen != null)
                {
                    mKnownSelectedBorderPen.Dispose();
                    mKnownSelectedBorderPen = null;
                }

                if (mKnownSelectedUnfocusedBorderPen != null)
                {
                    mKnownSelectedUnfocusedBorderPen.Dispose();
                    mKnownSelectedUnfocusedBorderPen = null;
                }

                if (mKnownHoverBorderPen != null)
                {
                    mKnownHoverBorderPen.Dispose();
                    mKnownHoverBorderPen = null;
                }

                if (mKnownLinePen != null)
                {
                    mKnownLinePen.Dispose();
                    mKnownLinePen = null;
                }

                // Update for next time
                mKnownBounds = newBounds;
            }
        }

        /// <summary>
        /// Builds the highlight outline once per cached size. Width and height are reduced by one
        /// so the right and bottom strokes fall on the last pixel row and column of the bitmap
        /// instead of just past them.
        /// </summary>
        private GraphicsPath getPath(Graphics g)
        {
            if (mKnownPath == null)
            {
                GraphicsPath path = new GraphicsPath();
                Rectangle adjustedBounds = mKnownBounds;
                adjustedBounds.Width--;
                adjustedBounds.Height--;

                if (mRounded)
                {
                    // Round now
                    int wideCornerWidth = (int)Math.Ceiling(CornerRadius * g.DpiX / 96);
                    int tallCornerWidth = (int)Math.Ceiling(CornerRadius * g.DpiY / 96);

                    // Each corner is a quarter of an ellipse whose box is twice the DPI-scaled
                    // radius, 10×10 at 96 DPI. The path runs clockwise: top edge, top-right arc
                    // from 270°, right edge, bottom-right from 0°, bottom edge, bottom-left from
                    // 90°, left edge and top-left from 180°, each arc sweeping 90°.
                    int wideCornerSize = wideCornerWidth * 2;
                    int tallCornerSize = tallCornerWidth * 2;

                    //                                               Type: #
                    path.AddLine(adjustedBounds.X + wideCornerWidth,
                                 adjustedBounds.Y,
                                 adjustedBounds.Right - wideCornerWidth,
                                 adjustedBounds.Y); // Linear: 0

                    path.AddArc(adjustedBounds.Right - wideCornerSize,
                                adjustedBounds.Y,
                                wideCornerSize,
                                tallCornerSize,
                                270,
                                90);                                       // Arc: 1

                    path.AddLine(adjustedBounds.Right,
                                 adjustedBounds.Y + tallCornerWidth,
                                 adjustedBounds.Right,
                                 adjustedBounds.Bottom - tallCornerWidth); // Linear: 2

                    path.AddArc(adjustedBounds.Right - wideCornerSize,
                                adjustedBounds.Bottom - tallCornerSize,
                                wideCornerSize,
                                tallCornerSize,
                                0,
                                90);                                       // Arc: 3

                    path.AddLine(adjustedBounds.Right - wideCornerWidth,
                                 adjustedBounds.Bottom,
                                 adjustedBounds.X + wideCornerWidth,
                                 adjustedBounds.Bottom); // Linear: 4

                    path.AddArc(adjustedBounds.X,
                                adjustedBounds.Bottom - tallCornerSize,
                                wideCornerSize,
                                tallCornerSize,
                                90,
                                90);                                       // Arc: 5

                    path.AddLine(adjustedBounds.X,
                                 adjustedBounds.Bottom - tallCornerWidth,
                                 adjustedBounds.X,
                                 adjustedBounds.Y + tallCornerWidth); // Linear: 6

                    path.AddArc(adjustedBounds.X,
                                adjustedBounds.Y,
                                wideCornerSize,
                                tallCornerSize,
                                180,
                                90);                                       // Arc: 7
                }
                else
                {
                    // Simple Box
                    path.AddRectangle(adjustedBounds);
                }

                mKnownPath = path;
            }

            return mKnownPath;
        }

        /// <summary>
        /// Vertical gradient over the cached bounds with alpha 32 at the top, 8 at 30% and 88 at
        /// the bottom, all in SystemColors.Highlight; the Black end colors are replaced by
        /// InterpolationColors. In high contrast a solid Highlight brush is used instead.
        /// </summary>
        private Brush getSelectedBackgroundBrush()
        {
            if (mKnownSelectedBackgroundBrush == null)
            {
                if (SystemInformation.HighContrast == false)
                {
                    LinearGradientBrush brush = new LinearGradientBrush(
                        mKnownBounds,
                        Color.Black,
                        Color.Black,
                        LinearGradientMode.Vertical);

                    ColorBlend colorBlend = new ColorBlend(3);
                    colorBlend.Colors[0] = Color.FromArgb(SelectedGradientTopAmount, SystemColors.Highlight);
                    colorBlend.Colors[1] = Color.FromArgb(SelectedGradientMiddleAmount, SystemColors.Highlight);
                    colorBlend.Colors[2] = Color.FromArgb(SelectedGradientBottomAmount, SystemColors.Highlight);

                    colorBlend.Positions[0] = 0.0f;
                    colorBlend.Positions[1] = GradientMiddleFactor;
                    colorBlend.Positions[2] = 1.0f;

                    brush.InterpolationColors = colorBlend;
                    mKnownSelectedBackgroundBrush = brush;
                }
                else
                {
                    mKnownSelectedBackgroundBrush = new SolidBrush(SystemColors.Highlight);
                }
            }

            return mKnownSelectedBackgroundBrush;
        }

        /// <summary>
        /// Built like the selected brush but with the fainter hover alphas; in high contrast it is
        /// fully transparent, so a hovered row shows only its border.
        /// </summary>
        private Brush getHoverBackgroundBrush()
        {
            if (mKnownHoverBackgroundBrush == null)
            {
                if (SystemInformation.HighContrast == false)
                {
                    LinearGradientBrush brush = new LinearGradientBrush(
                        mKnownBounds,
                        Color.Black,
                        Color.Black,
                        LinearGradientMode.Vertical);

                    ColorBlend colorBlend = new ColorBlend(3);
                    colorBlend.Colors[0] = Color.FromArgb(HoverGradientTopAmount, SystemColors.Highlight);
                    colorBlend.Colors[1] = Color.FromArgb(HoverGradientMiddleAmount, SystemColors.Highlight);
                    colorBlend.Colors[2] = Color.FromArgb(HoverGradientBottomAmount, SystemColors.Highlight);

                    colorBlend.Positions[0] = 0.0f;
                    colorBlend.Positions[1] = GradientMiddleFactor;
                    colorBlend.Positions[2] = 1.0f;

                    brush.InterpolationColors = colorBlend;
                    mKnownHoverBackgroundBrush = brush;
                }
                else
                {
                    mKnownHoverBackgroundBrush = new SolidBrush(Color.Transparent);
                }
            }
            return mKnownHoverBackgroundBrush;
        }

        /// <summary>
        /// In high contrast the focused border is a plain HighlightText pen.
        /// </summary>
        private Pen getSelectedBorderPen()
        {
            if (mKnownSelectedBorderPen == null)
            {
                if (SystemInformation.HighContrast == false)
                {
                    mKnownSelectedBorderPen = new Pen(GraphicsUtility.CombineColors(BackColor, SystemColors.Highlight, (SelectedBorderAmount)));
                }
                else
                {
                    mKnownSelectedBorderPen = new Pen(SystemColors.HighlightText);
                }
            }

            return mKnownSelectedBorderPen;
        }

        /// <summary>
        /// Both branches build the same color.
        /// </summary>
        private Pen getSelectedUnfocusedBorderPen()
        {
            if (mKnownSelectedUnfocusedBorderPen == null)
            {
                if (SystemInformation.HighContrast == false)
                {
                    mKnownSelectedUnfocusedBorderPen = new Pen(GraphicsUtility.CombineColors(BackColor, SystemColors.Highlight, (SelectedUnfocusedBorderAmount)));
                }
                else
                {
                    mKnownSelectedUnfocusedBorderPen = new Pen(GraphicsUtility.CombineColors(BackColor, SystemColors.Highlight, SelectedUnfocusedBorderAmount));
                }
            }

            return mKnownSelectedUnfocusedBorderPen;
        }

        /// <summary>
        /// In high contrast the hover border uses the selected-unfocused amount instead of the
        /// hover amount.
        /// </summary>
        private Pen getHoverBorderPen()
        {
            if (mKnownHoverBorderPen == null)
            {
                if (SystemInformation.HighContrast == false)
                {
                    mKnownHoverBorderPen = new Pen(GraphicsUtility.CombineColors(BackColor, SystemColors.Highlight, (HoverBorderAmount)));
                }
                else
                {
                    mKnownHoverBorderPen = new Pen(GraphicsUtility.CombineColors(BackColor, SystemColors.Highlight, SelectedUnfocusedBorderAmount));
                }
            }

            return mKnownHoverBorderPen;
        }

        /// <summary>
        /// In high contrast the separator mixes BackColor with WindowText instead of Highlight.
        /// </summary>
        private Pen getLinePen()
        {
            if (mKnownLinePen == null)
            {
                if (SystemInformation.HighContrast == false)
                {
                    mKnownLinePen = new Pen(GraphicsUtility.CombineColors(BackColor, SystemColors.Highlight, (LineAmount)));
                }
                else
                {
                    mKnownLinePen = new Pen(GraphicsUtility.CombineColors(BackColor, SystemColors.WindowText, SelectedUnfocusedBorderAmount));
                }
            }

            return mKnownLinePen;
        }

        // This function returns the unselected ForeColor for this ListBox
        private Color getUnselectedForeColor()
        {
            return ForeColor;
        }

        // This function returns the selected ForeColor for this ListBox
        private Color getSelectedForeColor()
        {
            if (SystemInformation.HighContrast == false)
            {
                return ForeColor;
            }

            return SystemColors.HighlightText;
        }

        // This function returns the unselected BackColor for this ListBox
        private Color getUnselectedBackColor()
        {
            return BackColor;
        }

        // This function returns the selected BackColor for this ListBox
        private Color getSelectedBackColor()
        {
            if (SystemInformation.HighContrast == false)
            {
                return BackColor;
            }

            return SystemColors.Highlight;
        }


        /// <summary>
        /// Hover tracking is suspended while the selection is locked, so the hovered row stays as
        /// it was when the lock began.
        /// </summary>
        private void updateMouseOverIndex(int newIndex)
        {
            if (mLockedSelectionCount == 0)
            { // Don't even track the mouse-over index when we are frozen
                InvalidateItemPair(ref mMouseOverIndex, newIndex, false);
            }
        }


        /// <summary>
        /// Sets oldIndex to newIndex through the ref, then invalidates the rows whose look changed.
        /// A row equal to SelectedIndex is skipped unless updateSelected is true, and two adjacent
        /// rows are merged into one rectangle.
        /// </summary>
        public void InvalidateItemPair(ref int oldIndex, int newIndex, bool updateSelected)
        {
            if (newIndex != oldIndex)
            {
                using (Region dirty = new Region())
                {
                    // Invalidate 1-2 indicies to refresh the highlight
                    int tempIndex = oldIndex;
                    oldIndex = newIndex;

                    if (tempIndex != -1 && tempIndex < Items.Count && (tempIndex != SelectedIndex || updateSelected))
                    {
                        Rectangle oldBounds = GetItemRectangle(tempIndex);
                        if (newIndex != -1 && (newIndex != SelectedIndex || updateSelected))
                        {
                            Rectangle newBounds = GetItemRectangle(newIndex);

                            // Row 2 at y 40, height 20, moving to row 3 at y 60, height 20: the
                            // height grows by 60 − 60 + 20 to 40, invalidating y 40 to 80 in one
                            // call.
                            if (newIndex == tempIndex + 1)
                            {
                                // Expand down to with, for adjacent rectangles (upper may be taller)
                                oldBounds.Height += newBounds.Y - oldBounds.Bottom + newBounds.Height;
                                Invalidate(oldBounds);
                                return;
                            }
                            else if (newIndex == tempIndex - 1)
                            {
                                // Expand up to with, for adjacent rectangles (upper may be taller)
                                newBounds.Height += oldBounds.Y - newBounds.Bottom + oldBounds.Height;
                                Invalidate(newBounds);
                                return;
                            }
                            else
                            {
                                // Rows that are not adjacent are invalidated separately.
                                Invalidate(oldBounds);
                                Invalidate(newBounds);
                            }
                        }
                        else
                        {
                            Invalidate(oldBounds);
                        }
                    }
                    else if (newIndex != -1 && (newIndex != SelectedIndex || updateSelected))
                    {
                        // The old row was -1, out of range or a skipped selected row, so only the
                        // new row is repainted.
                        Invalidate(GetItemRectangle(newIndex));
                    }
                }
            }
        }
    }
}
