/*
 * Edits the custom-updater settings of an UpdateProject: the updater file name, its arguments, an
 * allow-uncompressed flag and a list of extra file names. Assigning Project subscribes to the
 * project's PropertyChanged and ExtraFileNames.ListChanged events. Their handlers move to the UI
 * thread and then push model values into the controls through a callback table keyed by property
 * name. User edits flow the other way through the TextChanged and CheckedChanged handlers, which
 * write to the project unless mReadOnly is set. mIndexMap ties each model list index to its
 * ListViewItem, so single adds, changes and deletes can update the list view without a full
 * rebuild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;


namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    internal class CustomUpdaterProjectPane : UserControl, IProjectPane
    {
        /// <summary>
        /// Parameterless callback that copies one project property into its control; stored in
        /// mUpdateCallbackTable.
        /// </summary>
        private delegate void UpdateControlCallback();

        /// <summary>
        /// ListView whose last column is stretched to fill whatever client width the other columns
        /// leave, recomputed on every bounds change.
        /// </summary>
        private class AutoFillLastColumnListView : ListView
        {
            /// <summary>
            /// Client width used for the previous resize; -1 until the first SetBoundsCore call,
            /// which therefore always takes the grow branch.
            /// </summary>
            private int mLastWidth = -1;

            protected override void SetBoundsCore(int x,
                                                  int y,
                                                  int width,
                                                  int height,
                                                  BoundsSpecified specified)
            {
                // The vertical scroll bar width is always subtracted, whether or not a scroll bar
                // is showing, so the last column never runs under it.
                int neededClientWidth =
                    width - SystemInformation.VerticalScrollBarWidth;

                // When shrinking, the column is narrowed before the control is resized; when
                // growing, the control is resized first. In both cases the column is never wider
                // than the space the control has at that moment.
                if(mLastWidth != -1 && neededClientWidth < mLastWidth) {
                    /* The width of the client area has shrunk. That being
                     * the case, we need to resize the last column first
                     * to avoid some unseemly flashing. */

                    sizeLastColumn(neededClientWidth);

                    base.SetBoundsCore(x,
                                       y,
                                       width,
                                       height,
                                       specified);
                }
                else {
                    base.SetBoundsCore(x,
                                       y,
                                       width,
                                       height,
                                       specified);

                    sizeLastColumn(neededClientWidth);
                }

                // Remembered so the next call can tell a shrink from a grow.
                mLastWidth = neededClientWidth;
            }

            protected override void OnSystemColorsChanged(EventArgs e)
            {
                base.OnSystemColorsChanged(e);

                // Refits the last column after a system colour or metric change, using the current
                // Width.
                this.SizeLastColumn();
            }

            /// <summary>
            /// Public entry used by the pane after auto-sizing the other columns; measures from
            /// Width just as SetBoundsCore does.
            /// </summary>
            public void SizeLastColumn()
            {
                sizeLastColumn(this.Width - SystemInformation.VerticalScrollBarWidth);
            }

            private void sizeLastColumn(int clientWidth)
            {
                int totalWidthOfOtherColumns = 0;
                int lastColumn = this.Columns.Count - 1;

                // With no columns there is nothing to stretch.
                if(lastColumn == -1) {
                    return;
                }

                for(int columnIndex = 0;
                     columnIndex < lastColumn;
                     ++columnIndex)
                {
                    totalWidthOfOtherColumns += this.Columns[columnIndex].Width;
                }

                // Width left for the last column, minus a 4-pixel margin. Example: client width
                // 400 with other columns of 150 and 80 gives 400 - 230 - 4 = 166.
                int subwidth = clientWidth -
                               totalWidthOfOtherColumns -
                               4;

                // A negative or zero remainder clamps the column to width 0 and does not throw.
                if(subwidth > 0) {
                    this.Columns[lastColumn].Width = subwidth;
                }
                else {
                    this.Columns[lastColumn].Width = 0;
                }
            }
        }

        /// <summary>
        /// Case-insensitive, current-culture text comparer on one sub-item column, used as the list
        /// view's ListViewItemSorter.
        /// </summary>
        internal class SimpleColumnSorter : System.Collections.IComparer
        {
            /// <summary>
            /// Sub-item index to compare; -1 means no column is chosen and every pair compares
            /// equal.
            /// </summary>
            public int Column;
            public SortOrder Order;

            /// <summary>
            /// Starts with no sort column, so the list keeps insertion order until a header is
            /// clicked.
            /// </summary>
            public SimpleColumnSorter()
            {
                Column = -1;
            }

            public int Compare(object x, object y)
            {
                // Cast the objects to be compared to ListViewItem objects
                ListViewItem listviewX = (ListViewItem)x;
                ListViewItem listviewY = (ListViewItem)y;

                // Compare the two items
                int result;

                // The order becomes a sign multiplier: Ascending is 1, Descending is -1, and any
                // other order gives 0, which makes all items compare equal.
                if(this.Order == SortOrder.Ascending) {
                    result = 1;
                }
                else if(this.Order == SortOrder.Descending) {
                    result = -1;
                }
                else {
                    result = 0;
                }

                // Return the correct result depending on whether the column is ascending or descending.
                if(this.Column >= 0) {
                    // The "exists" column holds "True"/"False" text, so it sorts alphabetically
                    // like the other columns.
                    return result *
                           String.Compare(listviewX.SubItems[this.Column].Text,
                                          listviewY.SubItems[this.Column].Text,
                                          StringComparison.CurrentCultureIgnoreCase);
                }

                return 0;
            }
        }

        /// <summary>
        /// Maps a project property name to the callback that refreshes its control; built once in
        /// hookProject and reused across projects.
        /// </summary>
        private Dictionary<string, UpdateControlCallback> mUpdateCallbackTable;
        /// <summary>
        /// Shared with lvExtraFiles as its sorter; lvExtraFiles_ColumnClick changes its column and
        /// order.
        /// </summary>
        private SimpleColumnSorter mColumnSorter;
        private UpdateProject mProject;
        /// <summary>
        /// Disables editing controls and also blocks control-to-model writes; unhookProject sets it
        /// briefly while clearing controls.
        /// </summary>
        private bool mReadOnly;
        /// <summary>
        /// Model index in ExtraFileNames to the ListViewItem showing it; the list view's own order
        /// can differ because of sorting. Null while no project is hooked.
        /// </summary>
        private Dictionary<int, ListViewItem> mIndexMap;

        private IContainer components;
        private TabLookPanel pnlTop;
        private Label label1;
        private TextBox txtCustomUpdaterFileName;
        private Button btnBrowseForCustomUpdater;
        private Label label2;
        private Panel pnlNoError;
        private Panel pnlError;
        private Label label4;
        private PictureBox pictureBox2;
        private Label label3;
        private PictureBox pictureBox1;
        private GhostValueTextBox txtCustomUpdaterArguments;
        private Panel pnlBottom;
        private Label label5;
        private AutoFillLastColumnListView lvExtraFiles;
        private Panel panel2;
        private ImageList imageList;
        private ToolStripMenuItem tsmAddFiles;
        private ToolStripMenuItem tsmRemoveFiles;
        private ColumnHeader colFileName;
        private ColumnHeader colFileExists;
        private ColumnHeader colFilePath;
        private ToolStrip tsFiles;
        private ToolStripButton tsbAddFiles;
        private ToolStripButton tsbRemoveFiles;
        private ErrorProvider errorProvider;
        private OpenFileDialog ofdBrowseForUpdater;
        private OpenFileDialog ofdBrowseForExtraFile;
        private ContextMenuStrip mnuFiles;
        private Label label8;
        private PictureBox picHelp;
        private Label label6;
        private CheckBox chkAllowUncompressedFiles;
        private ToolTip toolTip;

        public CustomUpdaterProjectPane()
        {
            // The sorter is attached after the designer code runs, so at this point the list is
            // empty.
            InitializeComponent();

            this.mColumnSorter = new SimpleColumnSorter();

            this.lvExtraFiles.ListViewItemSorter = this.mColumnSorter;

            // With no items, this only stretches the last column.
            setColumnWidths();
        }

        protected override void Dispose(bool disposing)
        {
            // Detaching from the project first removes this control's handlers from the project's
            // events.
            if(disposing) {
                if(this.mProject != null) {
                    this.unhookProject();
                }

                // Walks backwards so RemoveAt does not shift the indices still to be visited; each
                // icon bitmap added by getFileImageIndex is disposed here.
                for(int imageIndex = this.imageList.Images.Count - 1;
                    imageIndex >= 0;
                    --imageIndex)
                {
                    Image image = this.imageList.Images[imageIndex];
                    this.imageList.Images.RemoveAt(imageIndex);
                    image.Dispose();
                }

                if(this.components != null) {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Switching projects unhooks the old one (clearing and disabling the panels), hooks the
        /// new one if it is not null, then reapplies read-only states. Assigning the same instance
        /// does nothing.
        /// </summary>
        public UpdateProject Project
        {
            get { return this.mProject; }
            set
            {
                if(value != this.mProject) {
                    if(this.mProject != null) {
                        this.unhookProject();
                    }

                    this.mProject = value;

                    if(this.mProject != null) {
                        this.hookProject();
                    }

                    this.setControlStates();
                }
            }
        }

        /// <summary>
        /// Changing the flag reapplies enabled and read-only states at once; writes from controls
        /// to the model are checked against it on every edit.
        /// </summary>
        public bool ReadOnly
        {
            get { return this.mReadOnly; }
            set
            {
                if(value != this.mReadOnly) {
                    this.mReadOnly = value;
                    this.setControlStates();
                }
            }
        }

        /// <summary>
        /// F1 opens the same help topic as the help picture and marks the event handled.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs e)
        {
            HelpUtility.ShowHelpTopic(HelpTopic.CustomUpdaterTab);
            e.Handled = true;
        }

        private void hookProject()
        {
            // Built lazily on first hook; keys must match the PropertyName strings the project
            // raises.
            if(this.mUpdateCallbackTable == null) {
                this.mUpdateCallbackTable =
                    new Dictionary<string, UpdateControlCallback>();

                this.mUpdateCallbackTable.Add("CustomUpdaterFileName",
                                              updateCustomUpdaterFileName);
                this.mUpdateCallbackTable.Add("CustomUpdaterArguments",
                                              updateCustomUpdaterArguments);
                this.mUpdateCallbackTable.Add("AllowUncompressedFiles",
                                              updateAllowCompressedFiles);
            }

            this.mProject.PropertyChanged +=
                this.mProject_PropertyChanged;

            // An empty name runs every callback, loading all current values into the controls.
            this.handlePropertyChanged(String.Empty);

            // Builds the list view and mIndexMap from scratch before ListChanged is subscribed, so
            // events only have to patch an existing map.
            this.rebuildExtraFilesList();

            this.mProject.ExtraFileNames.ListChanged +=
                this.mProject_ExtraFileNames_ListChanged;

            this.pnlTop.Enabled = true;
            this.pnlBottom.Enabled = true;
        }

        private void unhookProject()
        {
            // The caller's read-only setting is saved and restored in finally. Clearing the text
            // boxes raises TextChanged, and with mReadOnly true those handlers do not write empty
            // strings back into the project being detached.
            bool readOnly = this.mReadOnly;

            try {
                this.mReadOnly = true;

                this.mProject.PropertyChanged -=
                    this.mProject_PropertyChanged;

                this.mProject.ExtraFileNames.ListChanged -=
                    this.mProject_ExtraFileNames_ListChanged;

                this.txtCustomUpdaterFileName.Clear();
                this.txtCustomUpdaterArguments.Clear();

                this.lvExtraFiles.Items.Clear();
                // Dropped so no stale item references outlive the project.
                this.mIndexMap = null;

                this.pnlTop.Enabled = false;
                this.pnlBottom.Enabled = false;
            }
            finally {
                this.mReadOnly = readOnly;
            }
        }

        /// <summary>
        /// Remove actions are enabled only when not read-only and at least one row is selected;
        /// lvExtraFiles_SelectedIndexChanged keeps this rule as the selection changes.
        /// </summary>
        private void setControlStates()
        {
            if(this.mReadOnly) {
                this.txtCustomUpdaterFileName.ReadOnly = true;
                this.txtCustomUpdaterArguments.ReadOnly = true;
                this.btnBrowseForCustomUpdater.Enabled = false;
                this.chkAllowUncompressedFiles.Enabled = false;

                this.tsbAddFiles.Enabled = false;
                this.tsmAddFiles.Enabled = false;
                this.tsbRemoveFiles.Enabled = false;
                this.tsmRemoveFiles.Enabled = false;
            }
            else {
                this.txtCustomUpdaterFileName.ReadOnly = false;
                this.txtCustomUpdaterArguments.ReadOnly = false;
                this.btnBrowseForCustomUpdater.Enabled = true;
                this.chkAllowUncompressedFiles.Enabled = true;

                this.tsbAddFiles.Enabled = true;
                this.tsmAddFiles.Enabled = true;
                this.tsbRemoveFiles.Enabled =
                    this.lvExtraFiles.SelectedIndices.Count > 0;
                this.tsmRemoveFiles.Enabled =
                    this.lvExtraFiles.SelectedIndices.Count > 0;
            }
        }

        /// <summary>
        /// Rebuilds every row from ExtraFileNames, keyed by model index, inside
        /// BeginUpdate/EndUpdate so the list repaints once.
        /// </summary>
        private void rebuildExtraFilesList()
        {
            try {
                this.lvExtraFiles.BeginUpdate();

                this.lvExtraFiles.Items.Clear();
                this.mIndexMap =
                    new Dictionary<int, ListViewItem>(this.mProject.ExtraFileNames.Count);

                // Names are split into file and directory parts only when safe to parse. A name
                // with an invalid path character shows whole in both columns; a name with '*' or
                // '?', or an empty name, keeps its Path.GetFileName part but shows whole as its
                // directory.
                char[] invalidPathChars = Path.GetInvalidPathChars();
                char[] invalidFileNameChars = new char[] { '*', '?' };

                for(int fileIndex = 0,
                        fileCount = this.mProject.ExtraFileNames.Count;
                     fileIndex < fileCount;
                     ++fileIndex)
                {
                    string fullFileName = this.mProject.ExtraFileNames[fileIndex];

                    string fileName;
                    string directoryName;

                    if(fullFileName.IndexOfAny(invalidPathChars) == -1) {
                        fileName = Path.GetFileName(fullFileName);

                        if(fullFileName.IndexOfAny(invalidFileNameChars) == -1 &&
                            fullFileName.Length != 0)
                        {
                            // Example: "C:\data\a.txt" gives file "a.txt" and directory "C:\data".
                            // If Path.GetDirectoryName rejects the name, the full name is used
                            // instead.
                            try {
                                directoryName = Path.GetDirectoryName(fullFileName);
                            }
                            catch(ArgumentException) {
                                directoryName = fullFileName;
                            }
                            catch(PathTooLongException) {
                                directoryName = fullFileName;
                            }
                        }
                        else {
                            directoryName = fullFileName;
                        }
                    }
                    else {
                        fileName = fullFileName;
                        directoryName = fullFileName;
                    }

                    // -1 appends to the list view; the map key is the model position, not the list
                    // view position.
                    this.mIndexMap.Add(fileIndex,
                                       this.addListItem(fullFileName,
                                                        fileName,
                                                        directoryName,
                                                        -1));
                }
            }
            finally {
                this.lvExtraFiles.EndUpdate();
            }
        }

        /// <summary>
        /// Same name-splitting rules as rebuildExtraFilesList, for a single entry; index is a list
        /// view position, -1 meaning append.
        /// </summary>
        private ListViewItem addListItem(string fullFileName,
                                         int index)
        {
            char[] invalidPathChars = Path.GetInvalidPathChars();
            char[] invalidFileNameChars = new char[] { '*', '?' };

            string fileName;
            string directoryName;

            if(fullFileName.IndexOfAny(invalidPathChars) == -1) {
                fileName = Path.GetFileName(fullFileName);

                if(fullFileName.IndexOfAny(invalidFileNameChars) == -1 &&
                    fullFileName.Length != 0)
                {
                    try {
                        directoryName = Path.GetDirectoryName(fullFileName);
                    }
                    catch(ArgumentException) {
                        directoryName = fullFileName;
                    }
                    catch(PathTooLongException) {
                        directoryName = fullFileName;
                    }
                }
                else {
                    directoryName = fullFileName;
                }
            }
            else {
                fileName = fullFileName;
                directoryName = fullFileName;
            }

            return addListItem(fullFileName,
                               fileName,
                               directoryName,
                               index);
        }

        private ListViewItem addListItem(string fullFileName,
                                         string fileName,
                                         string directoryName,
                                         int index)
        {
            // -1 resolves to the current end of the list view.
            if(index == -1) {
                index = this.lvExtraFiles.Items.Count;
            }

            // Columns are the short name, whether the file exists now (culture-formatted bool),
            // and the directory part. The image index passed here is replaced just below.
            ListViewItem item =
                new ListViewItem(new string[] {
                        fileName,
                        File.Exists(fullFileName).ToString(CultureInfo.CurrentCulture),
                        directoryName },
                    1);

            // Tag keeps the exact model string; removeSelectedFiles passes it back to
            // ExtraFileNames.Remove.
            item.Tag = fullFileName;
            item.ToolTipText = fullFileName;
            item.ImageIndex = getFileImageIndex(fullFileName);

            // Returns the inserted item so callers can record it in mIndexMap.
            return this.lvExtraFiles.Items.Insert(index, item);
        }

        /// <summary>
        /// Returns -1 (no icon) for missing files or when no icon can be read. Otherwise it adds a
        /// new bitmap keyed by file name on each call and returns its index, the last one in the
        /// list.
        /// </summary>
        private int getFileImageIndex(string fileName)
        {
            if(File.Exists(fileName)) {
                Bitmap bmp = getFileBitmap(fileName);

                if(bmp != null) {
                    this.imageList.Images.Add(fileName, bmp);

                    return this.imageList.Images.Count - 1;
                }
            }

            return -1;
        }

        /// <summary>
        /// Produces a new 16x16 bitmap from the file's associated shell icon, or null if extraction
        /// throws ArgumentException. The extracted icon is always disposed in finally.
        /// </summary>
        private static Bitmap getFileBitmap(string fileName)
        {
            Icon icon = null;

            try {
                try {
                    icon = Icon.ExtractAssociatedIcon(fileName);
                }
                catch(ArgumentException) {
                    return null;
                }

                // The icon is drawn scaled into a fixed 16x16 bitmap to match the list's small
                // images; the intermediate bitmap is disposed after drawing.
                using(Bitmap iconBmp = icon.ToBitmap()) {
                    Bitmap bmp = new Bitmap(16, 16);

                    using(Graphics g = Graphics.FromImage(bmp)) {
                        g.DrawImage(iconBmp, 0, 0, 16, 16);
                    }

                    return bmp;
                }
            }
            finally {
                if(icon != null) {
                    icon.Dispose();
                }
            }
        }

        private void mProject_PropertyChanged(object sender,
                                              PropertyChangedEventArgs e)
        {
            // Project events may be raised off the UI thread; the same handler is posted to the UI
            // thread with BeginInvoke and this call returns without waiting.
            if(this.InvokeRequired) {
                this.BeginInvoke(new PropertyChangedEventHandler(this.mProject_PropertyChanged),
                                 sender,
                                 e);
                return;
            }

            this.handlePropertyChanged(e.PropertyName);
        }

        private void mProject_ExtraFileNames_ListChanged(object sender,
                                                         ListChangedEventArgs e)
        {
            // Same UI-thread marshalling as mProject_PropertyChanged.
            if(this.InvokeRequired) {
                this.BeginInvoke(new ListChangedEventHandler(this.mProject_ExtraFileNames_ListChanged),
                                 sender,
                                 e);
                return;
            }

            switch(e.ListChangedType) {
                case ListChangedType.ItemAdded: {
                        // The new row is appended to the list view. Existing map keys at or after
                        // NewIndex then shift up by one, starting from the old last index (Count -
                        // 2) and walking down so every target key is free. Example: keys 0,1,2 and
                        // an insert at 1 give moves 2→3 and 1→2, then key 1 is the new item.
                        ListViewItem newItem =
                            this.addListItem(this.mProject.ExtraFileNames[e.NewIndex], -1);

                        for(int listIndex = this.mProject.ExtraFileNames.Count - 2;
                             listIndex >= e.NewIndex;
                             --listIndex)
                        {
                            ListViewItem existingItem = this.mIndexMap[listIndex];
                            this.mIndexMap.Remove(listIndex);
                            this.mIndexMap.Add(listIndex + 1, existingItem);
                        }

                        this.mIndexMap.Add(e.NewIndex, newItem);
                    }
                    break;

                // The old row is replaced at the same list view position, so the row stays where
                // sorting placed it, and the map entry is updated to the new item.
                case ListChangedType.ItemChanged: {
                        try {
                            this.lvExtraFiles.BeginUpdate();

                            int indexInListView =
                                this.lvExtraFiles.Items.IndexOf(this.mIndexMap[e.NewIndex]);

                            this.lvExtraFiles.Items.RemoveAt(indexInListView);
                            this.mIndexMap[e.NewIndex] =
                                this.addListItem(this.mProject.ExtraFileNames[e.NewIndex],
                                                 indexInListView);
                        }
                        finally {
                            this.lvExtraFiles.EndUpdate();
                        }
                    }
                    break;

                // The row is removed and keys after the deleted index shift down by one. Count is
                // already the reduced count, so the loop ends at the old last index. Example: keys
                // 0..3 and a delete at 1 give moves 2→1 and 3→2.
                case ListChangedType.ItemDeleted: {
                        ListViewItem defunctItem = this.mIndexMap[e.NewIndex];
                        this.lvExtraFiles.Items.Remove(defunctItem);
                        this.mIndexMap.Remove(e.NewIndex);

                        int count = this.mProject.ExtraFileNames.Count;

                        for(int listIndex = e.NewIndex + 1;
                             listIndex <= count;
                             ++listIndex)
                        {
                            ListViewItem existingItem = this.mIndexMap[listIndex];
                            this.mIndexMap.Remove(listIndex);
                            this.mIndexMap.Add(listIndex - 1, existingItem);
                        }
                    }
                    break;

                // Moves and resets are rebuilt in full rather than patched; other change types are
                // ignored.
                case ListChangedType.ItemMoved:
                case ListChangedType.Reset:
                    this.rebuildExtraFilesList();
                    break;
            }
        }

        /// <summary>
        /// Null or empty means refresh everything; a name with no entry in the table is ignored.
        /// </summary>
        private void handlePropertyChanged(string propertyName)
        {
            if(string.IsNullOrEmpty(propertyName)) {
                /* An empty or null property is an indicator to update
                 * everything. */

                foreach(UpdateControlCallback updateCallback in
                         this.mUpdateCallbackTable.Values)
                {
                    updateCallback();
                }
            }
            else {
                UpdateControlCallback updateCallback;

                if(this.mUpdateCallbackTable.TryGetValue(propertyName,
                                                         out updateCallback))
                {
                    updateCallback();
                }
            }
        }

        private void txtCustomUpdaterFileName_TextChanged(object sender,
                                                          EventArgs e)
        {
            // Skipped while read-only, including the window in unhookProject where the box is
            // cleared.
            if(!this.mReadOnly) {
                this.mProject.CustomUpdaterFileName = this.txtCustomUpdaterFileName.Text;
            }
        }

        private void txtCustomUpdaterArguments_TextChanged(object sender,
                                                           EventArgs e)
        {
            if(!this.mReadOnly) {
                this.mProject.CustomUpdaterArguments =
                    this.txtCustomUpdaterArguments.Text;
            }
        }

        private void updateCustomUpdaterFileName()
        {
            // Assigning Text raises TextChanged, which writes the same value back to the project
            // unless mReadOnly is set.
            this.txtCustomUpdaterFileName.Text =
                mProject.CustomUpdaterFileName;
            
            // The project's indexer returns the message for this property; an empty string clears
            // the error icon.
            this.errorProvider.SetError(this.txtCustomUpdaterFileName,
                                        this.mProject["CustomUpdaterFileName"]);
            
            // Each refresh callback updates the status panels, because any of them may run alone.
            this.showError();
        }

        private void updateCustomUpdaterArguments()
        {
            this.txtCustomUpdaterArguments.Text =
                mProject.CustomUpdaterArguments;
            
            this.errorProvider.SetError(this.txtCustomUpdaterArguments,
                                        this.mProject["CustomUpdaterArguments"]);
            
            this.showError();
        }

        /// <summary>
        /// Setting Checked raises CheckedChanged, which writes back to the project unless
        /// read-only.
        /// </summary>
        private void updateAllowCompressedFiles()
        {
            this.chkAllowUncompressedFiles.Checked =
                mProject.AllowUncompressedFiles;

            this.errorProvider.SetError(this.chkAllowUncompressedFiles,
                                        this.mProject["AllowUncompressedFiles"]);

            this.showError();
        }
        /// <summary>
        /// Only the updater file name's message decides which status panel shows: a non-empty
        /// message shows pnlError, otherwise pnlNoError. Argument and checkbox errors appear only
        /// through the error provider.
        /// </summary>
        private void showError()
        {
            if(String.IsNullOrEmpty(this.mProject["CustomUpdaterFileName"])) {
                this.pnlError.Visible = false;
                this.pnlNoError.Visible = true;
            }
            else {
                this.pnlError.Visible = true;
                this.pnlNoError.Visible = false;
            }
        }

        private void btnBrowseForCustomUpdater_Click(object sender,
                                                     EventArgs e)
        {
            // The dialog opens on the current name. On OK the new name is stored in the text box,
            // and TextChanged carries it to the project.
            this.ofdBrowseForUpdater.FileName = this.txtCustomUpdaterFileName.Text;

            if(this.ofdBrowseForUpdater.ShowDialog(this) == DialogResult.OK) {
                this.txtCustomUpdaterFileName.Text = this.ofdBrowseForUpdater.FileName;
            }
        }

        /// <summary>
        /// Same rule as setControlStates: remove actions need write access and a selection.
        /// </summary>
        private void lvExtraFiles_SelectedIndexChanged(object sender,
                                                       EventArgs e)
        {
            this.tsmRemoveFiles.Enabled =
                !this.mReadOnly &&
                 this.lvExtraFiles.SelectedIndices.Count > 0;

            this.tsbRemoveFiles.Enabled = this.tsmRemoveFiles.Enabled;
        }

        private void tsmAddFiles_Click(object sender,
                                       EventArgs e)
        {
            addFiles();
        }

        private void tsbAddFiles_Click(object sender,
                                       EventArgs e)
        {
            addFiles();
        }

        private void tsmRemoveFiles_Click(object sender,
                                          EventArgs e)
        {
            removeSelectedFiles();
        }

        private void tsbRemoveFiles_Click(object sender,
                                          EventArgs e)
        {
            removeSelectedFiles();
        }

        /// <summary>
        /// The dialog allows multiple selection and does not require the files or paths to exist,
        /// so names of missing files can be added and show False in the exists column.
        /// </summary>
        private void addFiles()
        {
            if(this.ofdBrowseForExtraFile.ShowDialog(this) == DialogResult.OK) {
                this.addFilesToProject(this.ofdBrowseForExtraFile.FileNames);
            }
        }

        /// <summary>
        /// Each Add raises ListChanged, whose handler adds the row. Column widths are refit once
        /// after the whole batch, inside one BeginUpdate/EndUpdate.
        /// </summary>
        private void addFilesToProject(string[] fileNames)
        {
            try {
                this.lvExtraFiles.BeginUpdate();

                foreach(string fileName in fileNames) {
                    this.mProject.ExtraFileNames.Add(fileName);
                }

                this.setColumnWidths();
            }
            finally {
                this.lvExtraFiles.EndUpdate();
            }
        }

        /// <summary>
        /// Removal goes through the model by the Tag string; the ItemDeleted handler then removes
        /// each row and renumbers mIndexMap.
        /// </summary>
        private void removeSelectedFiles()
        {
            try {
                this.lvExtraFiles.BeginUpdate();

                foreach(ListViewItem item in this.lvExtraFiles.SelectedItems) {
                    this.mProject.ExtraFileNames.Remove((string)item.Tag);
                }
            }
            finally {
                this.lvExtraFiles.EndUpdate();
            }
        }

        /// <summary>
        /// Only file drops are accepted, and then only as a copy; all other data shows the no-drop
        /// cursor.
        /// </summary>
        private void lvExtraFiles_DragEnter(object sender,
                                            DragEventArgs e)
        {
            if(e.Data.GetDataPresent(DataFormats.FileDrop, false)) {
                e.Effect = DragDropEffects.Copy;
            }
            else {
                e.Effect = DragDropEffects.None;
            }
        }

        private void lvExtraFiles_DragDrop(object sender,
                                           DragEventArgs e)
        {
            if(e.Data.GetDataPresent(DataFormats.FileDrop, false)) {
                string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);

                // An empty or missing drop list adds nothing. Dropped files are added the same way
                // as files chosen in the dialog, even when the pane is read-only.
                if(fileNames != null && fileNames.Length > 0) {
                    this.addFilesToProject(fileNames);
                }
            }
        }

        private void lvExtraFiles_KeyDown(object sender,
                                          KeyEventArgs e)
        {
            // Delete is routed through the toolbar button only when it is enabled, so the
            // read-only and selection rules apply to the key as well.
            if(e.KeyCode == Keys.Delete &&
                this.tsbRemoveFiles.Enabled)
            {
                this.tsbRemoveFiles.PerformClick();
            }
        }

        private void lvExtraFiles_ColumnClick(object sender,
                                              ColumnClickEventArgs e)
        {
            // Determine if clicked column is already the column that is being sorted.
            if(e.Column == this.mColumnSorter.Column) {
                // Reverse the current sort direction for this column.
                if(this.mColumnSorter.Order == SortOrder.Ascending) {
                    this.mColumnSorter.Order = SortOrder.Descending;
                }
                else {
                    this.mColumnSorter.Order = SortOrder.Ascending;
                }
            }
            else {
                // Set the column number that is to be sorted; default to ascending.
                this.mColumnSorter.Column = e.Column;
                this.mColumnSorter.Order = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            this.lvExtraFiles.Sort();
        }

        /// <summary>
        /// With rows present, the name column fits its content and the other two fit their headers;
        /// then the last column is stretched over the remaining width, replacing its header fit.
        /// With no rows, only the stretch happens.
        /// </summary>
        private void setColumnWidths()
        {
            if(this.lvExtraFiles.Items.Count > 0) {
                this.lvExtraFiles.Columns[0].AutoResize(
                    ColumnHeaderAutoResizeStyle.ColumnContent);

                this.lvExtraFiles.Columns[1].AutoResize(
                    ColumnHeaderAutoResizeStyle.HeaderSize);

                this.lvExtraFiles.Columns[2].AutoResize(
                    ColumnHeaderAutoResizeStyle.HeaderSize);
            }

            this.lvExtraFiles.SizeLastColumn();
        }

        private void picHelp_Click(object sender, EventArgs e)
        {
            HelpUtility.ShowHelpTopic(HelpTopic.CustomUpdaterTab);
        }

        private void chkAllowUncompressedFiles_CheckedChanged(object sender, EventArgs e)
        {
            // Also checks for a null project, because the designer can raise CheckedChanged before
            // any project is assigned.
            if(mProject != null && !this.mReadOnly) {
                mProject.AllowUncompressedFiles = this.chkAllowUncompressedFiles.Checked;
            }
        }

        /// <summary>
        /// Builds the control tree and wires the event handlers; sizes, positions and texts come
        /// from the resource file through ApplyResources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomUpdaterProjectPane));
            this.pnlTop = new TabLookPanel();
            this.chkAllowUncompressedFiles = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.picHelp = new System.Windows.Forms.PictureBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtCustomUpdaterArguments = new GhostValueTextBox();
            this.btnBrowseForCustomUpdater = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.txtCustomUpdaterFileName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pnlNoError = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pnlError = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lvExtraFiles = new AutoFillLastColumnListView();
            this.colFileName = new System.Windows.Forms.ColumnHeader();
            this.colFileExists = new System.Windows.Forms.ColumnHeader();
            this.colFilePath = new System.Windows.Forms.ColumnHeader();
            this.mnuFiles = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmAddFiles = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmRemoveFiles = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.tsFiles = new System.Windows.Forms.ToolStrip();
            this.tsbAddFiles = new System.Windows.Forms.ToolStripButton();
            this.tsbRemoveFiles = new System.Windows.Forms.ToolStripButton();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.ofdBrowseForUpdater = new System.Windows.Forms.OpenFileDialog();
            this.ofdBrowseForExtraFile = new System.Windows.Forms.OpenFileDialog();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.pnlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
            this.pnlNoError.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnlError.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.pnlBottom.SuspendLayout();
            this.panel2.SuspendLayout();
            this.mnuFiles.SuspendLayout();
            this.tsFiles.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.chkAllowUncompressedFiles);
            this.pnlTop.Controls.Add(this.label6);
            this.pnlTop.Controls.Add(this.picHelp);
            this.pnlTop.Controls.Add(this.label8);
            this.pnlTop.Controls.Add(this.txtCustomUpdaterArguments);
            this.pnlTop.Controls.Add(this.btnBrowseForCustomUpdater);
            this.pnlTop.Controls.Add(this.label2);
            this.pnlTop.Controls.Add(this.txtCustomUpdaterFileName);
            this.pnlTop.Controls.Add(this.label1);
            this.pnlTop.Controls.Add(this.pnlNoError);
            this.pnlTop.Controls.Add(this.pnlError);
            resources.ApplyResources(this.pnlTop, "pnlTop");
            this.pnlTop.Name = "pnlTop";
            // 
            // chkAllowUncompressedFiles
            // 
            resources.ApplyResources(this.chkAllowUncompressedFiles, "chkAllowUncompressedFiles");
            this.chkAllowUncompressedFiles.BackColor = System.Drawing.Color.Transparent;
            this.chkAllowUncompressedFiles.Name = "chkAllowUncompressedFiles";
            this.toolTip.SetToolTip(this.chkAllowUncompressedFiles, resources.GetString("chkAllowUncompressedFiles.ToolTip"));
            this.chkAllowUncompressedFiles.UseVisualStyleBackColor = false;
            this.chkAllowUncompressedFiles.CheckedChanged += new System.EventHandler(this.chkAllowUncompressedFiles_CheckedChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.BackColor = System.Drawing.Color.Transparent;
            this.label6.Name = "label6";
            // 
            // picHelp
            // 
            resources.ApplyResources(this.picHelp, "picHelp");
            this.picHelp.BackColor = System.Drawing.Color.Transparent;
            this.picHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picHelp.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Help;
            this.picHelp.Name = "picHelp";
            this.picHelp.TabStop = false;
            this.picHelp.Click += new System.EventHandler(this.picHelp_Click);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.BackColor = System.Drawing.Color.Transparent;
            this.label8.Name = "label8";
            // 
            // txtCustomUpdaterArguments
            // 
            resources.ApplyResources(this.txtCustomUpdaterArguments, "txtCustomUpdaterArguments");
            this.txtCustomUpdaterArguments.ContextMenuDefault = null;
            this.txtCustomUpdaterArguments.GetFocusOnContextMenu = false;
            this.txtCustomUpdaterArguments.GhostText = "Type to specify command-line arguments";
            this.errorProvider.SetIconAlignment(this.txtCustomUpdaterArguments, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("txtCustomUpdaterArguments.IconAlignment"))));
            this.txtCustomUpdaterArguments.Name = "txtCustomUpdaterArguments";
            this.txtCustomUpdaterArguments.ShowCutCopyPasteContextMenu = false;
            this.txtCustomUpdaterArguments.ShowCutCopyPasteContextMenuStrip = true;
            this.txtCustomUpdaterArguments.UnderlineYOffset = 0;
            this.txtCustomUpdaterArguments.TextChanged += new System.EventHandler(this.txtCustomUpdaterArguments_TextChanged);
            // 
            // btnBrowseForCustomUpdater
            // 
            resources.ApplyResources(this.btnBrowseForCustomUpdater, "btnBrowseForCustomUpdater");
            this.btnBrowseForCustomUpdater.Name = "btnBrowseForCustomUpdater";
            this.btnBrowseForCustomUpdater.UseVisualStyleBackColor = true;
            this.btnBrowseForCustomUpdater.Click += new System.EventHandler(this.btnBrowseForCustomUpdater_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label2.Name = "label2";
            // 
            // txtCustomUpdaterFileName
            // 
            resources.ApplyResources(this.txtCustomUpdaterFileName, "txtCustomUpdaterFileName");
            this.errorProvider.SetIconAlignment(this.txtCustomUpdaterFileName, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("txtCustomUpdaterFileName.IconAlignment"))));
            this.txtCustomUpdaterFileName.Name = "txtCustomUpdaterFileName";
            this.txtCustomUpdaterFileName.TextChanged += new System.EventHandler(this.txtCustomUpdaterFileName_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Name = "label1";
            // 
            // pnlNoError
            // 
            resources.ApplyResources(this.pnlNoError, "pnlNoError");
            this.pnlNoError.BackColor = System.Drawing.Color.Transparent;
            this.pnlNoError.Controls.Add(this.label3);
            this.pnlNoError.Controls.Add(this.pictureBox1);
            this.pnlNoError.Name = "pnlNoError";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.ValidAction;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // pnlError
            // 
            resources.ApplyResources(this.pnlError, "pnlError");
            this.pnlError.BackColor = System.Drawing.Color.Transparent;
            this.pnlError.Controls.Add(this.label4);
            this.pnlError.Controls.Add(this.pictureBox2);
            this.pnlError.Name = "pnlError";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.ValidActionNo;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.label5);
            this.pnlBottom.Controls.Add(this.panel2);
            resources.ApplyResources(this.pnlBottom, "pnlBottom");
            this.pnlBottom.Name = "pnlBottom";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.lvExtraFiles);
            this.panel2.Controls.Add(this.tsFiles);
            this.panel2.Name = "panel2";
            // 
            // lvExtraFiles
            // 
            this.lvExtraFiles.AllowDrop = true;
            this.lvExtraFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colFileName,
            this.colFileExists,
            this.colFilePath});
            this.lvExtraFiles.ContextMenuStrip = this.mnuFiles;
            resources.ApplyResources(this.lvExtraFiles, "lvExtraFiles");
            this.lvExtraFiles.FullRowSelect = true;
            this.lvExtraFiles.Name = "lvExtraFiles";
            this.lvExtraFiles.ShowItemToolTips = true;
            this.lvExtraFiles.SmallImageList = this.imageList;
            this.lvExtraFiles.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvExtraFiles.UseCompatibleStateImageBehavior = false;
            this.lvExtraFiles.View = System.Windows.Forms.View.Details;
            this.lvExtraFiles.SelectedIndexChanged += new System.EventHandler(this.lvExtraFiles_SelectedIndexChanged);
            this.lvExtraFiles.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvExtraFiles_DragDrop);
            this.lvExtraFiles.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvExtraFiles_ColumnClick);
            this.lvExtraFiles.DragEnter += new System.Windows.Forms.DragEventHandler(this.lvExtraFiles_DragEnter);
            this.lvExtraFiles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvExtraFiles_KeyDown);
            // 
            // colFileName
            // 
            resources.ApplyResources(this.colFileName, "colFileName");
            // 
            // colFileExists
            // 
            resources.ApplyResources(this.colFileExists, "colFileExists");
            // 
            // colFilePath
            // 
            resources.ApplyResources(this.colFilePath, "colFilePath");
            // 
            // mnuFiles
            // 
            this.mnuFiles.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmAddFiles,
            this.tsmRemoveFiles});
            this.mnuFiles.Name = "mnuFiles";
            resources.ApplyResources(this.mnuFiles, "mnuFiles");
            // 
            // tsmAddFiles
            // 
            this.tsmAddFiles.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.new_document_161;
            this.tsmAddFiles.Name = "tsmAddFiles";
            resources.ApplyResources(this.tsmAddFiles, "tsmAddFiles");
            this.tsmAddFiles.Click += new System.EventHandler(this.tsmAddFiles_Click);
            // 
            // tsmRemoveFiles
            // 
            this.tsmRemoveFiles.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.delete_16;
            this.tsmRemoveFiles.Name = "tsmRemoveFiles";
            resources.ApplyResources(this.tsmRemoveFiles, "tsmRemoveFiles");
            this.tsmRemoveFiles.Click += new System.EventHandler(this.tsmRemoveFiles_Click);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imageList, "imageList");
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // tsFiles
            // 
            resources.ApplyResources(this.tsFiles, "tsFiles");
            this.tsFiles.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsFiles.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbAddFiles,
            this.tsbRemoveFiles});
            this.tsFiles.Name = "tsFiles";
            // 
            // tsbAddFiles
            // 
            this.tsbAddFiles.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAddFiles.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.new_document_161;
            resources.ApplyResources(this.tsbAddFiles, "tsbAddFiles");
            this.tsbAddFiles.Name = "tsbAddFiles";
            this.tsbAddFiles.Click += new System.EventHandler(this.tsbAddFiles_Click);
            // 
            // tsbRemoveFiles
            // 
            this.tsbRemoveFiles.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbRemoveFiles, "tsbRemoveFiles");
            this.tsbRemoveFiles.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.delete_16;
            this.tsbRemoveFiles.Name = "tsbRemoveFiles";
            this.tsbRemoveFiles.Click += new System.EventHandler(this.tsbRemoveFiles_Click);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // ofdBrowseForUpdater
            // 
            resources.ApplyResources(this.ofdBrowseForUpdater, "ofdBrowseForUpdater");
            // 
            // ofdBrowseForExtraFile
            // 
            this.ofdBrowseForExtraFile.CheckFileExists = false;
            this.ofdBrowseForExtraFile.CheckPathExists = false;
            resources.ApplyResources(this.ofdBrowseForExtraFile, "ofdBrowseForExtraFile");
            this.ofdBrowseForExtraFile.Multiselect = true;
            // 
            // CustomUpdaterProjectPane
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.pnlTop);
            this.Name = "CustomUpdaterProjectPane";
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
            this.pnlNoError.ResumeLayout(false);
            this.pnlNoError.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnlError.ResumeLayout(false);
            this.pnlError.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottom.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.mnuFiles.ResumeLayout(false);
            this.tsFiles.ResumeLayout(false);
            this.tsFiles.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Explicit IProjectPane members forward to the inherited Control properties and Focus, so
        /// the interface acts on this control itself.
        /// </summary>
        bool IProjectPane.Enabled
        {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }

        bool IProjectPane.Visible
        {
            get { return this.Visible; }
            set { this.Visible = value; }
        }

        bool IProjectPane.Focus()
        {
            return this.Focus();
        }
    }
}
