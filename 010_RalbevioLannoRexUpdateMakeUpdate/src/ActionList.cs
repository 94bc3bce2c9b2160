/*
 * Shows an ActionBuilderCollection as an owner-drawn, multi-select list under a header strip. Each
 * row has a step number, a skip checkbox, an icon with an optional condition overlay, description
 * text and a validation icon. Assigning ActionBuilders hooks the collection's events: ListChanged
 * is mirrored into the inner ActionListBox row by row or by a full rebuild, and per-item events
 * only repaint the affected row. Batch edits bracket their work with
 * suspendChangeEvent/resumeChangeEvent, so SelectedBuildersChanged and ActiveBuilderChanged are
 * raised once the outermost batch ends, by comparing against the last raised snapshot. Drag and
 * drop carries copy and move payloads within one action list or across the project's lists, and
 * inserts, deletes and moves each run inside one undo transaction.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;
    using Ralbevio.LannoRex.Update.Engine.Core.Design;
    using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;

    [DefaultEvent("SelectedBuilderChanged")]
    internal class ActionList : UserControl
    {
        /// <summary>
        /// Minimum interval between auto-scroll steps while dragging; lstActions_DragOver scrolls
        /// by at most one row each time this much time has passed since mDragStartTime.
        /// </summary>
        private static readonly TimeSpan DragDelay = new TimeSpan(0, 0, 0, 0, 100);
        /// <summary>
        /// Keys into the Control.Events handler list for the four custom events. Each key is a
        /// distinct object instance, so the key's identity alone tells the events apart.
        /// </summary>
        private static readonly object ActiveBuilderChangedEvent = new object();
        private static readonly object SelectedBuildersChangedEvent = new object();
        private static readonly object ActionDroppedEvent = new object();
        private static readonly object BuilderMovedEvent = new object();
        /// <summary>
        /// Sizes of the drag insertion bar in 96-DPI pixels. drawListItem scales them by the
        /// Graphics DPI, so at 144 DPI the triangle becomes ceil(3 * 1.5) = 5 pixels.
        /// </summary>
        private const float DragIndicatorNarrowHeight = 1.0f;
        private const float DragIndicatorTriangleSize = 3.0f;
        /// <summary>
        /// Key-state bit flags. They are tested against DragEventArgs.KeyState and mouse-message
        /// wParam values, and getMouseKeys combines them when it builds a synthetic button-up
        /// message.
        /// </summary>
        private const int KeyStateLeftButton = 0x0001;
        private const int KeyStateShift = 0x0004;
        private const int KeyStateControl = 0x0008;
        private const int KeyStateAlt = 0x0020;
        /// <summary>
        /// Native message ids that ActionListBox.WndProc intercepts or sends. itemFromPoint uses
        /// LB_ITEMFROMPOINT to hit-test a packed client coordinate.
        /// </summary>
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int LB_ITEMFROMPOINT = 0x01A9;
        /// <summary>
        /// String formats and the overlay image are static, so they are created lazily once and
        /// then shared by every ActionList instance.
        /// </summary>
        private static StringFormat mActionDescriptionFormat;
        private static StringFormat mActionNumberFormat;
        /// <summary>
        /// Shared identity matrix whose alpha entry is overwritten by every getAlphaMatrix call.
        /// Callers therefore pass it to SetColorMatrix straight away, before any later call changes
        /// it.
        /// </summary>
        private static ColorMatrix mAlphaMatrix;
        private static Image mConditionOverlayImage;
        /// <summary>
        /// Column layout. Left columns are laid out from x = 0 towards the right, right columns are
        /// anchored to the right edge, and the fill column's width is the minimum space kept
        /// between them. drawListItem and HeaderControl.OnPaint both read these widths so that rows
        /// and captions line up.
        /// </summary>
        private List<ColumnInfo> mLeftColumns;
        private List<ColumnInfo> mRightColumns;
        private ColumnInfo mFillColumn;
        /// <summary>
        /// Row and kind of tooltip currently shown; -1 means no tooltip. updateToolTip skips a
        /// repeated request for the same pair unless it is forced.
        /// </summary>
        private int mToolTipIndex;
        private ToolTipType mToolTipType;
        private IContainer components;
        private HeaderControl header;
        private ActionListBox lstActions;
        private ToolTip validationToolTip;
        private bool mAllowActionReorder;
        private bool mAllowNewActions;
        /// <summary>
        /// The bound collection; it may be null. Many members test it first, and the ActionBuilders
        /// setter hooks and unhooks its events.
        /// </summary>
        private ActionBuilderCollection mActionBuilders;
        /// <summary>
        /// Snapshot of the state last reported through events. raiseChangeEventsIfNeeded compares
        /// the current state against it and raises an event only on a difference.
        /// </summary>
        private ActionBuilder mLastActiveBuilder;
        private List<ActionBuilder> mLastSelectedBuilders;
        private SelectedBuilderCollection mSelectedBuilders;
        /// <summary>
        /// Pointer position of a left press that may become a drag, or null when no drag is
        /// pending. It is cleared on button-up, on mouse leave and as soon as a drag starts.
        /// </summary>
        private Point? mDragStartPosition;
        /// <summary>
        /// SelectedIndex at the time of the press. MouseMove only starts a drag while this is not
        /// NoMatches.
        /// </summary>
        private int mDragStartIndex;
        /// <summary>
        /// Insertion slot under the pointer during a drag: k means before row k, Count means after
        /// the last row, and -1 means no indicator. drawListItem paints the bar at the bottom of
        /// row k-1 and the top of row k.
        /// </summary>
        private int mDropIndex;
        /// <summary>
        /// Nesting depth of suspended change events. Each suspendChangeEvent must be matched by one
        /// resumeChangeEvent, and events fire only when the depth returns to zero.
        /// </summary>
        private int mSuspendChangeEvent;
        /// <summary>
        /// Cache of palette items per runtime action type, shared by the default image and default
        /// text lookups. A null item is cached as well, so creation is tried only once per type.
        /// </summary>
        private Dictionary<Type, ActionPaletteItem> mDefaultActionPaletteItemTable;
        private Image mValidImage;
        private Image mInvalidImage;
        /// <summary>
        /// Row whose skip checkbox is pressed, and row whose checkbox is under the pointer; -1 for
        /// none. drawListItem combines the two to choose the pressed, hot or normal look.
        /// </summary>
        private bool mAllowSetActionSkipping;
        private int mMouseDownCheckIndex;
        private int mMouseOverCheckIndex;
        /// <summary>
        /// Bold copy of the list font used for comment actions. It is owned by this control,
        /// rebuilt when the list font changes and disposed in Dispose.
        /// </summary>
        private Font mCommentFont;
        /// <summary>
        /// Holds the time of the last auto-scroll step during a drag, which DragOver compares
        /// against DragDelay.
        /// </summary>
        private DateTime mDragStartTime;

    	/// <summary>
    	/// Initializes a new instance of the <see cref="ActionList"/> class.
    	/// </summary>
    	public ActionList()
        {
            // InitializeComponent creates lstActions, so resetCommentFont has to follow it. Called
            // earlier, the list would be null and no comment font would be built.
            this.InitializeComponent();
            this.resetCommentFont();
            // ActionListBox draws rows and handles keys through Owner, so Owner must be set before
            // the list paints or receives input.
            this.lstActions.Owner = this;

            // UserPaint with AllPaintingInWmPaint lets OnPaint draw the sunken or themed border
            // around the hosted list and header.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);

            // The selection view keeps no state of its own; it reads lstActions each time it is
            // used.
            this.mSelectedBuilders = new SelectedBuilderCollection(this);
            // Padding equal to the 3D border size keeps the docked header and list inside the
            // border that OnPaint draws.
            this.adjustPadding();
            this.header.SetOwner(this);
            // Starting widths are 96-DPI placeholders. resizeColumns replaces them with measured
            // and DPI-scaled values when ActionBuilders is assigned, when the font changes and
            // when builders are added, deleted, moved or reset.
            this.mLeftColumns = new List<ColumnInfo>(2);
            this.mRightColumns = new List<ColumnInfo>(1);
            this.mLeftColumns.Add(new ColumnInfo(string.Empty, 15)); // action number index
            this.mLeftColumns.Add(new ColumnInfo(string.Empty, 20)); // action skipping
            this.mLeftColumns.Add(new ColumnInfo(string.Empty, 26)); // action image
            // Only this right column and the fill column carry captions; the three left columns
            // have empty header text.
            this.mRightColumns.Add(new ColumnInfo(Resources.ActionListColumn_Valid, 50)); // validation
            this.mFillColumn = new ColumnInfo(Resources.ActionListColumn_Description, 50);
            this.mDefaultActionPaletteItemTable = new Dictionary<Type, ActionPaletteItem>();
            // 16 pixels is the base row height. OnFontChanged raises it to the font height or to
            // 16 scaled by DPI, whichever is larger.
            this.lstActions.SetCoreItemHeight(16);

            // -1 matches ListBox.NoMatches, the value the mouse and drag code compare these fields
            // against.
            this.mDropIndex = -1;
            this.mToolTipIndex = -1;
            this.mMouseDownCheckIndex = -1;
            this.mMouseOverCheckIndex = -1;

            // Default states
            this.mAllowActionReorder = true;
            this.mAllowNewActions = true;
            this.mAllowSetActionSkipping = true;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control" />
        /// and its child controls and optionally releases
        /// the managed resources.
        /// </summary>
        /// <param name="disposing"><see langword="true" /> to release both managed and
        /// unmanaged resources; <see langword="false" />
        /// to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Going through the setter unhooks the collection's events, so the collection
                // stops calling into this control, and clears the list. It runs before
                // base.Dispose, while the setter's IsDisposed check still passes.
                this.ActionBuilders = null;

                // The validation images are cached per instance by getActionValidationImage, so
                // they are released here.
                if (this.mValidImage != null)
                {
                    this.mValidImage.Dispose();
                }

                if (this.mInvalidImage != null)
                {
                    this.mInvalidImage.Dispose();
                }

                if (this.components != null)
                {
                    this.components.Dispose();
                }

                // The comment font was created by resetCommentFont and belongs to this control.
                if (this.mCommentFont != null)
                {
                    this.mCommentFont.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The UserControl only hosts the list, so focus is handed to lstActions, where keyboard
        /// selection and Ctrl+Up/Down moves are handled.
        /// </summary>
        internal void FocusListBox()
        {
            this.lstActions.Focus();
        }

        #region Public

        /// <summary>
        /// Replacing the collection unhooks the old one, which also clears the rows, then hooks the
        /// new one, which rebuilds the rows without keeping the selection, and finally recomputes
        /// column widths. Assigning null leaves an empty list that shows the placeholder text.
        /// Assigning the same collection again still resets the selection.
        /// </summary>
        [Browsable(false)]
        public ActionBuilderCollection ActionBuilders
        {
            get
            {
                // Both accessors throw once the control is disposed, so late callers fail instead
                // of working with an unhooked collection.
                if (this.IsDisposed)
                {
                    throw new ObjectDisposedException(this.Name);
                }

                return this.mActionBuilders;
            }

            set
            {
                if (this.IsDisposed)
                {
                    throw new ObjectDisposedException(this.Name);
                }

                if (this.mActionBuilders != null)
                {
                    this.unhookActionBuilders();
                }

                this.mActionBuilders = value;

                if (this.mActionBuilders != null)
                {
                    this.hookActionBuilders();
                }

                this.resizeColumns();
            }
        }

        /// <summary>
        /// Position of ActiveBuilder in the list, or -1 when the caret row is not selected or
        /// nothing is shown.
        /// </summary>
        [Browsable(false)]
        public int ActiveBuilderIndex
        {
            get
            {
                ActionBuilder activeBuilder = this.ActiveBuilder;

                if (activeBuilder != null)
                {
                    return this.lstActions.Items.IndexOf(activeBuilder);
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Live read-only view over the list's selected items; no copy is made, so its contents
        /// change as the user selects.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SelectedBuilderCollection SelectedBuilders
        {
            get
            {
                return this.mSelectedBuilders;
            }
        }

        /// <summary>
        /// The active builder is the row holding the list's caret, provided that row is also
        /// selected.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ActionBuilder ActiveBuilder
        {
            get
            {
                // Get selection directly from the list - more trustable... (Mono has no list caret
                // message: its first selected row stands in.)
                int selectionMark = Type.GetType("Mono.Runtime") != null ? this.lstActions.SelectedIndex : (int)NativeMethods.SendMessage(
                    new HandleRef(this.lstActions, this.lstActions.Handle), NativeMethods.LB_GETCARETINDEX,
                    IntPtr.Zero, IntPtr.Zero);
                // The caret row only counts while it is selected. After a Ctrl+click deselects the
                // caret row, for example, the getter returns null even though other rows stay
                // selected.
                if (selectionMark >= 0 && selectionMark < this.lstActions.Items.Count
                    && this.lstActions.GetSelected(selectionMark))
                {
                    return (ActionBuilder)this.lstActions.Items[selectionMark];
                }
                else
                {
                    return null;
                }
            }

            set
            {
                // Returning early when the value is already active leaves the rest of a multiple
                // selection untouched.
                if (value == this.ActiveBuilder)
                {
                    // No change
                    return;
                }

                // IndexOf gives -1 for null or for a builder that is not in the list. Setting
                // SelectedIndex to -1 then clears the selection, and the caret step is skipped.
                int builderIndex = this.lstActions.Items.IndexOf(value);

                this.lstActions.SelectedIndex = builderIndex;
                if (builderIndex != -1)
                {
                    // The selection mark doesn't get set by setting the SelectedIndex property
                    this.setSelectedIndex(builderIndex);
                }
            }
        }

        /// <summary>
        /// Checked by every reorder path: the Move methods, drag start, drop handling, moveBuilders
        /// and Ctrl+Up/Down.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowActionReorder
        {
            get
            {
                return this.mAllowActionReorder;
            }

            set
            {
                this.mAllowActionReorder = value;
            }
        }

        [DefaultValue(true)]
        public bool AllowNewActions
        {
            get
            {
                return this.mAllowNewActions;
            }

            set
            {
                this.mAllowNewActions = value;
            }
        }

        /// <summary>
        /// Changing this repaints at once, because drawListItem shows the checkboxes disabled while
        /// skipping is not allowed, and MouseUp then ignores clicks on them.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowSetActionSkipping
        {
            get
            {
                return this.mAllowSetActionSkipping;
            }

            set
            {
                if (value != this.mAllowSetActionSkipping)
                {
                    this.mAllowSetActionSkipping = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// True only when there are at least two builders, reordering is allowed, the selection is
        /// one unbroken non-empty run and no selected row is the last row. With five builders,
        /// selecting rows 2–3 gives true and selecting rows 3–4 gives false.
        /// </summary>
        [Browsable(false)]
        public bool CanMoveSelectedBuildersDown
        {
            get
            {
                if (this.mActionBuilders.Count > 1 && this.mAllowActionReorder && this.SelectedBuilders.Contiguous)
                {
                    foreach (int selectedIndex in this.lstActions.SelectedIndices)
                    {
                        if (selectedIndex == this.mActionBuilders.Count - 1)
                        {
                            return false;
                        }
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Mirror of CanMoveSelectedBuildersDown: the selected run must not include row 0.
        /// </summary>
        [Browsable(false)]
        public bool CanMoveSelectedBuildersUp
        {
            get
            {
                if (this.mActionBuilders.Count > 1 && this.mAllowActionReorder && this.SelectedBuilders.Contiguous)
                {
                    foreach (int selectedIndex in this.lstActions.SelectedIndices)
                    {
                        if (selectedIndex == 0)
                        {
                            return false;
                        }
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Forwards to the list to suspend its redrawing; every BeginUpdate needs a matching
        /// EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            this.lstActions.BeginUpdate();
        }

        public void EndUpdate()
        {
            this.lstActions.EndUpdate();
        }

        /// <summary>
        /// Right-aligned, vertically centred, single-line format with hotkey prefixes shown
        /// literally, created once and cached for all instances.
        /// </summary>
        private static StringFormat ActionNumberFormat
        {
            [SuppressMessage("Microsoft.Design", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Drawing.StringFormat.set_HotkeyPrefix(System.Drawing.Text.HotkeyPrefix)", Justification = "Flags can be ignored.")]
            [SuppressMessage("Microsoft.Design", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Drawing.StringFormat.set_LineAlignment(System.Drawing.StringAlignment)", Justification = "Flags can be ignored.")]
            [SuppressMessage("Microsoft.Design", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Drawing.StringFormat.set_Alignment(System.Drawing.StringAlignment)", Justification = "Flags can be ignored.")]
            [SuppressMessage("Microsoft.Design", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Drawing.StringFormat.set_FormatFlags(System.Drawing.StringFormatFlags)", Justification = "Flags can be ignored.")]
            [SuppressMessage("Microsoft.Design", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Drawing.StringFormat.set_Trimming(System.Drawing.StringTrimming)", Justification = "Flags can be ignored.")]
            get
            {
                if (mActionNumberFormat == null)
                {
                    mActionNumberFormat = new StringFormat(StringFormat.GenericDefault);
                    mActionNumberFormat.FormatFlags = StringFormatFlags.NoWrap;
                    mActionNumberFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
                    mActionNumberFormat.Alignment = StringAlignment.Far;
                    mActionNumberFormat.LineAlignment = StringAlignment.Center;
                }

                return mActionNumberFormat;
            }
        }

        /// <summary>
        /// Left-aligned counterpart of ActionNumberFormat that also trims overflowing text with an
        /// ellipsis; created once and cached.
        /// </summary>
        private static StringFormat ActionDescriptionFormat
        {
            [SuppressMessage("Microsoft.Design", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Drawing.StringFormat.set_HotkeyPrefix(System.Drawing.Text.HotkeyPrefix)", Justification = "Flags can be ignored.")]
            [SuppressMessage("Microsoft.Design", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Drawing.StringFormat.set_LineAlignment(System.Drawing.StringAlignment)", Justification = "Flags can be ignored.")]
            [SuppressMessage("Microsoft.Design", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Drawing.StringFormat.set_Alignment(System.Drawing.StringAlignment)", Justification = "Flags can be ignored.")]
            [SuppressMessage("Microsoft.Design", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Drawing.StringFormat.set_FormatFlags(System.Drawing.StringFormatFlags)", Justification = "Flags can be ignored.")]
            [SuppressMessage("Microsoft.Design", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Drawing.StringFormat.set_Trimming(System.Drawing.StringTrimming)", Justification = "Flags can be ignored.")]
            get
            {
                if (mActionDescriptionFormat == null)
                {
                    mActionDescriptionFormat = new StringFormat(StringFormat.GenericDefault);
                    mActionDescriptionFormat.FormatFlags = StringFormatFlags.NoWrap;
                    mActionDescriptionFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
                    mActionDescriptionFormat.Alignment = StringAlignment.Near;
                    mActionDescriptionFormat.LineAlignment = StringAlignment.Center;
                    mActionDescriptionFormat.Trimming = StringTrimming.EllipsisCharacter;
                }

                return mActionDescriptionFormat;
            }
        }

        /// <summary>
        /// resizeColumns measures header captions with these flags and HeaderControl.drawItem draws
        /// them with the same flags, so the measured widths fit the drawn text.
        /// </summary>
        private static TextFormatFlags HeaderFormatFlags
        {
            get
            {
                return TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
            }
        }

        /// <summary>
        /// Moves the contiguous selection up one row by asking moveBuilders to drop it just above
        /// its first row. The return value tells ProcessCmdKey whether the Ctrl+Up key was used.
        /// </summary>
        public bool MoveSelectedBuildersUp()
        {
            if (this.mActionBuilders != null && this.mActionBuilders.Count > 1 &&
                this.mAllowActionReorder && this.SelectedBuilders.Contiguous)
            {
                // Make sure all of the actions are in a row
                List<int> selectedIndexes = new List<int>(this.lstActions.SelectedIndices.Count);
                // Starting at int.MaxValue means the first index seen becomes the minimum. Row 0
                // is always below the running minimum, so it is always caught by the check that
                // refuses the move.
                int minIndex = int.MaxValue;

                foreach (int index in this.lstActions.SelectedIndices)
                {
                    if (index < minIndex)
                    {
                        if (index == 0)
                        {
                            return false;
                        }

                        minIndex = index;
                    }

                    selectedIndexes.Add(index);
                }

                // moveBuilders treats sourceIndexes[0] as the first row of the run, so the indices
                // are sorted whatever order SelectedIndices returned them in.
                selectedIndexes.Sort();

                // Example: rows 3 and 4 selected give a drop slot of 2. moveBuilders removes both
                // rows, leaves 2 unchanged because it is not past row 3, and reinserts them at
                // rows 2 and 3.
                this.moveBuilders(this.mActionBuilders, selectedIndexes.ToArray(), minIndex - 1);

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Move the selected builders down in the list by one position.
        /// </summary>
        public bool MoveSelectedBuildersDown()
        {
            // Drop slots count positions before the removal, so the target is maxIndex + 2.
            // Example: rows 2–3 of six give a slot of 5, moveBuilders subtracts the two removed
            // rows to get 3, and the run lands at rows 3–4.
            if (this.mActionBuilders != null && this.mActionBuilders.Count > 1 &&
                this.mAllowActionReorder && this.SelectedBuilders.Contiguous)
            {
                // Make sure all of the actions are in a row
                List<int> selectedIndexes = new List<int>(this.lstActions.SelectedIndices.Count);
                // Starting at 0 still works when only row 0 is selected: maxIndex stays 0, the
                // slot becomes 2, and after removal it becomes 1.
                int maxIndex = 0;

                foreach (int index in this.lstActions.SelectedIndices)
                {
                    if (index > maxIndex)
                    {
                        if (index == this.mActionBuilders.Count - 1)
                        {
                            return false;
                        }

                        maxIndex = index;
                    }

                    selectedIndexes.Add(index);
                }

                selectedIndexes.Sort();

                this.moveBuilders(this.mActionBuilders, selectedIndexes.ToArray(), maxIndex + 2);

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Selects the provided builder, and deselects all others.
        /// </summary>
        public void SelectSingleBuilder(ActionBuilder builder)
        {
            // Suspending events makes the clear and the new selection appear as one change, so
            // listeners see at most one SelectedBuildersChanged and one ActiveBuilderChanged. A
            // null or absent builder leaves nothing selected.
            try
            {
                this.suspendChangeEvent();
                this.lstActions.ClearSelected();
                this.ActiveBuilder = builder;
            }
            finally
            {
                this.resumeChangeEvent();
            }
        }

        /// <summary>
        /// Selects the provided builders, and deselects all others.
        /// </summary>
        public void SelectMultipleBuilders(IEnumerable<ActionBuilder> builders)
        {
            // Builders that are not in the list are skipped. The caret is not moved, so
            // ActiveBuilder depends on where the caret already sits.
            try
            {
                this.lstActions.BeginUpdate();
                this.suspendChangeEvent();

                this.lstActions.ClearSelected();
                foreach (ActionBuilder builder in builders)
                {
                    int index = this.lstActions.Items.IndexOf(builder);
                    if (index >= 0)
                    {
                        this.lstActions.SetSelected(index, true);
                    }
                }
            }
            finally
            {
                this.resumeChangeEvent();
                this.lstActions.EndUpdate();
            }
        }

        /// <summary>
        /// Deselects all builders.
        /// </summary>
        public void ClearSelectedBuilders()
        {
            // Not wrapped in suspendChangeEvent, so the change events come straight from the
            // list's SelectedIndexChanged handler.
            this.lstActions.ClearSelected();
        }

        /// <summary>
        /// New builders go right after the active builder, or at the end when there is none. With
        /// row 2 active the first new builder becomes row 3; with nothing active it is appended at
        /// Count.
        /// </summary>
        public void InsertBuilders(IEnumerable<ActionBuilder> builders)
        {
            int insertIndex = this.ActiveBuilderIndex;

            if (insertIndex >= this.mActionBuilders.Count || insertIndex < 0)
            {
                insertIndex = this.mActionBuilders.Count;
            }
            else
            {
                insertIndex++;
            }

            this.insertBuilders(builders, insertIndex);
        }

        /// <summary>
        /// Insert a builder within the ActionList rather than just adding it.
        /// </summary>
        /// <param name="builders">An Enumerator in which you can sequentially iterate through a list.</param>
        public void InsertBuilders(IEnumerable<KeyValuePair<ActionBuilder, CopiedActionInfo>> builders)
        {
            // Same placement rule as the plain overload, but each builder carries its copied skip
            // and condition state.
            int insertIndex = this.ActiveBuilderIndex;

            if (insertIndex >= this.mActionBuilders.Count || insertIndex < 0)
            {
                insertIndex = this.mActionBuilders.Count;
            }
            else
            {
                insertIndex++;
            }

            this.insertBuilders(builders, insertIndex);
        }

        /// <summary>
        /// Wraps plain builders with default state (not skipped, no condition, empty condition
        /// text) so that only one insertion routine exists.
        /// </summary>
        private void insertBuilders(IEnumerable<ActionBuilder> builders, int insertIndex)
        {
            List<KeyValuePair<ActionBuilder, CopiedActionInfo>> convertedBuilders = new List<KeyValuePair<ActionBuilder, CopiedActionInfo>>();
            
            foreach (ActionBuilder builder in builders)
            {
                convertedBuilders.Add(new KeyValuePair<ActionBuilder, CopiedActionInfo>(builder, new CopiedActionInfo(false, false, string.Empty)));
            }

            this.insertBuilders(convertedBuilders, insertIndex);
        }

        /// <summary>
        /// Insert Builders at a designated index within the ActionList.
        /// </summary>
        /// <param name="builders">An Enumerator in which you can sequentially iterate through a list.</param>
        /// <param name="insertIndex">The index where you should insert your Builders.</param>
        private void insertBuilders(IEnumerable<KeyValuePair<ActionBuilder, CopiedActionInfo>> builders, int insertIndex)
        {
            // Insert the builders
            if (this.mActionBuilders != null && builders != null)
            {
                // Each Insert raises ListChanged, whose handler adds the row to lstActions.
                // SetSelected below relies on that row already being present at the same index.
                try
                {
                    this.suspendChangeEvent();
                    this.lstActions.BeginUpdate();
                    // All insertions form one undo step; disposing the transaction at the end of
                    // the using block closes it.
                    using (((BasicUndoManager)this.mActionBuilders.Project.ActionsUndoManager).BeginTransaction(Resources.UndoTransaction_AddActions))
                    {
                        // Only the newly inserted rows end up selected.
                        this.lstActions.ClearSelected();
                        int insertedCount = 0;
                        foreach (KeyValuePair<ActionBuilder, CopiedActionInfo> builder in builders)
                        {
                            this.mActionBuilders.Insert(insertIndex + insertedCount, builder.Key);
                            // A null info leaves the collection's own defaults for the builder's
                            // skip and condition state.
                            if (builder.Value != null)
                            {
                                this.mActionBuilders.SetIsBuilderSkipped(builder.Key, builder.Value.IsSkipped);
                                this.mActionBuilders.SetUseCondition(builder.Key, builder.Value.UseCondition);
                                this.mActionBuilders.SetCondition(builder.Key, builder.Value.Condition);
                            }

                            // insertedCount keeps the inserted builders in the same order they
                            // were enumerated.
                            this.lstActions.SetSelected(insertIndex + insertedCount, true);
                            insertedCount++;
                        }

                        // The caret goes to the last inserted row, so it becomes the active
                        // builder.
                        this.setSelectedIndex(insertIndex + insertedCount - 1);
                    }
                }
                finally
                {
                    this.resumeChangeEvent();
                    this.lstActions.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Remove the selected Builders in the ActionList.
        /// </summary>
        public void RemoveSelectedBuilders()
        {
            // The selection is copied into an array first. Each Remove raises ItemDeleted, which
            // rebuilds the list's selection, so iterating the live view while removing would skip
            // or repeat builders.
            if (this.mActionBuilders != null && this.SelectedBuilders.Count > 0)
            {
                try
                {
                    this.suspendChangeEvent();
                    this.lstActions.BeginUpdate();
                    using (((BasicUndoManager)this.mActionBuilders.Project.ActionsUndoManager).BeginTransaction(Resources.UndoTransaction_DeleteActions))
                    {
                        ActionBuilder[] selectedBuilders = new ActionBuilder[this.SelectedBuilders.Count];
                        this.SelectedBuilders.CopyTo(selectedBuilders, 0);

                        foreach (ActionBuilder builder in selectedBuilders)
                        {
                            this.mActionBuilders.Remove(builder);
                        }
                    }
                }
                finally
                {
                    this.resumeChangeEvent();
                    this.lstActions.EndUpdate();
                }
            }
        }

        /// <summary>
        /// The number column depends on font metrics, and the row height must fit the new font.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);

            this.resizeColumns();

            using (Graphics g = this.lstActions.CreateGraphics())
            {
                // Row height is the larger of the font height and 16 pixels scaled by DPI; at 144
                // DPI the minimum is 24 pixels.
                this.lstActions.SetCoreItemHeight(Math.Max((int)Math.Ceiling(this.lstActions.Font.GetHeight(g)), (int)Math.Ceiling(16 * (g.DpiY / 96.0f))));
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // The right-hand header column is anchored to the right edge, so a resize has to
            // repaint the header.
            this.header.Invalidate();
        }

        protected override void OnSystemColorsChanged(EventArgs e)
        {
            base.OnSystemColorsChanged(e);

            // Border3DSize is a system metric, so padding is recomputed when system settings
            // change.
            this.adjustPadding();
        }

        private void adjustPadding()
        {
            Size borderSize = SystemInformation.Border3DSize;

            this.Padding = new Padding(borderSize.Width, borderSize.Height, borderSize.Width, borderSize.Height);
        }

        /// <summary>
        /// Draws only the outer border; the header and the list paint themselves inside the
        /// padding.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle clientRect = this.ClientRectangle;

            if (VisualStyleInformation.IsEnabledByUser)
            {
                // The visual-style border includes the rectangle's far edges, so width and height
                // shrink by one to keep the right and bottom edges visible.
                clientRect.Width -= 1;
                clientRect.Height -= 1;
                ControlPaint.DrawVisualStyleBorder(e.Graphics, clientRect);
            }
            else
            {
                ControlPaint.DrawBorder3D(e.Graphics, clientRect, Border3DStyle.Sunken);
            }
        }

        private void hookActionBuilders()
        {
            // The rows are filled before the handlers are attached, so the first event already
            // finds the list mirroring the collection.
            this.rebuildActionList(false);

            this.mActionBuilders.ListChanged += this.mActionBuilders_ListChanged;
            this.mActionBuilders.ItemImageChanged += this.mActionBuilders_ItemDisplayStateChanged;
            this.mActionBuilders.ItemDisplayTextChanged += this.mActionBuilders_ItemDisplayStateChanged;
            this.mActionBuilders.ItemDescriptionChanged += this.mActionBuilders_ItemDisplayStateChanged;
            this.mActionBuilders.ItemValidationStateChanged += this.mActionBuilders_ItemValidationStateChanged;

            // Skip and condition changes only need a repaint of that row, since they affect the
            // checkbox, the fading and the overlay.
            this.mActionBuilders.ItemIsSkippedChanged += this.mActionBuilders_ItemDisplayStateChanged;
            this.mActionBuilders.ItemUseConditionChanged += this.mActionBuilders_ItemDisplayStateChanged;
            this.mActionBuilders.ItemConditionChanged += this.mActionBuilders_ItemDisplayStateChanged;
        }

        private void unhookActionBuilders()
        {
            this.mActionBuilders.ListChanged -= this.mActionBuilders_ListChanged;
            this.mActionBuilders.ItemImageChanged -= this.mActionBuilders_ItemDisplayStateChanged;
            this.mActionBuilders.ItemDisplayTextChanged -= this.mActionBuilders_ItemDisplayStateChanged;
            this.mActionBuilders.ItemDescriptionChanged -= this.mActionBuilders_ItemDisplayStateChanged;
            this.mActionBuilders.ItemValidationStateChanged -= this.mActionBuilders_ItemValidationStateChanged;

            this.mActionBuilders.ItemIsSkippedChanged -= this.mActionBuilders_ItemDisplayStateChanged;
            this.mActionBuilders.ItemUseConditionChanged -= this.mActionBuilders_ItemDisplayStateChanged;
            this.mActionBuilders.ItemConditionChanged -= this.mActionBuilders_ItemDisplayStateChanged;

            // Clearing the rows means no row refers to builders of the old collection once it is
            // detached.
            this.lstActions.Items.Clear();
        }

        /// <summary>
        /// Nestable: only the outermost resumeChangeEvent raises events.
        /// </summary>
        private void suspendChangeEvent()
        {
            this.mSuspendChangeEvent++;
        }

        /// <summary>
        /// Extra calls while the depth is already 0 are ignored. When the depth returns to 0, any
        /// selection change made during the batch is reported once.
        /// </summary>
        private void resumeChangeEvent()
        {
            if (this.mSuspendChangeEvent > 0)
            {
                this.mSuspendChangeEvent--;
                if (this.mSuspendChangeEvent == 0)
                {
                    this.raiseChangeEventsIfNeeded();
                }
            }
        }

        /// <summary>
        /// Refills the list from the collection. Called with false from hookActionBuilders, and
        /// with true from ListChanged fallbacks so that the user's selection survives.
        /// </summary>
        private void rebuildActionList(bool keepSelectedBuilder)
        {
            try
            {
                this.suspendChangeEvent();
                this.lstActions.BeginUpdate();

                List<ActionBuilder> selectedBuilders;
                ActionBuilder activeBuilder;

                // When keeping the selection, builders are matched by reference after the rebuild.
                // A builder that is no longer present is left out of the selection.
                if (keepSelectedBuilder)
                {
                    selectedBuilders = new List<ActionBuilder>(this.SelectedBuilders);
                    activeBuilder = this.ActiveBuilder;
                }
                else
                {
                    selectedBuilders = null;
                    activeBuilder = null;
                }

                // Rows are added in collection order, so a row index equals its collection index
                // afterwards.
                this.lstActions.Items.Clear();
                foreach (ActionBuilder builder in this.mActionBuilders)
                {
                    this.lstActions.Items.Add(builder);
                }

                // Builders are found again by reference. A builder that was selected but no longer
                // exists gets index -1 and is skipped; if the active one is gone, SelectedIndex is
                // left alone.
                if (keepSelectedBuilder)
                {
                    int newActiveIndex = -1;
                    foreach (ActionBuilder builder in selectedBuilders)
                    {
                        int index = this.lstActions.Items.IndexOf(builder);
                        if (builder == activeBuilder)
                        {
                            newActiveIndex = index;
                        }

                        if (index >= 0)
                        {
                            this.lstActions.SetSelected(index, true);
                        }
                    }

                    if (newActiveIndex != -1)
                    {
                        this.lstActions.SelectedIndex = newActiveIndex;
                    }
                }

                // The row under a tooltip may have changed, so the tooltip is rebuilt with force,
                // or cleared when its index is now out of range.
                if (this.mToolTipIndex >= 0 && this.mToolTipIndex < this.lstActions.Items.Count)
                {
                    this.updateToolTip(this.mToolTipIndex, this.mToolTipType, true);
                }
                else
                {
                    this.updateToolTip(-1, ToolTipType.ValidationErrors, false);
                }
            }
            finally
            {
                this.lstActions.EndUpdate();
                this.resumeChangeEvent();
            }
        }

        /// <summary>
        /// Collection changes may come from another thread. Invoke marshals the call to the UI
        /// thread and waits for it before returning.
        /// </summary>
        private void mActionBuilders_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler<ListChangedEventArgs>(this.mActionBuilders_ListChanged), new object[] { sender, e });
                return;
            }

            switch (e.ListChangedType)
            {
                // A single row is inserted when NewIndex is between 0 and the current row count
                // inclusive; any other index falls back to a rebuild that keeps the selection.
                case ListChangedType.ItemAdded:
                    try
                    {
                        this.suspendChangeEvent();
                        if (e.NewIndex >= 0 && e.NewIndex <= this.lstActions.Items.Count)
                        {
                            this.lstActions.Items.Insert(e.NewIndex, this.mActionBuilders[e.NewIndex]);
                        }
                        else
                        {
                            this.rebuildActionList(true);
                        }
                    }
                    finally
                    {
                        this.resumeChangeEvent();
                    }

                    // A new builder may raise the highest step number and widen the number column.
                    this.resizeColumns();
                    break;
                // Deleting a row would otherwise shift or lose the selection, so the selected
                // indices and the first selected index are recorded first and remapped after
                // removal.
                case ListChangedType.ItemDeleted:
                    if (e.NewIndex >= 0 && e.NewIndex < this.lstActions.Items.Count)
                    {
                        List<int> indexes = new List<int>(this.lstActions.SelectedIndices.Count);
                        foreach (int index in this.lstActions.SelectedIndices)
                        {
                            indexes.Add(index);
                        }

                        int oldActiveIndex = this.lstActions.SelectedIndex;
                        try
                        {
                            this.suspendChangeEvent();
                            this.lstActions.Items.RemoveAt(e.NewIndex);

                            this.lstActions.ClearSelected();
                            foreach (int index in indexes)
                            {
                                // Example: with rows {1, 3, 4} selected and row 3 deleted, the
                                // selection becomes {1, 3}; the deleted row drops out of the
                                // selection.
                                int offsetIndex = getOffsetIndex(index, e.NewIndex);
                                if (offsetIndex >= 0 && offsetIndex < this.lstActions.Items.Count)
                                {
                                    this.lstActions.SetSelected(offsetIndex, true);
                                }
                            }

                            int newActiveIndex = getOffsetIndex(oldActiveIndex, e.NewIndex);
                            if (newActiveIndex >= 0 && newActiveIndex < this.lstActions.Items.Count)
                            {
                                this.lstActions.SelectedIndex = newActiveIndex;
                            }
                        }
                        finally
                        {
                            this.resumeChangeEvent();
                        }
                    }
                    else
                    {
                        this.rebuildActionList(true);
                    }

                    this.resizeColumns();
                    break;
                // Moves and resets are not patched row by row; a full rebuild that keeps the
                // selection is used instead.
                case ListChangedType.ItemMoved:
                    this.rebuildActionList(true);
                    this.resizeColumns();
                    break;
                case ListChangedType.Reset:
                    this.rebuildActionList(true);
                    this.resizeColumns();
                    break;
                // The row object is replaced in place only when NewIndex is valid for both the
                // list and the collection; otherwise the list is rebuilt. The whole list is
                // invalidated.
                case ListChangedType.ItemChanged:
                    if (e.NewIndex >= 0 && e.NewIndex < this.lstActions.Items.Count && e.NewIndex < this.mActionBuilders.Count)
                    {
                        try
                        {
                            this.suspendChangeEvent();
                            this.lstActions.Items[e.NewIndex] = this.mActionBuilders[e.NewIndex];
                            this.lstActions.Invalidate();
                        }
                        finally
                        {
                            this.resumeChangeEvent();
                        }
                    }
                    else
                    {
                        this.rebuildActionList(true);
                    }

                    break;
                // Schema changes do not affect what the rows show, so they are ignored.
                case ListChangedType.PropertyDescriptorAdded:
                case ListChangedType.PropertyDescriptorDeleted:
                case ListChangedType.PropertyDescriptorChanged:
                    break;
                // Any other change type falls back to a full rebuild with column resizing.
                default:
                    this.rebuildActionList(true);
                    this.resizeColumns();
                    break;
            }
        }

        /// <summary>
        /// Maps an index from before a removal to after it. With row 3 removed: 5 becomes 4, 1
        /// stays 1, and 3 becomes -1 because that row is gone.
        /// </summary>
        private static int getOffsetIndex(int oldIndex, int removedIndex)
        {
            if (oldIndex > removedIndex)
            {
                return oldIndex - 1;
            }
            else if (oldIndex < removedIndex)
            {
                return oldIndex;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Only the affected row is repainted. An item that is not shown is ignored.
        /// </summary>
        private void mActionBuilders_ItemDisplayStateChanged(object sender, ListItemChangedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler<ListItemChangedEventArgs>(this.mActionBuilders_ItemDisplayStateChanged), new object[] { sender, e });
                return;
            }

            if (e != null && e.Item != null)
            {
                this.invalidateItem(e.Item);
            }
        }

        private void invalidateItem(object item)
        {
            int index = this.lstActions.Items.IndexOf(item);
            if (index >= 0 && index < this.lstActions.Items.Count)
            {
                this.lstActions.Invalidate(this.lstActions.GetItemRectangle(index));
            }
        }

        /// <summary>
        /// Besides repainting the row, this forces the tooltip to refresh so an open validation
        /// tooltip shows the new errors.
        /// </summary>
        private void mActionBuilders_ItemValidationStateChanged(object sender, ListItemChangedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler<ListItemChangedEventArgs>(this.mActionBuilders_ItemValidationStateChanged), new object[] { sender, e });
                return;
            }

            if (e != null && e.Item != null)
            {
                this.invalidateItem(e.Item);
                this.updateToolTip(this.mToolTipIndex, this.mToolTipType, true);
            }
        }

        /// <summary>
        /// Shares mDefaultActionPaletteItemTable with getDefaultActionText. The first lookup for a
        /// type creates and caches its palette item.
        /// </summary>
        private Image getDefaultActionImage(ActionBuilder builder)
        {
            Type actionType = builder.Action.GetType();
            ActionPaletteItem item;
            if (!this.mDefaultActionPaletteItemTable.TryGetValue(actionType, out item))
            {
                item = new UpdateActionInfo(actionType).CreatePaletteItem();
                this.mDefaultActionPaletteItemTable.Add(actionType, item);
            }

            if (item != null)
            {
                return item.Image;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Falls back to the runtime type's Name when no palette item could be created.
        /// </summary>
        private string getDefaultActionText(ActionBuilder builder)
        {
            Type actionType = builder.Action.GetType();
            ActionPaletteItem item;
            if (!this.mDefaultActionPaletteItemTable.TryGetValue(actionType, out item))
            {
                item = new UpdateActionInfo(actionType).CreatePaletteItem();
                this.mDefaultActionPaletteItemTable.Add(actionType, item);
            }

            if (item != null)
            {
                return item.DisplayName;
            }
            else
            {
                return actionType.Name;
            }
        }

        /// <summary>
        /// Recomputes all column widths, then repaints the header. Only the number column is
        /// measured from content; the other widths are DPI-scaled constants or measured header
        /// captions.
        /// </summary>
        private void resizeColumns()
        {
            using (Graphics g = this.header.CreateGraphics())
            {
                SizeF dpiScaleFactor = new SizeF(g.DpiX / 96.0f, g.DpiY / 96.0f);

                // The widest step number belongs to the last builder that is not skipped. If every
                // builder is skipped, highIndex stays at Count - 1.
                if (this.mActionBuilders != null && this.mActionBuilders.Count > 0)
                {
                    int highIndex = this.mActionBuilders.Count - 1;
                    for (int actionIndex = this.mActionBuilders.Count - 1; actionIndex >= 0; actionIndex--)
                    {
                        if (!this.mActionBuilders.IsBuilderSkipped(this.mActionBuilders[actionIndex]))
                        {
                            highIndex = actionIndex;
                            break;
                        }
                    }

                    // Example: with 12 builders, the last two skipped and none skipped before
                    // them, row 9 shows number 10, and the column is sized to fit that text.
                    this.mLeftColumns[0].Width = TextRenderer.MeasureText(this.getActionDisplayNumber(highIndex), this.header.Font, Size.Empty, TextFormatFlags.NoPrefix | TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter).Width;
                }
                else
                {
                    this.mLeftColumns[0].Width = (int)Math.Ceiling(15 * dpiScaleFactor.Width);
                }

                // DPI-scaled fixed widths: at 120 DPI the factor is 1.25, giving a checkbox column
                // of ceil(25) = 25 and an icon column of ceil(32.5) = 33.
                this.mLeftColumns[1].Width = (int)Math.Ceiling(20 * dpiScaleFactor.Width);
                this.mLeftColumns[2].Width = (int)Math.Ceiling(26 * dpiScaleFactor.Width);
                // The validation column is the caption width plus 4, plus any extra height of the
                // real row over the core row height, but never less than 20 scaled pixels.
                this.mRightColumns[0].Width = Math.Max(TextRenderer.MeasureText(g, this.mRightColumns[0].Text, this.header.Font, Size.Empty, HeaderFormatFlags).Width + 4 + (this.lstActions.ItemHeight - this.lstActions.GetCoreItemHeight(g)), (int)Math.Ceiling(20 * dpiScaleFactor.Width));
                // The fill width is the minimum room kept for the description: the caption plus a
                // scaled margin of 4, but at least 60 scaled pixels.
                this.mFillColumn.Width = Math.Max(TextRenderer.MeasureText(g, this.mFillColumn.Text, this.header.Font, Size.Empty, HeaderFormatFlags).Width + (int)(Math.Ceiling(4 * dpiScaleFactor.Width)), (int)(Math.Ceiling(60 * dpiScaleFactor.Width)));
            }

            this.header.Invalidate();
        }

        /// <summary>
        /// Step numbers count only builders that are not skipped. With row 1 skipped, row 3 shows 3
        /// + 1 - 1 = 3. Skipped rows still have a number here, but drawListItem never draws it.
        /// </summary>
        private string getActionDisplayNumber(int index)
        {
            int skipped = 0;
            for (int scanIndex = 0; scanIndex < index; scanIndex++)
            {
                if (this.mActionBuilders.IsBuilderSkipped(this.mActionBuilders[scanIndex]))
                {
                    skipped++;
                }
            }

            return string.Format(CultureInfo.CurrentCulture, Resources.ActionListIndex, index + 1 - skipped);
        }

        /// <summary>
        /// An image set on the builder wins; otherwise the palette image for its action type is
        /// used, which may be null.
        /// </summary>
        private Image getActionDisplayImage(ActionBuilder builder)
        {
            Image image = builder.Image;
            if (image == null)
            {
                // Use the default image
                image = this.getDefaultActionImage(builder);
            }

            return image;
        }

        /// <summary>
        /// Priority is Description, then DisplayText, then the palette name of the action type.
        /// </summary>
        private string getActionDisplayText(ActionBuilder builder)
        {
            if (!string.IsNullOrEmpty(builder.Description))
            {
                return builder.Description;
            }
            else if (!string.IsNullOrEmpty(builder.DisplayText))
            {
                return builder.DisplayText;
            }
            else
            {
                return this.getDefaultActionText(builder);
            }
        }

        /// <summary>
        /// Each image is fetched from resources once per instance and kept until Dispose.
        /// </summary>
        private Image getActionValidationImage(ActionBuilder builder)
        {
            if (builder.IsValid)
            {
                if (this.mValidImage == null)
                {
                    this.mValidImage = Resources.ValidAction;
                }

                return this.mValidImage;
            }
            else
            {
                if (this.mInvalidImage == null)
                {
                    this.mInvalidImage = Resources.ValidActionNo;
                }

                return this.mInvalidImage;
            }
        }

        /// <summary>
        /// Safely update the rendering index
        /// </summary>
        /// <param name="index">The current index</param>
        private void updateDropIndex(int index)
        {
            // The indicator for slot k touches rows k-1 and k, so both the old and the new
            // neighbours must be invalidated.
            if (index != this.mDropIndex)
            {
                if (this.mDropIndex >= 0)
                {
                    // Slots more than one apart share no rows, so each slot's two rows are
                    // invalidated separately.
                    if (index > this.mDropIndex + 1 || index < this.mDropIndex - 1)
                    {
                        // Far enough away - don't try and invalidate them linearly
                        this.invalidateDropIndexItems(this.mDropIndex);
                        if (index >= 0)
                        {
                            this.invalidateDropIndexItems(index);
                        }
                    }
                    else
                    {
                        // The new index is within one of our current drop index, so invalidate the lot
                        int minIndex = Math.Max(Math.Min(index - 1, this.mDropIndex - 1), 0);
                        // Adjacent slots share a row, so one covering range is invalidated.
                        // Example: moving from slot 4 to slot 5 repaints rows 3 to 5, with the
                        // range clamped to valid rows.
                        int maxIndex = Math.Min(this.lstActions.Items.Count - 1, Math.Max(index, this.mDropIndex));

                        for (int i = minIndex; i <= maxIndex; i++)
                        {
                            this.lstActions.Invalidate(this.lstActions.GetItemRectangle(i));
                        }
                    }
                }
                else if (index >= 0)
                {
                    this.invalidateDropIndexItems(index);
                }

                this.mDropIndex = index;
            }
        }

        /// <summary>
        /// Redraw on updated drops
        /// </summary>
        /// <param name="dropIndex">The current index of the drop</param>
        private void invalidateDropIndexItems(int dropIndex)
        {
            // Slot 0 has no row above it, and slot Count has no row below it, so only rows that
            // exist are invalidated.
            if (dropIndex >= 0)
            {
                if (dropIndex > 0)
                {
                    this.lstActions.Invalidate(this.lstActions.GetItemRectangle(dropIndex - 1));
                }

                if (dropIndex <= this.lstActions.Items.Count - 1)
                {
                    this.lstActions.Invalidate(this.lstActions.GetItemRectangle(dropIndex));
                }
            }
        }

        /// <summary>
        /// Reports selection and active-builder changes against the last reported state. Both
        /// events can fire in one call, selection first.
        /// </summary>
        private void raiseChangeEventsIfNeeded()
        {
            int lastSelectedCount;

            if (this.mLastSelectedBuilders == null)
            {
                lastSelectedCount = 0;
            }
            else
            {
                lastSelectedCount = this.mLastSelectedBuilders.Count;
            }

            // Equal counts are compared position by position and by reference, so a reordered
            // selection counts as a change.
            bool selectionChanged = lastSelectedCount != this.SelectedBuilders.Count;
            if (!selectionChanged)
            {
                for (int i = lastSelectedCount - 1; i >= 0; i--)
                {
                    if (this.mLastSelectedBuilders[i] != this.SelectedBuilders[i])
                    {
                        selectionChanged = true;
                        break;
                    }
                }
            }

            if (selectionChanged)
            {
                // A copy is stored because SelectedBuilders is a live view of the list.
                this.mLastSelectedBuilders = new List<ActionBuilder>(this.SelectedBuilders);
                this.OnSelectedBuildersChanged(EventArgs.Empty);
            }

            ActionBuilder activeBuilder = this.ActiveBuilder;
            if (this.mLastActiveBuilder != activeBuilder)
            {
                this.mLastActiveBuilder = activeBuilder;
                this.OnActiveBuilderChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// While a batch is running, SelectedIndexChanged is ignored; resumeChangeEvent reports the
        /// net change afterwards.
        /// </summary>
        private void lstActions_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.mSuspendChangeEvent > 0)
            {
                return;
            }

            this.raiseChangeEventsIfNeeded();
        }

        private void lstActions_FontChanged(object sender, EventArgs e)
        {
            this.resetCommentFont();
        }

        /// <summary>
        /// Rebuilt whenever the list font changes so comment rows stay bold in the current
        /// typeface. The old font is disposed first.
        /// </summary>
        private void resetCommentFont()
        {
            if (this.mCommentFont != null)
            {
                this.mCommentFont.Dispose();
                this.mCommentFont = null;
            }

            if (this.lstActions != null && this.lstActions.Font != null)
            {
                this.mCommentFont = new Font(this.lstActions.Font, FontStyle.Bold);
            }
        }

        /// <summary>
        /// Paints one row from left to right: number, skip checkbox, icon with condition overlay,
        /// description, validation icon, and finally any drop indicator.
        /// </summary>
        private void drawListItem(Graphics g, Rectangle bounds, Rectangle outerBounds, Color foreColor, int index)
        {
            ActionBuilder builder = (ActionBuilder)this.lstActions.Items[index];

            // Alpha values for the icons. Skipped rows fade the icon to 80 and the overlay to 60;
            // other rows draw the icon at full opacity and the overlay at 200.
            const int selectedAlpha = 255;
            const int deselectedAlpha = 200;
            const int skippedAlpha = 80;
            const int skippedOverlayAlpha = 60;

            Rectangle rcCore = bounds;
            Rectangle rc = new Rectangle(bounds.X, rcCore.Y, this.mLeftColumns[0].Width, rcCore.Height);

            int alpha;
            int overlayAlpha;

            // The checkbox shows the opposite of the skip flag: checked means the action runs.
            bool skipped = this.mActionBuilders.IsBuilderSkipped(builder);

            if (skipped)
            {
                alpha = skippedAlpha;
                overlayAlpha = skippedOverlayAlpha;
            }
            else
            {
                alpha = selectedAlpha;
                overlayAlpha = deselectedAlpha;
            }

            using (SolidBrush brush = new SolidBrush(Color.FromArgb(alpha, foreColor)))
            {
                // Skipped rows have no step number, matching getActionDisplayNumber, which leaves
                // them out of the count.
                if (!skipped)
                {
                    TextRenderer.DrawText(g, this.getActionDisplayNumber(index), this.lstActions.Font, rc, foreColor, this.lstActions.BackColor, TextFormatFlags.NoPrefix | TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
                }

                // Icons are 16 pixels at 96 DPI, scaled per axis.
                Size imageSize = new Size((int)Math.Ceiling(16 * g.DpiX / 96.0f), (int)Math.Ceiling(16 * g.DpiY / 96.0f));

                rc = new Rectangle(rc.Right, rcCore.Y, this.mLeftColumns[1].Width, rcCore.Height);

                CheckBoxState state;
                // Disabled looks are used when skipping cannot be changed. Otherwise the pressed
                // look is used while the press and the pointer are on the same row, the hot look
                // while hovering with nothing pressed, and the normal look when another row's
                // checkbox is pressed.
                if (this.mAllowSetActionSkipping)
                {
                    if (this.mMouseOverCheckIndex == index)
                    {
                        if (this.mMouseDownCheckIndex == index)
                        {
                            if (!skipped)
                            {
                                state = CheckBoxState.CheckedPressed;
                            }
                            else
                            {
                                state = CheckBoxState.UncheckedPressed;
                            }
                        }
                        else if (this.mMouseDownCheckIndex == -1)
                        {
                            if (!skipped)
                            {
                                state = CheckBoxState.CheckedHot;
                            }
                            else
                            {
                                state = CheckBoxState.UncheckedHot;
                            }
                        }
                        else
                        {
                            if (!skipped)
                            {
                                state = CheckBoxState.CheckedNormal;
                            }
                            else
                            {
                                state = CheckBoxState.UncheckedNormal;
                            }
                        }
                    }
                    else
                    {
                        if (!skipped)
                        {
                            state = CheckBoxState.CheckedNormal;
                        }
                        else
                        {
                            state = CheckBoxState.UncheckedNormal;
                        }
                    }
                }
                else
                {
                    if (!skipped)
                    {
                        state = CheckBoxState.CheckedDisabled;
                    }
                    else
                    {
                        state = CheckBoxState.UncheckedDisabled;
                    }
                }

                // The checkbox sits 2 pixels in from the column's top-left corner.
                CheckBoxRenderer.DrawCheckBox(g, new Point(rc.X + 2, rc.Y + 2), state);

                // The icon starts 6 scaled pixels into its column. Faded icons are drawn through
                // an alpha colour matrix instead of directly.
                rc = new Rectangle(rc.Right, rcCore.Y, this.mLeftColumns[2].Width, rcCore.Height);
                Image image = this.getActionDisplayImage(builder);
                if (image != null)
                {
                    if (alpha == 255)
                    {
                        g.DrawImage(image, new Rectangle(rc.X + (int)Math.Ceiling(6 * g.DpiX / 96.0f), rc.Y, imageSize.Width, imageSize.Height));
                    }
                    else
                    {
                        using (ImageAttributes attributes = new ImageAttributes())
                        {
                            attributes.SetColorMatrix(getAlphaMatrix(alpha), ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                            g.DrawImage(image, new Rectangle(rc.X + (int)Math.Ceiling(6 * g.DpiX / 96.0f), rc.Y, imageSize.Width, imageSize.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
                        }
                    }
                }

                // Add in the condition overlay depending on whether state is skipped or not
                if (this.mActionBuilders != null && this.mActionBuilders.UseCondition(builder))
                {
                    // The overlay image comes from resources once and is shared by every instance.
                    if (mConditionOverlayImage == null)
                    {
                        mConditionOverlayImage = Resources.ActionConditionOverlay;
                    }

                    // With the current constants overlayAlpha is 200 or 60, so the overlay is
                    // drawn through the alpha matrix. It is shifted 3 scaled pixels to the left of
                    // the icon column.
                    if (overlayAlpha == 255)
                    {
                        g.DrawImage(mConditionOverlayImage, new Rectangle(rc.X + (int)Math.Ceiling(-3 * g.DpiX / 96.0f), rc.Y, imageSize.Width, imageSize.Height));
                    }
                    else
                    {
                        // Set ColorMatrix for overlay icon
                        using (ImageAttributes attributes = new ImageAttributes())
                        {
                            attributes.SetColorMatrix(getAlphaMatrix(overlayAlpha), ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                            g.DrawImage(mConditionOverlayImage, new Rectangle(rc.X + (int)Math.Ceiling(-3 * g.DpiX / 96.0f), rc.Y, imageSize.Width, imageSize.Height), 0, 0, mConditionOverlayImage.Width, mConditionOverlayImage.Height, GraphicsUnit.Pixel, attributes);
                        }
                    }
                }

                // descRight is first the icon column's right edge plus the minimum fill width. The
                // validation column is anchored to the row's right edge but pushed right when it
                // would eat into that minimum.
                int descRight = rc.Right;

                descRight += this.mFillColumn.Width;
                rc = new Rectangle(rcCore.Right - this.mRightColumns[0].Width, rcCore.Y, this.mRightColumns[0].Width, rcCore.Height);

                if (rc.Left < descRight)
                {
                    rc.X += descRight - rc.Left;
                }

                if (alpha == 255)
                {
                    g.DrawImage(this.getActionValidationImage(builder), new Rectangle(rc.X + ((rc.Width - imageSize.Width) / 2), rc.Y, imageSize.Width, imageSize.Height));
                }
                else
                {
                    // Set ColorMatrix for validity icon
                    using (ImageAttributes attributes = new ImageAttributes())
                    {
                        attributes.SetColorMatrix(getAlphaMatrix(alpha), ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                        Image action = this.getActionValidationImage(builder);
                        g.DrawImage(action, new Rectangle(rc.X + ((rc.Width - imageSize.Width) / 2), rc.Y, imageSize.Width, imageSize.Height), 0, 0, action.Width, action.Height, GraphicsUnit.Pixel, attributes);
                    }
                }

                // descRight goes back to the icon column's right edge, where the description
                // starts. The text is drawn only if space remains before the validation column.
                int descLeft = rc.Left;
                descRight -= this.mFillColumn.Width;
                if (descLeft > descRight)
                {
                    rc = new Rectangle(descRight, rcCore.Y, descLeft - descRight, rcCore.Height);
                    Font font;
                    // Comment actions are drawn in the bold comment font.
                    if (builder != null && builder.Action is Ralbevio.LannoRex.Update.Engine.CommentAction)
                    {
                        font = this.mCommentFont;
                    }
                    else
                    {
                        font = this.lstActions.Font;
                    }

                    TextRenderer.DrawText(g, this.getActionDisplayText(builder), font, rc, foreColor, this.lstActions.BackColor, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
                }
            }

            // Draw the drop indicator if required
            if (this.mDropIndex != -1)
            {
                // Slot equal to this row: the bar runs along the row's top edge with small
                // triangles at each end. The clip is replaced by outerBounds so the bar can reach
                // the row's outer edges.
                if (this.mDropIndex == index)
                {
                    g.SetClip(outerBounds, CombineMode.Replace);
                    using (Brush brush = new SolidBrush(Color.FromArgb(200, foreColor)))
                    {
                        int minX = outerBounds.X;
                        int minY = outerBounds.Y;
                        int maxX = outerBounds.Right;
                        // On the first row the bar moves down one pixel so it stays inside the
                        // list.
                        int offset = index == 0 ? 1 : 0;

                        int triangleSize = (int)Math.Ceiling(DragIndicatorTriangleSize * g.DpiX / 96.0f);
                        int triangleSizeY = (int)Math.Ceiling(DragIndicatorTriangleSize * g.DpiY / 96.0f);
                        int narrowHeight = (int)Math.Ceiling(DragIndicatorNarrowHeight * g.DpiY / 96.0f);

                        g.FillPolygon(brush, new Point[]
                        {
                            new Point(maxX, minY),
                            new Point(maxX, minY + triangleSizeY + narrowHeight + offset),
                            new Point(maxX - triangleSize, minY + narrowHeight + offset),
                            new Point(minX + triangleSize, minY + narrowHeight + offset),
                            new Point(minX, minY + triangleSizeY + narrowHeight + offset),
                            new Point(minX, minY)
                        }, FillMode.Winding);
                    }
                }
                else if (this.mDropIndex == index + 1)
                {
                    // Slot just below this row: the same shape is mirrored along the row's bottom
                    // edge.
                    g.SetClip(outerBounds, CombineMode.Replace);
                    using (Brush brush = new SolidBrush(Color.FromArgb(200, foreColor)))
                    {
                        int minX = outerBounds.X;
                        int maxY = outerBounds.Bottom;
                        int maxX = outerBounds.Right;
                        // On the last row the bar moves up one pixel so it stays inside the list.
                        int offset = index == this.lstActions.Items.Count - 1 ? 1 : 0;

                        int triangleSize = (int)Math.Ceiling(DragIndicatorTriangleSize * g.DpiX / 96.0f);
                        int triangleSizeY = (int)Math.Ceiling(DragIndicatorTriangleSize * g.DpiY / 96.0f);
                        int narrowHeight = (int)Math.Ceiling(DragIndicatorNarrowHeight * g.DpiY / 96.0f);

                        g.FillPolygon(brush, new Point[]
                        {
                            new Point(minX, maxY),
                            new Point(minX, maxY - triangleSizeY - narrowHeight - offset - 1),
                            new Point(minX + triangleSize + 1, maxY - narrowHeight - offset),
                            new Point(maxX - triangleSize - 2, maxY - narrowHeight - offset),
                            new Point(maxX, maxY - triangleSizeY - narrowHeight - offset - 1),
                            new Point(maxX, maxY),
                        }, FillMode.Winding);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the shared identity matrix with its alpha entry set to alpha / 255, so alpha 80
        /// scales each pixel's opacity to about 0.31.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        [SuppressMessage("Microsoft.Performance", "CA1502:AvoidExcessiveComplexity")]
        private static ColorMatrix getAlphaMatrix(int alpha)
        {
            float fAlpha = alpha / 255.0f;

            if (mAlphaMatrix == null)
            {
#pragma warning disable 1591
                float[][] m = new float[][]
                {
                    new float[] { 1, 0, 0, 0, 0 },
                    new float[] { 0, 1, 0, 0, 0 },
                    new float[] { 0, 0, 1, 0, 0 },
                    new float[] { 0, 0, 0, 1, 0 },
                    new float[] { 0, 0, 0, 0, 1 }
                };
#pragma warning restore 1591
                mAlphaMatrix = new ColorMatrix(m);
            }

            // Only the alpha-scaling entry changes; the colour channels pass through unchanged.
            mAlphaMatrix[3, 3] = fAlpha;

            return mAlphaMatrix;
        }

        /// <summary>
        /// Left press: records a possible drag start and detects presses on the skip checkbox.
        /// Right press: sets up the selection for a context action.
        /// </summary>
        private void lstActions_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The drag start is recorded only when a move could later be accepted, that is
                // when reordering is allowed and the selection is one run.
                if (this.mActionBuilders != null && this.mAllowActionReorder && this.SelectedBuilders.Contiguous)
                {
                    this.mDragStartPosition = e.Location;
                    this.mDragStartIndex = this.lstActions.SelectedIndex;
                }

                // The checkbox press is tracked only without modifiers, so Shift or Ctrl clicks in
                // that column still extend the selection normally.
                if (Control.ModifierKeys == Keys.None)
                {
                    int mouseDownIndex = this.lstActions.IndexFromPoint(e.Location);
                    if (mouseDownIndex >= 0 && mouseDownIndex < this.mActionBuilders.Count)
                    {
                        // The skip column spans from the end of the number column to the end of
                        // the checkbox column.
                        if (e.X >= this.mLeftColumns[0].Width && e.X < this.mLeftColumns[0].Width + this.mLeftColumns[1].Width)
                        {
                            if (this.lstActions.ClientRectangle.Contains(e.Location))
                            {
                                this.updateMouseDownCheckIndex(mouseDownIndex);
                            }
                        }
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // Right-clicking an unselected row selects it alone. Right-clicking a selected row
                // keeps the whole selection and only moves the caret there, making it active.
                int index = this.lstActions.IndexFromPoint(e.X, e.Y);
                if (index != ListBox.NoMatches && index < this.lstActions.Items.Count)
                {
                    if (!this.lstActions.GetSelected(index))
                    {
                        try
                        {
                            this.suspendChangeEvent();
                            this.lstActions.BeginUpdate();
                            this.lstActions.ClearSelected();
                            this.lstActions.SelectedIndex = index;
                        }
                        finally
                        {
                            this.lstActions.EndUpdate();
                            this.resumeChangeEvent();
                        }
                    }
                    else
                    {
                        this.setSelectedIndex(index);
                    }
                }
            }
        }

        private void lstActions_MouseMove(object sender, MouseEventArgs e)
        {
            // See if this is the start of a drag and drop event.

            if (this.lstActions.Items.Count >= 1 && this.mDragStartIndex != ListBox.NoMatches &&
                this.mAllowActionReorder && this.SelectedBuilders.Contiguous && this.mMouseDownCheckIndex == -1)
            {
                // A drag starts once the pointer has moved more than 3 pixels on either axis from
                // the press point.
                if (this.mDragStartPosition.HasValue &&
                    (Math.Abs(e.X - this.mDragStartPosition.Value.X) > 3 ||
                    Math.Abs(e.Y - this.mDragStartPosition.Value.Y) > 3))
                {
                    // Replace the native drag start handling that was potentially cancelled in one of our event handlers
                    try
                    {
                        // The synthetic button-up ends the list's own mouse handling before the
                        // drag begins. IsStartingDrag makes WndProc pass it straight through
                        // instead of collapsing a multiple selection.
                        this.lstActions.IsStartingDrag = true;
                        // lParam packs the client x coordinate into the low 16 bits and y into the
                        // high 16 bits, as in native mouse messages.
                        NativeMethods.SendMessage(
                            new HandleRef(this.lstActions, this.lstActions.Handle), NativeMethods.WM_LBUTTONUP,
                            getMouseKeys(), new IntPtr((e.X & 0xFFFF) | ((e.Y & 0xFFFF) << 16)));
                    }
                    finally
                    {
                        this.lstActions.IsStartingDrag = false;
                    }

                    // Clearing the start position stops further moves from starting a second drag.
                    this.mDragStartPosition = null;

                    // The data object carries two payloads: ActionCopyInfo for Ctrl-drag copies
                    // and ActionBuildListMoveInfo, the source list index plus sorted row indices,
                    // for plain moves.
                    DataObject data = new DataObject();
                    try
                    {
                        this.suspendChangeEvent();
                        this.lstActions.BeginUpdate();

                        ActionCopyInfo actionCopyInfo;
                        try
                        {
                            // The message box is shown and the method returns; the finally block
                            // still ends the update and resumes events.
                            actionCopyInfo = new ActionCopyInfo(this.SelectedBuilders, this.ActionBuilders, DragUtility.ApplicationDragId);
                        }
                        catch (InvalidOperationException)
                        {
                            // Because we clear the selection, the active builder may change instance,
                            // in which case we can no longer copy/paste it.
                            MessageBox.Show(this, Resources.Error_CannotDragActions, Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this, default(MessageBoxOptions)));
                            return;
                        }

                        data.SetData(typeof(ActionCopyInfo), actionCopyInfo);

                        List<int> selectedIndexes = new List<int>(this.lstActions.SelectedIndices.Count);
                        foreach (int index in this.lstActions.SelectedIndices)
                        {
                            selectedIndexes.Add(index);
                        }

                        selectedIndexes.Sort();

                        // Sorted indices let the drop side check contiguity and treat the first
                        // index as the start of the run.
                        data.SetData(typeof(ActionBuildListMoveInfo), new ActionBuildListMoveInfo(this.getActionListIndex(), selectedIndexes.ToArray()));
                    }
                    finally
                    {
                        this.lstActions.EndUpdate();
                        this.resumeChangeEvent();
                    }

                    // DoDragDrop runs until the drop ends, so DragDrop on this or another list has
                    // already handled the move when it returns.
                    this.DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Move);
                }
            }

            // Work out if the mouse is over a validation icon
            Point mouseLocation = new Point(e.X, e.Y);
            // Tooltip priority: validation errors over the validation column first, then the
            // condition text over the icon column. Anything else clears the tooltip.
            int listIndex = this.lstActions.IndexFromPoint(mouseLocation);
            bool toolTipShown = false;

            // Validation
            if (listIndex >= 0 && listIndex < this.mActionBuilders.Count)
            {
                // The validation column is found by measuring back from the list's width; a
                // tooltip is shown only when the row has at least one error.
                if (e.X >= this.lstActions.Width - this.mRightColumns[0].Width)
                {
                    if (this.lstActions.ClientRectangle.Contains(mouseLocation))
                    {
                        // Mouse is over the correct column
                        if (this.mActionBuilders[listIndex].ValidationErrors.Count > 0)
                        {
                            // substantial enough a condition to warrant a new tooltip
                            this.updateToolTip(listIndex, ToolTipType.ValidationErrors, false);
                            toolTipShown = true;
                        }
                    }
                }
            }

            // Condition
            int offsetX = this.mLeftColumns[0].Width + this.mLeftColumns[1].Width;
            // Only rows that use a condition show the condition tooltip.
            if (!toolTipShown && listIndex >= 0 && listIndex < this.mActionBuilders.Count)
            {
                if (e.X >= offsetX && e.X < offsetX + this.mLeftColumns[2].Width)
                {
                    if (this.lstActions.ClientRectangle.Contains(mouseLocation))
                    {
                        // Mouse is over the correct column
                        if (this.mActionBuilders.UseCondition(this.mActionBuilders[listIndex]))
                        {
                            // We're using a condition and the mouse is over the column
                            this.updateToolTip(listIndex, ToolTipType.Condition, false);
                            toolTipShown = true;
                        }
                    }
                }
            }

            if (!toolTipShown)
            {
                // clear tooltip
                this.updateToolTip(ListBox.NoMatches, ToolTipType.ValidationErrors, false);
            }

            // check hover skip state
            if (listIndex >= 0 && listIndex < this.mActionBuilders.Count)
            {
                // Hover tracking for the skip checkbox uses the same column bounds as MouseDown
                // and MouseUp.
                if (e.X >= this.mLeftColumns[0].Width && e.X < this.mLeftColumns[0].Width + this.mLeftColumns[1].Width)
                {
                    if (this.lstActions.ClientRectangle.Contains(mouseLocation))
                    {
                        this.updateMouseOverCheckIndex(listIndex);
                        return;
                    }
                }
            }

            this.updateMouseOverCheckIndex(ListBox.NoMatches);
        }

        /// <summary>
        /// The list can be the main one or any sublists in the deployment's lists of builders,
        /// so we have to hunt for the list's index.
        /// </summary>
        private int getActionListIndex()
        {
            // The index is found by comparing collections by reference with each project action
            // list; -1 means this collection is not one of them.
            BindingList<ProjectActionList> builderLists = this.ActionBuilders.Project.ActionLists;
            for (int i = 0; i < builderLists.Count; i++)
            {
                if (this.ActionBuilders == builderLists[i].ActionBuilders)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// drawListItem reads mMouseOverCheckIndex to choose the hot checkbox look.
        /// </summary>
        private void updateMouseOverCheckIndex(int newIndex)
        {
            this.lstActions.InvalidateItemPair(ref this.mMouseOverCheckIndex, newIndex, true);
        }

        /// <summary>
        /// Moving from no press to a pressed row locks the list's selection, so a click on the
        /// checkbox does not change which rows are selected. Resetting to NoMatches unlocks it, so
        /// every checkbox press must end with a call that passes NoMatches, as MouseUp does.
        /// </summary>
        private void updateMouseDownCheckIndex(int newIndex)
        {
            if (this.mMouseDownCheckIndex == ListBox.NoMatches && newIndex != ListBox.NoMatches)
            {
                this.lstActions.LockSelection();
            }

            this.lstActions.InvalidateItemPair(ref this.mMouseDownCheckIndex, newIndex, true);
            if (newIndex == ListBox.NoMatches)
            {
                this.lstActions.UnlockSelection();
            }
        }

        /// <summary>
        /// Builds the wParam for the synthetic button-up. With Ctrl held the result is 0x0008 |
        /// 0x0001 = 0x0009.
        /// </summary>
        private static IntPtr getMouseKeys()
        {
            int result = 0;

            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                result |= KeyStateShift;
            }

            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                result |= KeyStateControl;
            }

            // The left-button bit is always set because the message stands in for the release of a
            // left press.
            result |= KeyStateLeftButton;

            return new IntPtr(result);
        }

        /// <summary>
        /// Clears any pending drag, toggles skipping when press and release hit the same row's
        /// checkbox, then clears the pressed state.
        /// </summary>
        private void lstActions_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.mDragStartPosition = null;

                int mouseUpIndex = this.lstActions.IndexFromPoint(e.Location);

                if (mouseUpIndex >= 0 && mouseUpIndex < this.mActionBuilders.Count)
                {
                    if (e.X >= this.mLeftColumns[0].Width && e.X < this.mLeftColumns[0].Width + this.mLeftColumns[1].Width)
                    {
                        if (this.lstActions.ClientRectangle.Contains(e.Location) &&
                            this.mMouseDownCheckIndex == mouseUpIndex &&
                            this.mAllowSetActionSkipping)
                        {
                            // The top row is restored after the toggle so the list does not scroll
                            // under the user's click.
                            int savedTopIndex = this.lstActions.TopIndex;
                            try
                            {
                                this.lstActions.BeginUpdate();
                                this.mActionBuilders.SetIsBuilderSkipped(this.mActionBuilders[mouseUpIndex], !this.mActionBuilders.IsBuilderSkipped(this.mActionBuilders[mouseUpIndex]));
                            }
                            finally
                            {
                                this.lstActions.TopIndex = savedTopIndex;
                                this.lstActions.EndUpdate();
                            }
                        }
                    }
                }

                // The released row is repainted when it differs from the pressed row, so its
                // checkbox leaves any pressed or hot look.
                int oldMouseDownIndex = this.mMouseDownCheckIndex;
                this.updateMouseDownCheckIndex(ListBox.NoMatches);
                if (oldMouseDownIndex != mouseUpIndex && mouseUpIndex != ListBox.NoMatches)
                {
                    this.Invalidate(this.lstActions.GetItemRectangle(mouseUpIndex));
                }
            }
        }

        /// <summary>
        /// Leaving the list cancels a pending drag and clears the tooltip and hover state.
        /// </summary>
        private void lstActions_MouseLeave(object sender, EventArgs e)
        {
            this.mDragStartPosition = null;
            this.updateToolTip(ListBox.NoMatches, ToolTipType.ValidationErrors, false);
            this.updateMouseOverCheckIndex(ListBox.NoMatches);
        }

        /// <summary>
        /// Which text the shared tooltip shows: the row's validation errors or its condition.
        /// </summary>
        private enum ToolTipType
        {
            ValidationErrors,
            Condition,
        }

        /// <summary>
        /// A repeated request for the same row and kind is skipped unless force is set, which
        /// callers use after the content may have changed.
        /// </summary>
        private void updateToolTip(int newToolTipIndex, ToolTipType type, bool force)
        {
            if (!force && this.mToolTipIndex == newToolTipIndex && type == this.mToolTipType)
            {
                return;
            }

            this.mToolTipIndex = newToolTipIndex;
            this.mToolTipType = type;

            if (this.mToolTipIndex >= 0)
            {
                if (type == ToolTipType.ValidationErrors)
                {
                    ValidationErrorCollection errors = this.mActionBuilders[this.mToolTipIndex].ValidationErrors;
                    string[] result = new string[errors.Count];
                    // Several errors use the multiple-rule format for each line; one error uses
                    // the single-rule format. Lines are joined with newlines, and zero errors give
                    // empty text.
                    if (errors.Count > 1)
                    {
                        for (int i = errors.Count - 1; i >= 0; i--)
                        {
                            result[i] = string.Format(CultureInfo.CurrentCulture, Resources.ActionList_MultipleBrokenRule, errors[i].ErrorText);
                        }
                    }
                    else if (errors.Count > 0)
                    {
                        result[0] = string.Format(CultureInfo.CurrentCulture, Resources.ActionList_SingleBrokenRule, errors[0].ErrorText);
                    }

                    this.validationToolTip.SetToolTip(this.lstActions, string.Join(Environment.NewLine, result));
                    return;
                }
                else if (type == ToolTipType.Condition)
                {
                    // newToolTipIndex equals mToolTipIndex here, so the condition shown is the
                    // row's current condition.
                    this.validationToolTip.SetToolTip(this.lstActions, string.Format(CultureInfo.CurrentCulture, "This action will only execute if the following condition is met:\r\n{0}", this.mActionBuilders.Condition(this.mActionBuilders[newToolTipIndex])));
                    return;
                }
            }
            else
            {
                // A negative index removes the tooltip text from the list.
                this.validationToolTip.SetToolTip(this.lstActions, null);
            }
        }

        private void lstActions_DragEnter(object sender, DragEventArgs e)
        {
            this.updateDragState(e);
        }

        /// <summary>
        /// Chooses the drop effect from the payload and modifier keys. Palette items from this
        /// application copy, Ctrl with a copy payload copies, and a move payload from this
        /// application with no modifiers moves. Everything else is None.
        /// </summary>
        private void updateDragState(DragEventArgs e)
        {
            // The effect starts as None, so any path that matches nothing rejects the drop.
            e.Effect = DragDropEffects.None;

            if (this.mActionBuilders == null)
            {
                return;
            }

            // Palette drags take priority over copy and move payloads.
            if (e.Data.GetDataPresent(typeof(ActionDragInfo)))
            {
                ActionDragInfo dragInfo = (ActionDragInfo)e.Data.GetData(typeof(ActionDragInfo));
                if (DragUtility.IsApplicationItem(dragInfo))
                {
                    e.Effect = DragDropEffects.Copy;
                }
            }
            else
            {
                // Ctrl-copy only checks that an ActionCopyInfo is present. Plain moves also
                // require the payload to come from this application.
                if ((e.KeyState & KeyStateControl) == KeyStateControl)
                {
                    if (e.Data.GetDataPresent(typeof(ActionCopyInfo)))
                    {
                        e.Effect = DragDropEffects.Copy;
                    }
                }
                else if ((e.KeyState & (KeyStateAlt | KeyStateShift | KeyStateControl)) == 0)
                {
                    // Any of Alt, Shift or Ctrl disables a move.
                    if (e.Data.GetDataPresent(typeof(ActionBuildListMoveInfo)))
                    {
                        ActionBuildListMoveInfo buildMoveInfo = (ActionBuildListMoveInfo)e.Data.GetData(typeof(ActionBuildListMoveInfo));

                        if (DragUtility.IsApplicationItem(buildMoveInfo))
                        {
                            e.Effect = DragDropEffects.Move;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tracks the insertion slot, refreshes the effect for the current keys and auto-scrolls
        /// near the edges.
        /// </summary>
        private void lstActions_DragOver(object sender, DragEventArgs e)
        {
            // Leaves early when the current effect is None, so no indicator is drawn for rejected
            // data.
            if (this.mActionBuilders == null || e.Effect == DragDropEffects.None)
            {
                return;
            }

            System.Drawing.Point mouseLoc = this.lstActions.PointToClient(new System.Drawing.Point(e.X, e.Y));
            int newDropIndex = this.lstActions.IndexFromPoint(mouseLoc);

            // The lower half of a row targets the slot after it. With ItemHeight 16 and y = 41, 41
            // % 16 = 9 > 8, so row 2 gives slot 3.
            if (newDropIndex >= 0 && mouseLoc.Y % this.lstActions.ItemHeight > this.lstActions.ItemHeight / 2)
            {
                newDropIndex++;
            }
            else if (newDropIndex == ListBox.NoMatches)
            {
                // Below the last row the slot is Count, meaning append.
                newDropIndex = this.lstActions.Items.Count;
            }

            this.updateDropIndex(newDropIndex);

            this.updateDragState(e);

            // Check to see if the tree should auto scroll
            DateTime now = DateTime.Now;
            // At most one row is scrolled per DragDelay: down when within one row of the bottom,
            // up when within one row of the top and not already at the top.
            if (now - this.mDragStartTime > DragDelay)
            {
                this.mDragStartTime = now;

                // Scroll down?
                if (mouseLoc.Y > this.lstActions.ClientSize.Height - this.lstActions.ItemHeight)
                {
                    this.lstActions.TopIndex++;
                }

                // scroll up
                else if (mouseLoc.Y < this.lstActions.ItemHeight && this.lstActions.TopIndex > 0)
                {
                    this.lstActions.TopIndex--;
                }
            }
        }

        private void lstActions_DragDrop(object sender, DragEventArgs e)
        {
            // Get the drop index
            int dropIndex = this.mDropIndex;

            // The slot is read before the indicator is cleared, since clearing resets mDropIndex
            // to NoMatches.
            this.updateDropIndex(ListBox.NoMatches);
            if (this.mActionBuilders == null)
            {
                return;
            }
            else if (e.Data.GetDataPresent(typeof(ActionDragInfo)) && this.mAllowNewActions)
            {
                ActionDragInfo dragInfo = (ActionDragInfo)e.Data.GetData(typeof(ActionDragInfo));

                // Palette drops are not inserted here. ActionDropped reports the action type and
                // slot so a listener can create the action, and only types assignable to
                // UpdateAction are reported.
                if (DragUtility.IsApplicationItem(dragInfo) && typeof(Ralbevio.LannoRex.Update.Engine.Core.UpdateAction).IsAssignableFrom(dragInfo.PaletteItem.ActionType))
                {
                    this.OnActionDropped(new ActionDroppedEventArgs(dragInfo.PaletteItem.ActionType, dropIndex));
                }
            }
            else if ((e.KeyState & (KeyStateAlt | KeyStateShift | KeyStateControl)) == 0)
            {
                // Plain drops with no modifier keys are moves.
                if (e.Data.GetDataPresent(typeof(ActionBuildListMoveInfo)) && this.mAllowActionReorder)
                {
                    ActionBuildListMoveInfo buildInfo = (ActionBuildListMoveInfo)e.Data.GetData(typeof(ActionBuildListMoveInfo));

                    if (DragUtility.IsApplicationItem(buildInfo))
                    {
                        if (dropIndex == ListBox.NoMatches)
                        {
                            return;
                        }

                        // move builds within the same list from which they originated
                        int[] sourceIndexes = buildInfo.GetSourceIndexes();
                        // A source list index of -1 marks a payload without list information; its
                        // rows are checked against this list and it is treated as coming from
                        // here.
                        int sourceListIndex = buildInfo.SourceListIndex;

                        int actionListIndex = this.getActionListIndex();

                        ActionBuilderCollection sourceCollection;
                        if (sourceListIndex == -1)
                        {
                            // Old style index; deprecated
                            foreach (int sourceIndex in sourceIndexes)
                            {
                                if (sourceIndex < 0 || sourceIndex >= this.lstActions.Items.Count)
                                {
                                    return;
                                }
                            }

                            sourceListIndex = actionListIndex;
                        }

                        if (sourceListIndex == actionListIndex)
                        {
                            // Dropping into the slot directly before or after any source row
                            // leaves the order unchanged, so nothing is done. With rows 3–4
                            // dragged, slots 3, 4 and 5 do nothing.
                            foreach (int sourceIndex in sourceIndexes)
                            {
                                if (sourceIndex == dropIndex || sourceIndex + 1 == dropIndex)
                                {
                                    // No-op
                                    return;
                                }

                                if (sourceIndex < 0 || sourceIndex >= this.lstActions.Items.Count)
                                {
                                    return;
                                }
                            }

                            sourceCollection = this.ActionBuilders;
                        }
                        else
                        {
                            // move builders between action lists
                            if (sourceListIndex < 0 || sourceListIndex >= this.ActionBuilders.Project.ActionLists.Count)
                            {
                                // A source list outside the project's lists, or any row index
                                // outside that list, cancels the drop.
                                return;
                            }

                            ProjectActionList subscribedActionList = this.ActionBuilders.Project.ActionLists[sourceListIndex];
                            foreach (int sourceIndex in sourceIndexes)
                            {
                                if (sourceIndex < 0 || sourceIndex >= subscribedActionList.ActionBuilders.Count)
                                {
                                    return;
                                }
                            }

                            sourceCollection = subscribedActionList.ActionBuilders;
                        }

                        // Only a single unbroken run of rows can be moved.
                        if (!isContiguous(sourceIndexes))
                        {
                            return;
                        }

                        this.moveBuilders(sourceCollection, sourceIndexes, dropIndex);
                    }
                }
            }
            else if ((e.KeyState & KeyStateControl) == KeyStateControl)
            {
                // Ctrl drops copy: the builders are recreated for this project and inserted at the
                // slot.
                if (e.Data.GetDataPresent(typeof(ActionCopyInfo)) && this.mAllowNewActions)
                {
                    ActionCopyInfo copyInfo = (ActionCopyInfo)e.Data.GetData(typeof(ActionCopyInfo));

                    if (dropIndex == ListBox.NoMatches)
                    {
                        return;
                    }

                    KeyValuePair<ActionBuilder, CopiedActionInfo>[] builders;
                    try
                    {
                        builders = copyInfo.RecreateBuilders(this.ActionBuilders.Project);
                    }
                    catch (Exception ex)
                    {
                        // Errors from reflection-based creation are unwrapped to the innermost
                        // cause so the message shows the real error.
                        while (ex is System.Reflection.TargetInvocationException && ex.InnerException != null)
                        {
                            ex = ex.InnerException;
                        }

                        MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, Resources.PasteActions_Error, ex.Message), Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this, default(MessageBoxOptions)));
                        return;
                    }

                    this.insertBuilders(builders, dropIndex);
                }
            }
        }

        /// <summary>
        /// True when each index is one more than the one before. [2, 3, 4] passes, [2, 4] fails,
        /// and an empty or single-item array passes.
        /// </summary>
        private static bool isContiguous(int[] sourceIndexes)
        {
            int startIndex = -1;
            for (int i = 0; i < sourceIndexes.Length; i++)
            {
                if (startIndex == -1)
                {
                    startIndex = sourceIndexes[i];
                }
                else
                {
                    int candidateIndex = sourceIndexes[i];
                    if (candidateIndex != startIndex + 1)
                    {
                        return false;
                    }

                    startIndex = candidateIndex;
                }
            }

            return true;
        }

        /// <summary>
        /// Moves builders from sourceCollection, which may be another action list, into this list
        /// at dropIndex as one undo step. It selects them afterwards and raises BuilderMoved.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Catch all exception conditions and provide a message dialog to inform user.")]
        private void moveBuilders(ActionBuilderCollection sourceCollection, int[] sourceIndexes, int dropIndex)
        {
            // Refusing here makes every path (keys, buttons and drops) obey AllowActionReorder.
            if (!this.mAllowActionReorder)
            {
                return;
            }

            try
            {
                this.suspendChangeEvent();
                this.lstActions.BeginUpdate();

                using (((BasicUndoManager)this.mActionBuilders.Project.ActionsUndoManager).BeginTransaction(Resources.UndoTransaction_MoveActions))
                {
                    // Skip and condition state is stored per collection, so it is captured before
                    // removal and reapplied after insertion, including when moving between lists.
                    KeyValuePair<ActionBuilder, CopiedActionInfo>[] buildersToMove = new KeyValuePair<ActionBuilder, CopiedActionInfo>[sourceIndexes.Length];

                    for (int x = 0; x < sourceIndexes.Length; x++)
                    {
                        ActionBuilder builder = sourceCollection[sourceIndexes[x]];
                        buildersToMove[x] = new KeyValuePair<ActionBuilder, CopiedActionInfo>(builder, new CopiedActionInfo(sourceCollection.IsBuilderSkipped(builder), sourceCollection.UseCondition(builder),
                            sourceCollection.Condition(builder)));
                    }

                    // Builders are removed by reference, so removing one does not change which
                    // builders the later removals target.
                    foreach (KeyValuePair<ActionBuilder, CopiedActionInfo> oldBuilder in buildersToMove)
                    {
                        sourceCollection.Remove(oldBuilder.Key);
                    }

                    // Within the same list, a slot after the run shifts up by the number of
                    // removed rows. A slot in another list keeps its value.
                    if (dropIndex > sourceIndexes[0] && sourceCollection == this.mActionBuilders)
                    {
                        dropIndex -= buildersToMove.Length;
                    }

                    // Only the moved builders end up selected, in their original order.
                    this.lstActions.ClearSelected();
                    for (int x = 0; x < buildersToMove.Length; x++)
                    {
                        this.mActionBuilders.Insert(dropIndex + x, buildersToMove[x].Key);
                        this.mActionBuilders.SetIsBuilderSkipped(buildersToMove[x].Key, buildersToMove[x].Value.IsSkipped);
                        this.mActionBuilders.SetUseCondition(buildersToMove[x].Key, buildersToMove[x].Value.UseCondition);
                        this.mActionBuilders.SetCondition(buildersToMove[x].Key, buildersToMove[x].Value.Condition);
                        this.lstActions.SetSelected(dropIndex + x, true);
                    }

                    // The caret goes to the first moved row, making it the active builder.
                    this.setSelectedIndex(dropIndex);
                }
            }
            finally
            {
                this.lstActions.EndUpdate();
                this.resumeChangeEvent();
                // BuilderMoved is raised from finally, so listeners hear about it even when the
                // move throws part way.
                this.OnBuilderMoved(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Moves the list's caret, which ActiveBuilder reads, and reports changes unless a batch is
        /// running.
        /// </summary>
        private void setSelectedIndex(int index)
        {
            // An lParam of 1 tells the list to scroll only until the item is at least partly
            // visible.
            NativeMethods.SendMessage(new HandleRef(this.lstActions, this.lstActions.Handle), NativeMethods.LB_SETCARETINDEX, new IntPtr(index), new IntPtr(1));
            if (this.mSuspendChangeEvent == 0)
            {
                this.raiseChangeEventsIfNeeded();
            }
        }

        /// <summary>
        /// The indicator is removed when the drag leaves without dropping.
        /// </summary>
        private void lstActions_DragLeave(object sender, EventArgs e)
        {
            this.updateDropIndex(ListBox.NoMatches);
        }

        private void lstActions_KeyDown(object sender, KeyEventArgs e)
        {
            // Simple hack to propagate keyboard events
            this.OnKeyDown(e);
        }

        private void lstActions_KeyUp(object sender, KeyEventArgs e)
        {
            // Simple hack to propagate keyboard events
            this.OnKeyUp(e);
        }

        /// <summary>
        /// The four On methods look up their delegate in Events by key and invoke it when one is
        /// registered.
        /// </summary>
        protected virtual void OnActiveBuilderChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)this.Events[ActiveBuilderChangedEvent];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnSelectedBuildersChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)this.Events[SelectedBuildersChangedEvent];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnActionDropped(ActionDroppedEventArgs e)
        {
            EventHandler<ActionDroppedEventArgs> handler = (EventHandler<ActionDroppedEventArgs>)this.Events[ActionDroppedEvent];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnBuilderMoved(EventArgs e)
        {
            EventHandler handler = (EventHandler)this.Events[BuilderMovedEvent];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Events are stored in Control.Events under the static keys, so no delegate field exists
        /// per event.
        /// </summary>
        public event EventHandler ActiveBuilderChanged
        {
            add { this.Events.AddHandler(ActiveBuilderChangedEvent, value); }
            remove { this.Events.RemoveHandler(ActiveBuilderChangedEvent, value); }
        }

        public event EventHandler SelectedBuildersChanged
        {
            add { this.Events.AddHandler(SelectedBuildersChangedEvent, value); }
            remove { this.Events.RemoveHandler(SelectedBuildersChangedEvent, value); }
        }

        public event EventHandler<ActionDroppedEventArgs> ActionDropped
        {
            add { this.Events.AddHandler(ActionDroppedEvent, value); }
            remove { this.Events.RemoveHandler(ActionDroppedEvent, value); }
        }

        public event EventHandler BuilderMoved
        {
            add { this.Events.AddHandler(BuilderMovedEvent, value); }
            remove { this.Events.RemoveHandler(BuilderMovedEvent, value); }
        }

        /// <summary>
        /// Builds the header, the list and the tooltip and wires the list's events to the handlers
        /// above. MultiExtended selection and OwnerDrawFixed drawing are what the selection and
        /// drawing code depend on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionList));
            this.header = new ActionList.HeaderControl();
            this.lstActions = new ActionList.ActionListBox();
            this.validationToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // header
            // 
            resources.ApplyResources(this.header, "header");
            this.header.Name = "header";
            // 
            // lstActions
            // 
            this.lstActions.AllowDrop = true;
            this.lstActions.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.lstActions, "lstActions");
            this.lstActions.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lstActions.FormattingEnabled = true;
            this.lstActions.Name = "lstActions";
            this.lstActions.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstActions.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lstActions_MouseUp);
            this.lstActions.DragOver += new System.Windows.Forms.DragEventHandler(this.lstActions_DragOver);
            this.lstActions.SelectedIndexChanged += new System.EventHandler(this.lstActions_SelectedIndexChanged);
            this.lstActions.FontChanged += new System.EventHandler(this.lstActions_FontChanged);
            this.lstActions.DragDrop += new System.Windows.Forms.DragEventHandler(this.lstActions_DragDrop);
            this.lstActions.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lstActions_MouseMove);
            this.lstActions.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstActions_MouseDown);
            this.lstActions.DragEnter += new System.Windows.Forms.DragEventHandler(this.lstActions_DragEnter);
            this.lstActions.MouseLeave += new System.EventHandler(this.lstActions_MouseLeave);
            this.lstActions.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstActions_KeyUp);
            this.lstActions.DragLeave += new System.EventHandler(this.lstActions_DragLeave);
            this.lstActions.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstActions_KeyDown);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lstActions);
            this.Controls.Add(this.header);
            this.Name = "ActionList";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Defines a class which encapsulates the information for a given column.
        /// </summary>
        private class ColumnInfo
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ColumnInfo"/> class.
            /// </summary>
            /// <param name="text">The text of the column.</param>
            /// <param name="width">The width of the column.</param>
            public ColumnInfo(string text, int width)
            {
                this.mText = text;
                this.mWidth = width;
            }


            /// <summary>
            /// Gets the text of the column.
            /// </summary>
            public string Text
            {
                get
                {
                    return this.mText;
                }
            }

            /// <summary>
            /// Gets or sets the width of the column.
            /// </summary>
            public int Width
            {
                get
                {
                    return this.mWidth;
                }

                // Set by resizeColumns; read by row drawing, the header and the mouse hit tests.
                set
                {
                    this.mWidth = value;
                }
            }

            private string mText;
            private int mWidth;
        }

        /// <summary>
        /// Header strip that paints the owner's column captions so they line up with the list's
        /// columns.
        /// </summary>
        private class HeaderControl : Control
        {
            private ActionList mOwner;

            public HeaderControl()
            {
                // The header is not selectable, so it never takes focus from the list.
                this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
                this.SetStyle(ControlStyles.Selectable, false);
            }

            public void SetOwner(ActionList owner)
            {
                this.mOwner = owner;
            }

            protected override void OnFontChanged(EventArgs e)
            {
                base.OnFontChanged(e);
                // Reapplying the current bounds makes SetBoundsCore recompute the height for the
                // new font.
                this.SetBounds(this.Left, this.Top, this.Width, this.Height);
            }

            public override Size GetPreferredSize(Size proposedSize)
            {
                Size result = base.GetPreferredSize(proposedSize);

                using (Graphics g = this.CreateGraphics())
                {
                    // The height is the font height plus 2 pixels, whatever height was requested.
                    result.Height = (int)Math.Ceiling(this.Font.GetHeight(g)) + 2;
                }

                return result;
            }

            protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
            {
                // Every bounds change forces the preferred height, so docking or layout cannot
                // stretch the header.
                base.SetBoundsCore(x, y, width, this.GetPreferredSize(new Size(width, height)).Height, specified);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);

                // Nothing is painted until ActionList calls SetOwner.
                if (this.mOwner == null)
                {
                    return;
                }

                bool useStyles = VisualStyleInformation.IsEnabledByUser;

                // The difference between the header and list widths, such as a vertical scrollbar,
                // is added to the first right column. With a 300-pixel header and a 283-pixel list
                // client area, that column widens by 17.
                Rectangle clientRect = this.ClientRectangle;

                // Fix the offset so that the header columns line up with the item columns
                int offset = clientRect.Width - this.mOwner.lstActions.ClientRectangle.Width;
                clientRect.Height -= 1;

                if (!useStyles)
                {
                    ControlPaint.DrawBorder3D(e.Graphics, clientRect, Border3DStyle.RaisedInner, Border3DSide.Bottom);
                }

                // Left columns are drawn from x = 0, and only the first uses the left-edge header
                // style.
                int rightDrawLimit = this.mOwner.mLeftColumns.Count;

                int offsetX = 0;
                for (int i = 0; i < rightDrawLimit; i++)
                {
                    ColumnInfo info = this.mOwner.mLeftColumns[i];
                    Rectangle rc = new Rectangle(offsetX, clientRect.Y, info.Width, clientRect.Height);
                    this.drawItem(e.Graphics, info, i == 0, false, useStyles, rc, e.ClipRectangle);
                    offsetX = rc.Right;
                }

                // offsetX temporarily includes the minimum fill width, so right columns cannot
                // overlap it.
                if (this.mOwner.mFillColumn != null)
                {
                    offsetX += this.mOwner.mFillColumn.Width;
                }

                rightDrawLimit = this.mOwner.mRightColumns.Count;

                // Right columns are laid out leftwards from the right edge.
                int offsetXRight = clientRect.Right;

                for (int i = 0; i < rightDrawLimit; i++)
                {
                    ColumnInfo info = this.mOwner.mRightColumns[i];

                    int offsetWidth = info.Width;
                    // Only the first right column absorbs the width offset, and it uses the
                    // right-edge header style.
                    if (i == 0)
                    {
                        offsetWidth += offset;
                    }

                    Rectangle rc = new Rectangle(offsetXRight - offsetWidth, clientRect.Y, offsetWidth, clientRect.Height);

                    // A column that would overlap the minimum fill area is pushed right; once it
                    // starts beyond the right edge, the remaining columns are not drawn.
                    if (rc.Left < offsetX)
                    {
                        rc.X += offsetX - rc.Left;
                        if (rc.Left > clientRect.Right)
                        {
                            break;
                        }
                    }

                    this.drawItem(e.Graphics, info, false, i == 0, useStyles, rc, e.ClipRectangle);
                    offsetXRight = rc.Left;
                }

                // The fill caption takes whatever space remains between the left and right
                // columns, if any.
                if (this.mOwner.mFillColumn != null)
                {
                    offsetX -= this.mOwner.mFillColumn.Width;
                    if (offsetXRight > offsetX)
                    {
                        this.drawItem(e.Graphics, this.mOwner.mFillColumn, false, false, useStyles, new Rectangle(offsetX, clientRect.Y, offsetXRight - offsetX, clientRect.Height), e.ClipRectangle);
                    }
                }
            }

            /// <summary>
            /// Draws one header cell: a themed header element when available, otherwise a classic
            /// etched border. The text is inset 3 pixels.
            /// </summary>
            private void drawItem(Graphics g, ColumnInfo item, bool isLeft, bool isRight, bool useStyles, Rectangle itemBounds, Rectangle clipRectangle)
            {
                if (useStyles)
                {
                    VisualStyleElement selection;
                    // Edge cells try the ItemLeft or ItemRight element and fall back to the plain
                    // item element when the theme does not define it.
                    if (isLeft)
                    {
                        selection = VisualStyleElement.Header.ItemLeft.Normal;
                        try
                        {
                            if (!VisualStyleRenderer.IsElementDefined(selection))
                            {
                                selection = VisualStyleElement.Header.Item.Normal;
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            // This renderer is not available if we are running on Windows 2000, or
                            // the display uses Windows XP style but has visual styles disabled.
                            this.drawItem(g, item, isLeft, isRight, false, itemBounds, clipRectangle);
                            return;
                        }
                    }
                    else if (isRight)
                    {
                        selection = VisualStyleElement.Header.ItemRight.Normal;
                        try
                        {
                            if (!VisualStyleRenderer.IsElementDefined(selection))
                            {
                                selection = VisualStyleElement.Header.Item.Normal;
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            // This renderer is not available if we are running on Windows 2000, or
                            // the display uses Windows XP style but has visual styles disabled.
                            this.drawItem(g, item, isLeft, isRight, false, itemBounds, clipRectangle);
                            return;
                        }
                    }
                    else
                    {
                        selection = VisualStyleElement.Header.Item.Normal;
                    }

                    // If no renderer can be made, the cell is drawn again in classic style through
                    // a recursive call with useStyles false.
                    VisualStyleRenderer renderer = null;
                    try
                    {
                        if (VisualStyleRenderer.IsElementDefined(selection))
                        {
                            renderer = new VisualStyleRenderer(selection);
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // This renderer is not available if we are running on Windows 2000, or
                        // the display uses Windows XP style but has visual styles disabled.
                    }

                    if (renderer == null)
                    {
                        this.drawItem(g, item, isLeft, isRight, false, itemBounds, clipRectangle);
                        return;
                    }

                    renderer.DrawBackground(g, itemBounds, clipRectangle);
                }
                else
                {
                    // The classic style draws an etched right border and removes 3 pixels for it
                    // before the shared text inset.
                    ControlPaint.DrawBorder3D(g, itemBounds, Border3DStyle.Etched, Border3DSide.Right);
                    itemBounds.Width -= 3;
                }
                
                // The text starts 3 pixels in, and the width shrinks to match.
                itemBounds.X += 3;
                itemBounds.Width -= 3;

                TextRenderer.DrawText(g, item.Text, this.Font, itemBounds, this.ForeColor, Color.Transparent, HeaderFormatFlags);
            }

        }

        /// <summary>
        /// The inner list control. It delegates row drawing and Ctrl+Up/Down to its owner, paints
        /// placeholder text when empty, and filters native mouse messages so a multiple selection
        /// survives the press that starts a drag.
        /// </summary>
        private class ActionListBox : GradientSelectionListBox
        {
            public ActionList Owner;
            /// <summary>
            /// Row under the last plain left press, or -1. WndProc uses it to recognise moves onto
            /// the neighbouring row.
            /// </summary>
            private int mMouseDownIndex;
            /// <summary>
            /// Font for the empty-list placeholder: the list font's family at 20 points, bold. It
            /// is rebuilt when the font changes.
            /// </summary>
            private Font mEmptyFont;
            private bool mIsStartingDrag;

            public ActionListBox()
            {
                this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
                this.resetEmptyFont();
                this.mMouseDownIndex = -1;
            }

            /// <summary>
            /// Gets or sets a value indicating whether this instance is starting a drag operation (drag and drop).
            /// </summary>
            public bool IsStartingDrag
            {
                // Set only around the synthetic button-up that ActionList sends when a drag
                // begins.
                get { return this.mIsStartingDrag; }
                set { this.mIsStartingDrag = value; }
            }

            private void resetEmptyFont()
            {
                if (this.mEmptyFont != null)
                {
                    this.mEmptyFont.Dispose();
                    this.mEmptyFont = null;
                }

                if (this.Font != null)
                {
                    // The old font is disposed before the new one replaces it.
                    this.mEmptyFont = new Font(this.Font.FontFamily.Name, 20, FontStyle.Bold);
                }
            }

            protected override void OnFontChanged(EventArgs e)
            {
                base.OnFontChanged(e);
                this.resetEmptyFont();
            }

            private int itemFromPoint(int lParam)
            {
                // LB_ITEMFROMPOINT returns the item index in the low word and an outside-client
                // flag in the high word; masking keeps only the index.
                return (int)NativeMethods.SendMessage(new HandleRef(this, this.Handle), LB_ITEMFROMPOINT, IntPtr.Zero, new IntPtr(lParam)) & 0xFFFF;
            }

            /// <summary>
            /// Handles WM_PAINT for the empty placeholder and the left-button and mouse-move
            /// messages that keep a multiple selection draggable. Everything else goes to the base
            /// class.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                // BeginPaint/EndPaint are Windows calls; Mono paints the list itself.
                if (m.Msg == NativeMethods.WM_PAINT && Type.GetType("Mono.Runtime") == null)
                {
                    // With no rows, the whole client area is painted with centred grey placeholder
                    // text and the base paint is skipped.
                    if (this.Items.Count == 0 && this.mEmptyFont != null)
                    {
                        NativeMethods.PAINTSTRUCT ps;
                        NativeMethods.BeginPaint(this.Handle, out ps);
                        using (Graphics g = Graphics.FromHdc(ps.hdc))
                        {
                            using (StringFormat sf = new StringFormat())
                            {
                                sf.Alignment = StringAlignment.Center;
                                sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
                                sf.LineAlignment = StringAlignment.Center;
                                sf.Trimming = StringTrimming.EllipsisCharacter;

                                string text;

                                // The primary text is used when there is no collection or the
                                // collection is the project's first action list; other lists get
                                // the secondary text.
                                if (this.Owner.mActionBuilders == null || this.Owner.mActionBuilders == this.Owner.mActionBuilders.Project.ActionLists[0].ActionBuilders)
                                {
                                    text = Resources.ActionList_EmptyTextPrimary;
                                }
                                else
                                {
                                    text = Resources.ActionList_EmptyTextSecondary;
                                }

                                g.DrawString(text, this.mEmptyFont, SystemBrushes.GrayText, this.ClientRectangle, sf);
                            }
                        }

                        // Painting is finished here and the message is treated as handled.
                        NativeMethods.EndPaint(this.Handle, ref ps);
                        return;
                    }
                }
                else if (m.Msg == WM_LBUTTONDOWN)
                {
                    // Plain left press: pressing a row that is already part of a multiple
                    // selection is not passed to the base list, so the selection stays intact for
                    // dragging.
                    int keys = m.WParam.ToInt32();
                    if ((keys & KeyStateControl) == 0 && (keys & KeyStateShift) == 0)
                    {
                        int lParam = m.LParam.ToInt32();
                        // x is the low 16 bits of lParam and y is the high 16 bits.
                        int x = lParam & 0xFFFF;
                        int y = (int)((lParam & 0xFFFF0000L) >> 16);
                        int itemIndex = this.itemFromPoint(lParam);
                        if (itemIndex >= 0 && itemIndex < this.Items.Count)
                        {
                            this.mMouseDownIndex = itemIndex;
                            Rectangle itemRect = this.GetItemRectangle(itemIndex);
                            if (itemRect.Contains(x, y) && this.SelectedIndices.Count > 1 && this.SelectedIndices.Contains(itemIndex))
                            {
                                // Keep the multiple selection so that it can be dragged
                                this.SelectedIndices.Remove(itemIndex);
                                // The row's index is removed and added again. MouseDown is then
                                // raised by hand so ActionList still records the drag start.
                                this.SelectedIndices.Add(itemIndex);
                                this.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
                                return;
                            }
                        }
                        else
                        {
                            this.mMouseDownIndex = -1;
                        }
                    }
                }
                else if (m.Msg == NativeMethods.WM_LBUTTONUP)
                {
                    // A release always ends the press tracking.
                    this.mMouseDownIndex = -1;
                    int keys = m.WParam.ToInt32();
                    // The synthetic button-up sent at drag start skips this branch, so the
                    // selection is not collapsed before the drag.
                    if (!this.mIsStartingDrag && (keys & KeyStateControl) == 0 && (keys & KeyStateShift) == 0)
                    {
                        int lParam = m.LParam.ToInt32();
                        int x = lParam & 0xFFFF;
                        int y = (int)((lParam & 0xFFFF0000L) >> 16);
                        int itemIndex = this.itemFromPoint(lParam);
                        if (itemIndex >= 0 && itemIndex < this.Items.Count)
                        {
                            // A click on a selected row of a multiple selection that did not
                            // become a drag reduces the selection to that row; MouseUp is raised
                            // by hand.
                            if (this.GetItemRectangle(itemIndex).Contains(x, y) && this.SelectedIndices.Count > 1 && this.SelectedIndices.Contains(itemIndex))
                            {
                                // A click without a drag reduces the selection to the clicked item
                                for (int i = this.SelectedIndices.Count - 1; i >= 0; i--)
                                {
                                    if (this.SelectedIndices[i] != itemIndex)
                                    {
                                        this.SelectedIndices.Remove(this.SelectedIndices[i]);
                                    }
                                }

                                // Setting SelectedIndex after the removal loop puts the caret on
                                // the clicked row.
                                this.SelectedIndex = itemIndex;
                                this.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
                                return;
                            }
                        }
                    }
                }
                else if (m.Msg == WM_MOUSEMOVE && (m.WParam.ToInt32() & KeyStateLeftButton) == KeyStateLeftButton)
                {
                    // While the left button is held, a move onto a row directly above or below the
                    // pressed row is not passed to the base list. Only the managed MouseMove runs,
                    // so drag detection continues.
                    int lParam = m.LParam.ToInt32();
                    int x = lParam & 0xFFFF;
                    int y = (int)((lParam & 0xFFFF0000L) >> 16);
                    int itemIndex = this.itemFromPoint(lParam);
                    if (itemIndex >= 0 && itemIndex < this.Items.Count && Math.Abs(itemIndex - this.mMouseDownIndex) == 1)
                    {
                        this.OnMouseMove(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
                        return;
                    }
                }

                base.WndProc(ref m);
            }

            /// <summary>
            /// All row painting is done by the owner's drawListItem.
            /// </summary>
            protected override void DrawItemCore(Graphics g, Rectangle bounds, Rectangle outerBounds, Color foreColor, Color backColor, DrawItemState state, int index)
            {
                this.Owner.drawListItem(g, bounds, outerBounds, foreColor, index);
            }

            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                // Ctrl+Up and Ctrl+Down move the selection when reordering is allowed, the
                // selection is one run and there are at least two builders.
                if (this.Owner.mAllowActionReorder && this.Owner.SelectedBuilders.Contiguous && this.Owner.ActionBuilders.Count >= 2 &&
                    (keyData & Keys.Control) == Keys.Control)
                {
                    // Only the Control bit is removed, so Ctrl+Shift+Up does not equal Keys.Up and
                    // is left to the base class.
                    Keys keyCode = keyData & ~Keys.Control;
                    if (keyCode == Keys.Up)
                    {
                        // When a move is refused, false is returned without calling the base
                        // class.
                        return this.Owner.MoveSelectedBuildersUp();
                    }

                    if (keyCode == Keys.Down)
                    {
                        return this.Owner.MoveSelectedBuildersDown();
                    }
                }

                return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        /// <summary>
        /// Defines the collection of builders selected in the list.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Inherited from System.Windows.Forms Control naming conventions.")]
        public class SelectedBuilderCollection : IList<ActionBuilder>
        {
            /// <summary>
            /// Read-only IList view over the owner list's selected items. Every mutator throws
            /// NotSupportedException, and order and count come straight from the list.
            /// </summary>
            private ActionList mOwner;

            public SelectedBuilderCollection(ActionList owner)
            {
                this.mOwner = owner;
            }

            /// <summary>
            /// True when the selected rows form one unbroken run; an empty selection gives false
            /// and a single row gives true.
            /// </summary>
            public bool Contiguous
            {
                get
                {
                    if (this.Count == 0)
                    {
                        return false;
                    }
                    else if (this.Count == 1)
                    {
                        return true;
                    }

                    // The scan runs from the last row upwards. State 0 means no selected row seen
                    // yet, 1 means inside the run, and 2 means the run has ended; a selected row
                    // in state 2 proves a second run. With {1, 2, 5}: row 5 gives 1, row 4 gives
                    // 2, and row 2 returns false.
                    int state = 0;

                    // The ListView.SelectedIndices kept having other issues with the IEnumerator interface exposed by internal class SelectedIndexCollection, so went straight to the more range/index based messaging
                    for (int index = mOwner.lstActions.Items.Count - 1; index >= 0; index--)
                    {
                        if (state == 0)
                        {
                            if (mOwner.lstActions.GetSelected(index))
                            {
                                state = 1;
                            }
                        }
                        else if (state == 1)
                        {
                            if (!mOwner.lstActions.GetSelected(index))
                            {
                                state = 2;
                            }
                        }
                        else if (state == 2)
                        {
                            if (mOwner.lstActions.GetSelected(index))
                            {
                                return false;
                            }
                        }
                    }

                    return true;
                }
            }

            #region IList<ActionBuilder> Members

            /// <summary>
            /// Positions follow the order of the list's SelectedItems, which
            /// raiseChangeEventsIfNeeded also compares by.
            /// </summary>
            public int IndexOf(ActionBuilder item)
            {
                return this.mOwner.lstActions.SelectedItems.IndexOf(item);
            }

            public ActionBuilder this[int index]
            {
                get
                {
                    return (ActionBuilder)this.mOwner.lstActions.SelectedItems[index];
                }

                set
                {
                    // Not valid
                    throw new NotSupportedException();
                }
            }

            void IList<ActionBuilder>.Insert(int index, ActionBuilder item)
            {
                // Not valid to insert items
                throw new NotSupportedException();
            }

            void IList<ActionBuilder>.RemoveAt(int index)
            {
                // Not valid to remove items
                throw new NotSupportedException();
            }
            #endregion

            #region ICollection<ActionBuilder> Members

            void ICollection<ActionBuilder>.Add(ActionBuilder item)
            {
                // Not valid to add items
                throw new NotSupportedException();
            }

            void ICollection<ActionBuilder>.Clear()
            {
                throw new NotSupportedException();
            }

            public bool Contains(ActionBuilder item)
            {
                return this.mOwner.lstActions.SelectedItems.Contains(item);
            }

            /// <summary>
            /// RemoveSelectedBuilders copies through here to get a stable snapshot before removing.
            /// </summary>
            public void CopyTo(ActionBuilder[] array, int arrayIndex)
            {
                this.mOwner.lstActions.SelectedItems.CopyTo(array, arrayIndex);
            }

            /// <summary>
            /// Counted from SelectedIndices rather than SelectedItems.
            /// </summary>
            public int Count
            {
                get
                {
                    return this.mOwner.lstActions.SelectedIndices.Count;
                }
            }

            public bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }

            bool ICollection<ActionBuilder>.Remove(ActionBuilder item)
            {
                // Not valid to remove items
                throw new NotSupportedException();
            }

            #endregion

            #region IEnumerable<ActionBuilder> Members

            /// <summary>
            /// Wraps the non-generic enumerator of SelectedItems and casts each element to
            /// ActionBuilder.
            /// </summary>
            public IEnumerator<ActionBuilder> GetEnumerator()
            {
                return new EnumeratorWrapper<ActionBuilder>(this.mOwner.lstActions.SelectedItems.GetEnumerator());
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            #endregion

            #region EnumeratorWrapper<T> Class

            /// <summary>
            /// Adapts a non-generic enumerator to IEnumerator&lt;T&gt; by casting Current. Dispose
            /// does nothing because the wrapped enumerator holds nothing to release.
            /// </summary>
            private class EnumeratorWrapper<T> : IEnumerator<T>
            {
                private System.Collections.IEnumerator mBaseEnumerator;

                public EnumeratorWrapper(System.Collections.IEnumerator baseEnumerator)
                {
                    this.mBaseEnumerator = baseEnumerator;
                }

                public T Current
                {
                    get
                    {
                        return (T)this.mBaseEnumerator.Current;
                    }
                }


                void IDisposable.Dispose()
                {
                    // Do nothing...
                }

                object System.Collections.IEnumerator.Current
                {
                    get
                    {
                        return this.mBaseEnumerator.Current;
                    }
                }

                public bool MoveNext()
                {
                    return this.mBaseEnumerator.MoveNext();
                }

                public void Reset()
                {
                    this.mBaseEnumerator.Reset();
                }
            }

            #endregion
        }
    }
}
