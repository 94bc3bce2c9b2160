/*
 * Edits a folder-style update action: the files it copies, its description, its target folder and,
 * for a replace-on-restart action, whether the application may restart. BindAction wires the text
 * box to the builder's Description, loads each FileMappingInfo of the action into the list view,
 * and starts a FileUpdateManager that watches every mapped source file's directory. Adding,
 * dropping, removing or retargeting a file changes the action's FileMappings, the list view and
 * the watcher registrations together, then invalidates the builder. Watcher events come back on
 * the UI thread through this control and re-read the matching row from disk. UnbindAction and
 * Dispose undo the wiring in reverse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.IO;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    /// <summary>
    /// A UserControl that edits a FolderActionBuilder; the nested classes at the end give the list
    /// view its filling last column and keep it in step with changes to source files on disk.
    /// </summary>
    [PreserveVisibleNames]
    internal class FolderActionBuilderEditor : ActionBuilderEditor
    {
        /// <summary>
        /// Sort state for lvwFiles; lvwFiles_ColumnClick changes its column and order, and the
        /// constructor installs it as the list's item sorter.
        /// </summary>
        private ListViewColumnSorter lvwColumnSorter;
        /// <summary>
        /// Watches the directories of the mapped source files while an action is bound; null before
        /// BindAction and after UnbindAction or Dispose.
        /// </summary>
        private FileUpdateManager mUpdateManager;

        private System.ComponentModel.IContainer components;
        private Label label1;
        private Label label2;
        /// <summary>
        /// Columns in order: name, extension, size, modified time, assembly version, file version
        /// and directory; updateListItem fills SubItems 0 to 6 in this same order.
        /// </summary>
        private AutoFillLastColumnListView lvwFiles;
        private Label ActionDescription;
        private TextBox txtDescription;
        private ColumnHeader fileName;
        private ColumnHeader localPath;
        private ColumnHeader type;
        /// <summary>
        /// Image 0 is the icon for a missing file; updateListItem appends one more image for each
        /// existing file it draws.
        /// </summary>
        private ImageList imageList;
        private ContextMenuStrip lvwFilesContextMenu;
        private ToolStripMenuItem cmdAddFile;
        private ToolStripMenuItem cmdRemoveFile;
        private TargetFolderEditor ctTargetFolder;
        private ToolStrip toolStrip1;
        private Panel panel1;
        private ToolStripButton tsbAddFiles;
        private ToolStripButton tsbRemoveFiles;
        private PictureBox picHelp;
        private ColumnHeader assemblyVersion;
        private ColumnHeader fileVersion;
        private Label label3;
        private TextBox txtSelectedFile;
        private Button btnBrowseSelectedFile;
        /// <summary>
        /// Shared by the add-files command (several files at once) and the browse button (one
        /// file); btnBrowseSelectedFile_Click switches Multiselect and restores it.
        /// </summary>
        private OpenFileDialog ofdFile;
        private Panel pnlSelectedFile;
        private CheckBox chkSuppressRestart;
        private ToolStripButton cmdRefresh;
        private ColumnHeader size;
        private ColumnHeader colModified;

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderActionBuilderEditor"/> class.
        /// </summary>
        public FolderActionBuilderEditor()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderActionBuilderEditor"/> class for the specified builder.
        /// </summary>
        /// <param name="builder">The <see cref="FolderActionBuilder"/> for which to edit settings.  May be <see langword="null"/>.
        /// To set a builder after this one has been created, use <see cref="Builder"/>.</param>
        public FolderActionBuilderEditor(FolderActionBuilder builder)
        {
            // InitializeComponent must come first, because the Builder setter writes
            // ofdFile.InitialDirectory and ofdFile is created there.
            InitializeComponent();
            this.Builder = builder;
            this.lvwColumnSorter = new ListViewColumnSorter();
            // From here on, lvwFiles.Sort and item inserts order rows through lvwColumnSorter.
            this.lvwFiles.ListViewItemSorter = this.lvwColumnSorter;
            // With no items yet, this only stretches the last column to the control's width.
            setColumnWidths();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stops and releases every FileSystemWatcher before the controls they report to
                // are torn down.
                destroyUpdateManager();
                // Walks back to front so RemoveAt never shifts an image that is still waiting to
                // be disposed; this covers the designer image at index 0 as well as each per-file
                // bitmap added by getFileImageIndex.
                for (int i = imageList.Images.Count - 1; i >= 0; --i)
                {
                    Image img = imageList.Images[i];
                    imageList.Images.RemoveAt(i);
                    img.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Overrides of UserControl

        protected override EditorHelpTopic HelpTopic
        {
            get
            {
                // A ReplaceFilesOnRestartAction gets its own help topic; every other action shown
                // here uses the folder action topic.
                if (this.Builder.Action is ReplaceFilesOnRestartAction)
                    return EditorHelpTopic.ReplaceFilesOnRestartEditor;
                else
                    return EditorHelpTopic.FolderActionEditor;
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the builder for which this control edits settings.
        /// </summary>
        public new FolderActionBuilder Builder
        {
            // The base stores the builder; this cast gives callers the FolderActionBuilder type.
            get { return (FolderActionBuilder)base.Builder; }
            set
            {
                base.Builder = value;
                // The dialog's start folder changes only when the project is an UpdateProject with
                // a non-empty ActionBaseDirectory; otherwise it keeps its previous value.
                if (this.Builder != null
                    && this.Builder.Project is UpdateProject
                    && !string.IsNullOrEmpty(((UpdateProject)this.Builder.Project).ActionBaseDirectory))
                {
                    ofdFile.InitialDirectory = ((UpdateProject)this.Builder.Project).ActionBaseDirectory;
                }
            }
        }

        #region Data Binding

        protected override void BindAction()
        {
            // Rebinding without unbinding would otherwise leave the previous manager's watchers
            // running and still raising events.
            destroyUpdateManager();
            // Passing this control as the ISynchronizeInvoke makes the watchers raise their events
            // on the UI thread, so the handlers can touch list items directly.
            mUpdateManager = new FileUpdateManager(Builder.Project, this);
            mUpdateManager.MappingSourceFileUpdated += this.mUpdateManager_MappingSourceFileUpdated;
            // OnPropertyChanged pushes each keystroke into Description, and the BindingComplete
            // handler then invalidates the builder.
            var binding = new Binding("Text", this.Builder, "Description", true, DataSourceUpdateMode.OnPropertyChanged);
            binding.BindingComplete += binding_BindingComplete;
            this.txtDescription.DataBindings.Add(binding);
            // Loads the target folder before subscribing to its update event, so this initial
            // assignment does not reach ctTargetFolder_TargetFolderUpdated.
            this.ctTargetFolder.TargetFolder = folderActionBuilder.Action.TargetFolder;
            this.ctTargetFolder.TargetFolderUpdated += this.ctTargetFolder_TargetFolderUpdated;
            // Each row added here is also registered with the new manager, which is why the
            // manager is created first.
            populateLvwFiles();
            setColumnWidths();
            var replacementAction = this.Builder.Action as ReplaceFilesOnRestartAction;
            if (replacementAction != null)
            {
                this.chkSuppressRestart.Visible = true;
                // The check box shows the inverse of AllowApplicationRestart, so an action that
                // allows restarts shows unchecked.
                this.chkSuppressRestart.Checked = !replacementAction.AllowApplicationRestart;
            }
            else
            {
                this.chkSuppressRestart.Visible = false;
            }
        }

        private void destroyUpdateManager()
        {
            if (mUpdateManager != null)
            {
                // Unsubscribes before disposing so the manager no longer holds a reference to this
                // control.
                mUpdateManager.MappingSourceFileUpdated -= this.mUpdateManager_MappingSourceFileUpdated;
                mUpdateManager.Dispose();
                mUpdateManager = null;
            }
        }

        void mUpdateManager_MappingSourceFileUpdated(object sender, MappingSourceFileUpdatedEventArgs e)
        {
            refreshMapping(e.Mapping);
        }

        private void ctTargetFolder_TargetFolderUpdated(object sender, EventArgs e)
        {
            // The folder editor updates the action's TargetFolder itself; this only marks the
            // builder with Invalidate(false).
            folderActionBuilder.Invalidate(false);
        }

        void binding_BindingComplete(object sender, BindingCompleteEventArgs e)
        {
            // Only pushes from the text box into the builder count; a BindingComplete raised when
            // the control is formatted from the data source is ignored.
            if (this.Builder != null && e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate)
            {
                folderActionBuilder.Invalidate(false);
            }
        }

        /// <summary>
        /// Rebuilds every row from the action's FileMappings, inside Begin/EndUpdate so the list
        /// repaints once; EndUpdate in finally keeps the list drawing even if a row throws.
        /// </summary>
        private void populateLvwFiles()
        {
            try
            {
                this.lvwFiles.BeginUpdate();
                lvwFiles.Items.Clear();
                foreach (FileMappingInfo mapping in folderActionBuilder.Action.FileMappings)
                {
                    addFileListItem(mapping);
                }
            }
            finally
            {
                this.lvwFiles.EndUpdate();
            }
        }

        /// <summary>
        /// Returns the index of a freshly appended 16x16 icon, or -1 when the file is missing or
        /// has no icon, which leaves the row without an image.
        /// </summary>
        private int getFileImageIndex(FileInfo fileInfo)
        {
            if (fileInfo.Exists)
            {
                Bitmap image = getFileBitmap(fileInfo);
                if (image != null)
                {
                    // The image list takes the new bitmap, and Dispose releases it later.
                    this.imageList.Images.Add(image);
                    return (this.imageList.Images.Count - 1);
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns a new 16x16 bitmap owned by the caller, or null when no associated icon can be
        /// read; the icon itself is always disposed in finally.
        /// </summary>
        private static Bitmap getFileBitmap(FileInfo fileInfo)
        {
            Icon icon = null;
            try
            {
                // get the bitmap for the 32x32 version of the icon
                try
                {
                    icon = Icon.ExtractAssociatedIcon(fileInfo.FullName);
                }
                catch (ArgumentException)
                {
                    // extracting the icon can throw an ArgumentException if the file does not exist,
                    // even when we just checked above.  so return null in this case.
                    return null;
                }
                // The full-size bitmap is only a drawing source and is released once the scaled
                // copy exists.
                using (Bitmap fullSizeBitmap = icon.ToBitmap())
                {
                    // create the 16x16 version of the icon from the 32x32 version
                    Bitmap smallBitmap = new Bitmap(16, 16);
                    using (Graphics grfx = Graphics.FromImage(smallBitmap))
                    {
                        // Scales the whole icon into the 16x16 surface instead of cropping it.
                        grfx.DrawImage(fullSizeBitmap, 0, 0, 16, 16);
                    }
                    return smallBitmap;
                }
            }
            finally
            {
                if (icon != null)
                {
                    icon.Dispose();
                }
            }
        }

        /// <summary>
        /// Reverses BindAction: stops the watchers, unhooks and clears the target folder editor,
        /// and removes the description binding, so a later BindAction can add its binding again.
        /// </summary>
        protected override void UnbindAction()
        {
            destroyUpdateManager();
            this.ctTargetFolder.TargetFolderUpdated -= this.ctTargetFolder_TargetFolderUpdated;
            this.ctTargetFolder.TargetFolder = null;
            // The binding exists only after BindAction, so an unbind without a prior bind skips
            // this step.
            if (txtDescription.DataBindings.Count > 0)
            {
                Binding binding = txtDescription.DataBindings["Text"];
                binding.BindingComplete -= binding_BindingComplete;
                this.txtDescription.DataBindings.Remove(binding);
            }
        }
        #endregion

        //here so we don't have to rename all the code that follows to refer to it as the base Builder class
        private FolderActionBuilder folderActionBuilder
        {
            // Returns the same object as Builder; null when no builder is set.
            get { return this.Builder; }
        }

        #region Event Handlers
        private void lvwFiles_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Determine if clicked column is already the column that is being sorted.
            if (e.Column == lvwColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (lvwColumnSorter.Order == SortOrder.Ascending)
                {
                    lvwColumnSorter.Order = SortOrder.Descending;
                }
                else
                {
                    lvwColumnSorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                lvwColumnSorter.SortColumn = e.Column;
                lvwColumnSorter.Order = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            this.lvwFiles.Sort();
        }

        /// <summary>
        /// Shared by the context menu item and the toolbar button; Begin/EndUpdate span the whole
        /// dialog session so all chosen files appear in one repaint.
        /// </summary>
        private void cmdAddFile_Click(object sender, EventArgs e)
        {
            this.lvwFiles.BeginUpdate();
            try
            {
                if (ofdFile.ShowDialog(this) == DialogResult.OK)
                {
                    // The try wraps the whole loop, so an ArgumentException from one file also
                    // skips every file chosen after it.
                    try
                    {
                        foreach (string fileName in ofdFile.FileNames)
                        {
                            addFileFromString(fileName);
                        }
                    }
                    catch (ArgumentException)
                    {
                        //we try to add the new file before adding it to the project
                        //so if it fails we just don't add it
                    }
                }
                // Runs even when the dialog is cancelled, so the builder is invalidated either
                // way.
                folderActionBuilder.Invalidate(true);
                setColumnWidths();
            }
            finally
            {
                this.lvwFiles.EndUpdate();
            }
        }

        /// <summary>
        /// Re-reads size, date, versions and icon from disk for every row, which picks up changes
        /// the watchers did not report.
        /// </summary>
        private void cmdRefresh_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lvwFiles.Items)
            {
                updateListItem(item);
            }
            if (this.Builder != null)
            {
                this.Builder.Invalidate(true);
            }
        }

        /// <summary>
        /// Handler for watcher events: finds the row whose Tag is this same mapping object by
        /// reference, refreshes only that row, then invalidates the builder.
        /// </summary>
        private void refreshMapping(FileMappingInfo mapping)
        {
            foreach (ListViewItem item in lvwFiles.Items)
            {
                if (item.Tag == mapping)
                {
                    updateListItem(item);
                    break;
                }
            }
            if (this.Builder != null)
            {
                this.Builder.Invalidate(true);
            }
        }

        /// <summary>
        /// Turns a path from the dialog or a drop into a mapping and row, replacing any mapping
        /// with the same destination name; a path that FileInfo rejects or that the project cannot
        /// map is skipped without error.
        /// </summary>
        private void addFileFromString(string fileName)
        {
            // create a new instance of FileInfo to test existence
            FileInfo fileInfo = null;
            try
            {
                // The FileInfo constructor checks only the path's form, not whether the file
                // exists, so a missing file with a valid path still gets a mapping.
                fileInfo = new FileInfo(fileName);
            }
            catch (ArgumentException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
            catch (NotSupportedException)
            {
            }

            // if the file exists, add it
            if (fileInfo != null)
            {
                // create a new fileMapping for this file,
                // lopping off the path so it's just
                // the file name and its extension
                string destFileName = fileInfo.Name;
                FileMappingInfo fileMapping = null;
                try
                {
                    // The source is stored in the project's relative-or-absolute form, while the
                    // destination is the bare file name, e.g. a source of "C:\\base\\bin\\App.exe"
                    // gets "App.exe".
                    fileMapping = new FileMappingInfo(
                        Builder.Project.GetRelativeOrAbsolutePath(fileInfo.FullName), destFileName);
                }
                catch (ArgumentException)
                {
                    //we create the filemapping before trying to add it...
                    //file path must be inside base directory, so don't add it
                }
                // A null mapping here means the project rejected the path, and nothing in the
                // action or the list changes.
                if (fileMapping != null)
                {
                    // remove existing FileMappingInfos with the same destination file name
                    Dictionary<FileMappingInfo, ListViewItem> itemLookupTable = null;
                    // Destination names must be unique in the action, ignoring case: adding
                    // "App.exe" drops an existing mapping whose destination is "app.exe" before
                    // the new one is added.
                    var mappings = this.folderActionBuilder.Action.FileMappings;
                    // Counts down so RemoveAt does not shift the indices still to be checked.
                    for (var i = mappings.Count - 1; i >= 0; --i)
                    {
                        if (string.Compare(mappings[i].DestinationFileName,
                            destFileName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // The row must be removed while mappings[i] still refers to the old
                            // mapping, so this comes before RemoveAt.
                            removeListItem(mappings[i], ref itemLookupTable);
                            mappings.RemoveAt(i);
                        }
                    }

                    // add the new file mapping
                    mappings.Add(fileMapping);
                    addFileListItem(fileMapping);
                }
            }
        }

        /// <summary>
        /// The caller's table is built once, on first use, from the rows' Tags, and then serves
        /// every removal of that call; it maps each mapping to its row and also drops the mapping
        /// from the watchers.
        /// </summary>
        private void removeListItem(FileMappingInfo mapping, ref Dictionary<FileMappingInfo,ListViewItem> itemLookupTable)
        {
            if (itemLookupTable == null)
            {
                itemLookupTable = new Dictionary<FileMappingInfo, ListViewItem>(lvwFiles.Items.Count);
                foreach (ListViewItem item in lvwFiles.Items)
                {
                    itemLookupTable.Add((FileMappingInfo)item.Tag, item);
                }
            }

            // Looks the row up by its mapping; the table is not updated afterwards, but each
            // mapping is removed only once.
            lvwFiles.Items.Remove(itemLookupTable[mapping]);
            if (mUpdateManager != null)
            {
                mUpdateManager.RemoveMapping(mapping);
            }
        }

        /// <summary>
        /// The new row gets seven empty texts, one for each column, so updateListItem can write
        /// SubItems 0 to 6 without adding any.
        /// </summary>
        private void addFileListItem(FileMappingInfo mapping)
        {
            //placeholder strings so we can add a Tag to the item
            ListViewItem item = new ListViewItem(new string[7]);
            item.Tag = mapping;
            // Fills the row from disk before it is inserted, so the sorter places it using its
            // final values.
            updateListItem(item);
            if (mUpdateManager != null)
            {
                mUpdateManager.AddOrUpdateMapping(mapping);
            }
            lvwFiles.Items.Add(item);
        }

        /// <summary>
        /// Refreshes a row's texts, Tags, tooltip, tint and icon from the source file, resolved
        /// through the project; when the path cannot be resolved, the row keeps its previous
        /// values.
        /// </summary>
        private void updateListItem(ListViewItem item)
        {
            FileMappingInfo fileMapping = (FileMappingInfo)item.Tag;
            FileInfo fileInfo = null;
            try
            {
                fileInfo = new FileInfo(Builder.Project.ReconstructPath(fileMapping.SourceFileName));
            }
            catch (ArgumentException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }
            catch (NotSupportedException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
            if (fileInfo != null)
            {
                string fileName = fileInfo.Name;

                // update the listItem
                item.SubItems[0].Text = fileName;
                item.SubItems[1].Text = fileInfo.Extension;
                try
                {
                    // Shows whole kilobytes by integer division, e.g. 1,500 bytes shows as 1,
                    // while the Tag keeps the exact byte count.
                    item.SubItems[2].Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.FolderActionBuilderEditor_FileSizeFormat, fileInfo.Length / 1024);
                    item.SubItems[2].Tag = fileInfo.Length;
                }
                catch (IOException)
                {
                    item.SubItems[2].Text = Properties.Resources.FolderActionBuilderEditor_FileSize_Error;
                    // -1 in the Tag marks a size that could not be read.
                    item.SubItems[2].Tag = -1;
                }
                // The Tag keeps the full DateTime, while the text uses the short "g" date and time
                // pattern of the current culture.
                item.SubItems[3].Tag = fileInfo.LastWriteTime;

                item.SubItems[3].Text = fileInfo.LastWriteTime.ToString("g", CultureInfo.CurrentCulture);
                Version assemblyVersion = getAssemblyVersion(fileInfo);
                if (assemblyVersion != null)
                {
                    item.SubItems[4].Tag = assemblyVersion;
                    item.SubItems[4].Text = assemblyVersion.ToString();
                }
                else
                {
                    // Files without a version get an empty text and a Version with no components
                    // in the Tag, so the Tag is never null.
                    item.SubItems[4].Tag = new Version();
                    item.SubItems[4].Text = string.Empty;
                }
                Version fileVersion = getFileVersion(fileInfo);
                if (fileVersion != null)
                {
                    item.SubItems[5].Tag = fileVersion;
                    item.SubItems[5].Text = fileVersion.ToString();
                }
                else
                {
                    item.SubItems[5].Tag = new Version();
                    item.SubItems[5].Text = string.Empty;
                }
                // The last column shows the source file's full directory path, not its
                // project-relative form.
                item.SubItems[6].Text = fileInfo.Directory.FullName;
                if (fileInfo.Exists)
                {
                    item.ToolTipText = fileInfo.FullName;
                }
                else
                {
                    // A missing file keeps its row, and the tooltip uses the missing-file format
                    // with the full path in place of the plain path.
                    item.ToolTipText = string.Format(CultureInfo.CurrentCulture, Properties.Resources.FolderActionBuilderEditor_MissingFileFormat, fileInfo.FullName);
                }

                // update the icon
                if (fileInfo.Exists)
                {
                    item.BackColor = lvwFiles.BackColor;
                    item.ImageIndex = getFileImageIndex(fileInfo);
                }
                else
                {
                    // Tints the list background toward red for a missing file: on white
                    // (255,255,255) red stays (255*4+255)/5 = 255 while green and blue become
                    // 255*4/5 = 204.
                    item.BackColor = Color.FromArgb((lvwFiles.BackColor.R * 4 + 255) / 5, lvwFiles.BackColor.G * 4 / 5, lvwFiles.BackColor.B * 4 / 5);
                    // Index 0 is the image loaded from the resource stream in InitializeComponent.
                    item.ImageIndex = 0;
                }
            }
        }

        /// <summary>
        /// Only .exe and .dll files, in any letter case, are read for an assembly version; every
        /// other extension gets null.
        /// </summary>
        private static Version getAssemblyVersion(FileInfo fileInfo)
        {
            if (string.Compare(fileInfo.Extension, ".exe", StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(fileInfo.Extension, ".dll", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return AssemblyVersionFinder.ReadPublishAssemblyVersionFromFile(fileInfo.FullName);
            }
            return null;
        }

        /// <summary>
        /// Reads the Win32 file version of .exe and .dll files only, building a four-part Version
        /// from its parts; an IOException or any other extension gives null.
        /// </summary>
        private static Version getFileVersion(FileInfo fileInfo)
        {
            if (string.Compare(fileInfo.Extension, ".exe", StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(fileInfo.Extension, ".dll", StringComparison.OrdinalIgnoreCase) == 0)
            {
                try
                {
                    FileVersionInfo verInfo = FileVersionInfo.GetVersionInfo(fileInfo.FullName);
                    if (verInfo != null
                        && verInfo.FileMajorPart > 0
                        || verInfo.FileMinorPart > 0
                        || verInfo.FileBuildPart > 0
                        || verInfo.FilePrivatePart > 0
                        || verInfo.CompanyName != null
                        || verInfo.Comments != null
                        || verInfo.FileDescription != null
                        || verInfo.ProductName != null
                        || verInfo.LegalCopyright != null
                        || verInfo.LegalTrademarks != null)
                    {
                        return new Version(verInfo.FileMajorPart, verInfo.FileMinorPart, verInfo.FileBuildPart, verInfo.FilePrivatePart);
                    }
                }
                catch (IOException)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// With rows present, the name column fits its longest name, and the type and size columns
        /// fit their headers; the last column then takes whatever width is left.
        /// </summary>
        private void setColumnWidths()
        {
            if (lvwFiles.Items.Count > 0)
            {
                lvwFiles.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                lvwFiles.Columns[1].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
                lvwFiles.Columns[2].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
            }
            lvwFiles.SizeLastColumn();
        }

        /// <summary>
        /// Takes each selected mapping out of the action, the watchers and the list view,
        /// invalidating the builder once for every removed row.
        /// </summary>
        private void cmdRemoveFile_Click(object sender, EventArgs e)
        {
            try
            {
                this.lvwFiles.BeginUpdate();
                foreach (ListViewItem item in lvwFiles.SelectedItems)
                {
                    FileMappingInfo fileMapping = (FileMappingInfo)item.Tag;
                    folderActionBuilder.Action.FileMappings.Remove(fileMapping);
                    if (mUpdateManager != null)
                    {
                        mUpdateManager.RemoveMapping(fileMapping);
                    }
                    lvwFiles.Items.Remove(item);
                    folderActionBuilder.Invalidate(true);
                }
            }
            finally
            {
                this.lvwFiles.EndUpdate();
            }
        }

        private void lvwFilesContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Remove is offered only when at least one row is selected; Add stays enabled.
            cmdRemoveFile.Enabled = lvwFiles.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Exactly one selected row opens the source path editor; the Text assignment fires
        /// txtSelectedFile_TextChanged, which finds the path unchanged and does nothing.
        /// </summary>
        private void lvwFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            tsbRemoveFiles.Enabled = lvwFiles.SelectedItems.Count > 0;
            if (lvwFiles.SelectedItems.Count == 1)
            {
                FileMappingInfo mapping = (FileMappingInfo)lvwFiles.SelectedItems[0].Tag;
                this.txtSelectedFile.Text = mapping.SourceFileName;
                this.pnlSelectedFile.Enabled = true;
            }
            else
            {
                // Disabling first means the clearing below happens with no single selection, so
                // txtSelectedFile_TextChanged does not touch any mapping.
                this.pnlSelectedFile.Enabled = false;
                this.txtSelectedFile.Text = string.Empty;
            }
        }

        private void lvwFiles_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops get the Copy effect; any other data leaves the effect as it was, so
            // it cannot be dropped.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void lvwFiles_DragDrop(object sender, DragEventArgs e)
        {
            // Uses the same path as the add-files command: each dropped path goes through
            // addFileFromString, then one invalidate and one column resize for the whole drop.
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (files != null && files.Length != 0)
            {
                this.lvwFiles.BeginUpdate();
                try
                {
                    foreach (string fileName in files)
                    {
                        addFileFromString(fileName);
                    }
                    folderActionBuilder.Invalidate(true);
                    setColumnWidths();
                }
                finally
                {
                    this.lvwFiles.EndUpdate();
                }
            }
        }

        private void lvwFiles_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Routes the Delete key through the context menu's Remove item, so keyboard and
                // menu removal share cmdRemoveFile_Click.
                this.cmdRemoveFile.PerformClick();
            }
        }

        private void picHelp_Click(object sender, EventArgs e)
        {
            this.ShowHelp();
        }

        /// <summary>
        /// Typing a new source path retargets the one selected mapping: the destination name
        /// follows the new file name, the watcher entry moves and the row is re-read.
        /// </summary>
        private void txtSelectedFile_TextChanged(object sender, EventArgs e)
        {
            if (lvwFiles.SelectedItems.Count == 1)
            {
                FileMappingInfo mapping = (FileMappingInfo)lvwFiles.SelectedItems[0].Tag;
                // Skips text that already matches, e.g. the value written by
                // lvwFiles_SelectedIndexChanged, so selecting a row changes nothing.
                if (mapping.SourceFileName != this.txtSelectedFile.Text)
                {
                    mapping.SourceFileName = this.txtSelectedFile.Text;
                    string fileName = this.Builder.Project.ReconstructPath(mapping.SourceFileName);
                    try
                    {
                        mapping.DestinationFileName = Path.GetFileName(fileName);
                    }
                    catch (ArgumentException)
                    {
                        //Path.GetFileName() could break if there's an invalid char in the path.
                        //since we want to change the behavior of display with new dest file name,
                        //we fix it up ourselves to split on directory sep chars.

                        int lastSepIndex = fileName.LastIndexOf('\\');
                        // Takes the text after the last backslash, or else after the last forward
                        // slash: "lib\\a?.dll" gives "a?.dll", and a name with neither separator
                        // is used whole.
                        if (lastSepIndex == -1) lastSepIndex = fileName.LastIndexOf('/');
                        if (lastSepIndex == -1)
                            mapping.DestinationFileName = fileName;
                        else
                            mapping.DestinationFileName = fileName.Substring(lastSepIndex + 1);
                    }
                    if (mUpdateManager != null)
                    {
                        // Re-registers under the new path; AddOrUpdateMapping drops the
                        // registration for the old path first.
                        mUpdateManager.AddOrUpdateMapping(mapping);
                    }
                    updateListItem(lvwFiles.SelectedItems[0]);
                    this.Builder.Invalidate(true);
                }
            }
        }

        /// <summary>
        /// Picks one replacement file for the selected row; writing txtSelectedFile.Text runs
        /// txtSelectedFile_TextChanged, which updates the mapping.
        /// </summary>
        private void btnBrowseSelectedFile_Click(object sender, EventArgs e)
        {
            try
            {
                this.ofdFile.Multiselect = false;
                if (this.ofdFile.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        txtSelectedFile.Text = this.Builder.Project.GetRelativeOrAbsolutePath(this.ofdFile.FileName);
                    }
                    catch (ArgumentException)
                    {
                        //file path must be inside base directory, so don't change it
                    }
                }
            }
            finally
            {
                // Restores multiple selection for the add-files command, even if the dialog or the
                // path conversion throws.
                this.ofdFile.Multiselect = true;
            }
        }

        private void chkSuppressRestart_CheckedChanged(object sender, EventArgs e)
        {
            var action = this.Builder.Action as ReplaceFilesOnRestartAction;
            // The check box is the inverse of AllowApplicationRestart, so equal values mean the UI
            // and the action disagree; this keeps the Checked assignment in BindAction from
            // writing back or invalidating.
            if ((action != null) && (chkSuppressRestart.Checked == action.AllowApplicationRestart))
            {
                action.AllowApplicationRestart = !this.chkSuppressRestart.Checked;
                this.Builder.Invalidate(false);
            }

        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Builds the child controls, applies the localized layout from resources and wires every
        /// event handler; both toolbar buttons share the handlers of the matching context menu
        /// items.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderActionBuilderEditor));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lvwFiles = new AutoFillLastColumnListView();
            this.fileName = new System.Windows.Forms.ColumnHeader();
            this.type = new System.Windows.Forms.ColumnHeader();
            this.size = new System.Windows.Forms.ColumnHeader();
            this.colModified = new System.Windows.Forms.ColumnHeader();
            this.assemblyVersion = new System.Windows.Forms.ColumnHeader();
            this.fileVersion = new System.Windows.Forms.ColumnHeader();
            this.localPath = new System.Windows.Forms.ColumnHeader();
            this.lvwFilesContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmdAddFile = new System.Windows.Forms.ToolStripMenuItem();
            this.cmdRemoveFile = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.ActionDescription = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.ctTargetFolder = new TargetFolderEditor();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbAddFiles = new System.Windows.Forms.ToolStripButton();
            this.tsbRemoveFiles = new System.Windows.Forms.ToolStripButton();
            this.cmdRefresh = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.picHelp = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtSelectedFile = new System.Windows.Forms.TextBox();
            this.btnBrowseSelectedFile = new System.Windows.Forms.Button();
            this.ofdFile = new System.Windows.Forms.OpenFileDialog();
            this.pnlSelectedFile = new System.Windows.Forms.Panel();
            this.chkSuppressRestart = new System.Windows.Forms.CheckBox();
            this.lvwFilesContextMenu.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
            this.pnlSelectedFile.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lvwFiles
            // 
            this.lvwFiles.AllowDrop = true;
            this.lvwFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fileName,
            this.type,
            this.size,
            this.colModified,
            this.assemblyVersion,
            this.fileVersion,
            this.localPath});
            this.lvwFiles.ContextMenuStrip = this.lvwFilesContextMenu;
            resources.ApplyResources(this.lvwFiles, "lvwFiles");
            this.lvwFiles.FullRowSelect = true;
            this.lvwFiles.Name = "lvwFiles";
            this.lvwFiles.ShowItemToolTips = true;
            this.lvwFiles.SmallImageList = this.imageList;
            this.lvwFiles.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvwFiles.UseCompatibleStateImageBehavior = false;
            this.lvwFiles.View = System.Windows.Forms.View.Details;
            this.lvwFiles.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvwFiles_ColumnClick);
            this.lvwFiles.SelectedIndexChanged += new System.EventHandler(this.lvwFiles_SelectedIndexChanged);
            this.lvwFiles.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvwFiles_DragDrop);
            this.lvwFiles.DragEnter += new System.Windows.Forms.DragEventHandler(this.lvwFiles_DragEnter);
            this.lvwFiles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvwFiles_KeyDown);
            // 
            // fileName
            // 
            resources.ApplyResources(this.fileName, "fileName");
            // 
            // type
            // 
            resources.ApplyResources(this.type, "type");
            // 
            // size
            // 
            resources.ApplyResources(this.size, "size");
            // 
            // colModified
            // 
            resources.ApplyResources(this.colModified, "colModified");
            // 
            // assemblyVersion
            // 
            resources.ApplyResources(this.assemblyVersion, "assemblyVersion");
            // 
            // fileVersion
            // 
            resources.ApplyResources(this.fileVersion, "fileVersion");
            // 
            // localPath
            // 
            resources.ApplyResources(this.localPath, "localPath");
            // 
            // lvwFilesContextMenu
            // 
            this.lvwFilesContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdAddFile,
            this.cmdRemoveFile});
            this.lvwFilesContextMenu.Name = "lvwFilesContextMenu";
            resources.ApplyResources(this.lvwFilesContextMenu, "lvwFilesContextMenu");
            this.lvwFilesContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.lvwFilesContextMenu_Opening);
            // 
            // cmdAddFile
            // 
            this.cmdAddFile.Image = Properties.Resources.new_document_16;
            this.cmdAddFile.Name = "cmdAddFile";
            resources.ApplyResources(this.cmdAddFile, "cmdAddFile");
            this.cmdAddFile.Click += new System.EventHandler(this.cmdAddFile_Click);
            // 
            // cmdRemoveFile
            // 
            this.cmdRemoveFile.Image = Properties.Resources.delete_16;
            this.cmdRemoveFile.Name = "cmdRemoveFile";
            resources.ApplyResources(this.cmdRemoveFile, "cmdRemoveFile");
            this.cmdRemoveFile.Click += new System.EventHandler(this.cmdRemoveFile_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "ValidActionNo.png");
            // 
            // ActionDescription
            // 
            resources.ApplyResources(this.ActionDescription, "ActionDescription");
            this.ActionDescription.Name = "ActionDescription";
            // 
            // txtDescription
            // 
            resources.ApplyResources(this.txtDescription, "txtDescription");
            this.txtDescription.Name = "txtDescription";
            // 
            // ctTargetFolder
            // 
            resources.ApplyResources(this.ctTargetFolder, "ctTargetFolder");
            this.ctTargetFolder.BackColor = System.Drawing.SystemColors.Window;
            this.ctTargetFolder.Name = "ctTargetFolder";
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbAddFiles,
            this.tsbRemoveFiles,
            this.cmdRefresh});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // tsbAddFiles
            // 
            this.tsbAddFiles.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAddFiles.Image = Properties.Resources.new_document_16;
            resources.ApplyResources(this.tsbAddFiles, "tsbAddFiles");
            this.tsbAddFiles.Name = "tsbAddFiles";
            this.tsbAddFiles.Click += new System.EventHandler(this.cmdAddFile_Click);
            // 
            // tsbRemoveFiles
            // 
            this.tsbRemoveFiles.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbRemoveFiles, "tsbRemoveFiles");
            this.tsbRemoveFiles.Image = Properties.Resources.delete_16;
            this.tsbRemoveFiles.Name = "tsbRemoveFiles";
            this.tsbRemoveFiles.Click += new System.EventHandler(this.cmdRemoveFile_Click);
            // 
            // cmdRefresh
            // 
            this.cmdRefresh.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.cmdRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdRefresh.Image = Properties.Resources.Refresh2;
            resources.ApplyResources(this.cmdRefresh, "cmdRefresh");
            this.cmdRefresh.Name = "cmdRefresh";
            this.cmdRefresh.Click += new System.EventHandler(this.cmdRefresh_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.lvwFiles);
            this.panel1.Controls.Add(this.toolStrip1);
            this.panel1.Name = "panel1";
            // 
            // picHelp
            // 
            resources.ApplyResources(this.picHelp, "picHelp");
            this.picHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picHelp.Image = Properties.Resources.Help;
            this.picHelp.Name = "picHelp";
            this.picHelp.TabStop = false;
            this.picHelp.Click += new System.EventHandler(this.picHelp_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // txtSelectedFile
            // 
            resources.ApplyResources(this.txtSelectedFile, "txtSelectedFile");
            this.txtSelectedFile.Name = "txtSelectedFile";
            this.txtSelectedFile.TextChanged += new System.EventHandler(this.txtSelectedFile_TextChanged);
            // 
            // btnBrowseSelectedFile
            // 
            resources.ApplyResources(this.btnBrowseSelectedFile, "btnBrowseSelectedFile");
            this.btnBrowseSelectedFile.Name = "btnBrowseSelectedFile";
            this.btnBrowseSelectedFile.UseVisualStyleBackColor = true;
            this.btnBrowseSelectedFile.Click += new System.EventHandler(this.btnBrowseSelectedFile_Click);
            // 
            // ofdFile
            // 
            this.ofdFile.CheckFileExists = false;
            this.ofdFile.CheckPathExists = false;
            resources.ApplyResources(this.ofdFile, "ofdFile");
            this.ofdFile.Multiselect = true;
            // 
            // pnlSelectedFile
            // 
            resources.ApplyResources(this.pnlSelectedFile, "pnlSelectedFile");
            this.pnlSelectedFile.Controls.Add(this.label3);
            this.pnlSelectedFile.Controls.Add(this.btnBrowseSelectedFile);
            this.pnlSelectedFile.Controls.Add(this.txtSelectedFile);
            this.pnlSelectedFile.Name = "pnlSelectedFile";
            // 
            // chkSuppressRestart
            // 
            resources.ApplyResources(this.chkSuppressRestart, "chkSuppressRestart");
            this.chkSuppressRestart.Name = "chkSuppressRestart";
            this.chkSuppressRestart.UseVisualStyleBackColor = true;
            this.chkSuppressRestart.CheckedChanged += new System.EventHandler(this.chkSuppressRestart_CheckedChanged);
            // 
            // FolderActionBuilderEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.picHelp);
            this.Controls.Add(this.chkSuppressRestart);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.ActionDescription);
            this.Controls.Add(this.ctTargetFolder);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pnlSelectedFile);
            this.MinimumSize = new System.Drawing.Size(637, 250);
            this.Name = "FolderActionBuilderEditor";
            this.lvwFilesContextMenu.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
            this.pnlSelectedFile.ResumeLayout(false);
            this.pnlSelectedFile.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// A details-view ListView whose last column always stretches to fill the width left after
        /// the other columns.
        /// </summary>
        private class AutoFillLastColumnListView : ListView
        {
            #region Overrides of Control

            /// <summary>
            /// Resizes the last column on the side that keeps the columns within the control:
            /// before the bounds change when shrinking, after it when growing.
            /// </summary>
            protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
            {
                // Assumes a vertical scroll bar is always shown, e.g. width 600 with a 17-pixel
                // scroll bar gives 583.
                int clientWidth = width - SystemInformation.VerticalScrollBarWidth;
                // mLastWidth is -1 until the first call, so the first resize always takes the
                // growing branch.
                if (this.mLastWidth != -1 && clientWidth < this.mLastWidth)
                {
                    // if we're making it smaller, size the last column first
                    this.sizeLastColumn(clientWidth);
                    base.SetBoundsCore(x, y, width, height, specified);
                }
                else
                {
                    // if we're making it bigger, make it bigger first
                    base.SetBoundsCore(x, y, width, height, specified);
                    this.sizeLastColumn(clientWidth);
                }
                this.mLastWidth = clientWidth;
            }

            protected override void OnSystemColorsChanged(EventArgs e)
            {
                base.OnSystemColorsChanged(e);
                // A change of system colors can change the scroll bar width that the fill
                // calculation subtracts, so the last column is refitted.
                this.SizeLastColumn();
            }

            #endregion

            /// <summary>
            /// Public entry used by the editor after rows or column widths change, based on the
            /// control's current width.
            /// </summary>
            public void SizeLastColumn()
            {
                this.sizeLastColumn(this.Width - SystemInformation.VerticalScrollBarWidth);
            }

            /// <summary>
            /// Sets the last column to clientWidth minus the other columns and a 4-pixel margin,
            /// e.g. 583 - 400 - 4 = 179; if nothing is left, the width is set to 0 rather than a
            /// negative value.
            /// </summary>
            private void sizeLastColumn(int clientWidth)
            {
                int otherColumnWidths = 0;
                int lastColumnIndex = Columns.Count - 1;
                // A list without columns has nothing to size.
                if (lastColumnIndex == -1) return;
                for (int i = 0; i < lastColumnIndex; ++i)
                {
                    otherColumnWidths += Columns[i].Width;
                }
                // four pixels is the party line.
                int lastColumnWidth = clientWidth - otherColumnWidths - 4;
                if (lastColumnWidth > 0)
                {
                    Columns[lastColumnIndex].Width = lastColumnWidth;
                }
                else
                {
                    Columns[lastColumnIndex].Width = 0;
                }
            }

            /// <summary>
            /// The client width seen by the previous SetBoundsCore call, compared against the new
            /// width to tell shrinking from growing.
            /// </summary>
            private int mLastWidth = -1;
        }

        #region FileUpdateManager classes

        /// <summary>
        /// Carries the mapping whose source file a watcher saw change, from FileUpdateManager to
        /// the editor.
        /// </summary>
        private class MappingSourceFileUpdatedEventArgs : EventArgs
        {
            private FileMappingInfo mMapping;
            public MappingSourceFileUpdatedEventArgs(FileMappingInfo mapping)
            {
                mMapping = mapping;
            }
            public FileMappingInfo Mapping
            {
                get { return mMapping; }
            }
        }

        /// <summary>
        /// Maps each watched FileMappingInfo to its full source path and shares one WatcherInfo per
        /// directory among all mappings in that directory, raising MappingSourceFileUpdated when
        /// one of their files changes.
        /// </summary>
        private class FileUpdateManager : IDisposable
        {
            private IActionProject mProject;
            private ISynchronizeInvoke mSynchronizingObject;
            /// <summary>
            /// The full path each mapping was last registered under, kept so its watcher entry can
            /// be found again after SourceFileName has changed.
            /// </summary>
            private Dictionary<FileMappingInfo, string> mWatchedMappings;
            //for each directory there can be multiple files mapped from that directory
            private Dictionary<string, WatcherInfo> mWatchers;

            public FileUpdateManager(IActionProject project, ISynchronizeInvoke synchronizingObject)
            {
                if (project == null) throw new ArgumentNullException("project");
                if (synchronizingObject == null) throw new ArgumentNullException("synchronizingObject");
                mProject = project;
                mSynchronizingObject = synchronizingObject;
                mWatchedMappings = new Dictionary<FileMappingInfo, string>();
                // Directory keys ignore case, so "C:\\Bin" and "c:\\bin" share one watcher.
                mWatchers = new Dictionary<string, WatcherInfo>(StringComparer.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Stops every directory watcher and forgets every mapping.
            /// </summary>
            public void Dispose()
            {
                foreach (WatcherInfo watcher in mWatchers.Values)
                {
                    watcher.Dispose();
                }
                mWatchers.Clear();
                mWatchedMappings.Clear();
            }

            /// <summary>
            /// Registers a mapping under its current resolved path, or moves it there from the path
            /// it had before.
            /// </summary>
            public void AddOrUpdateMapping(FileMappingInfo mapping)
            {
                string path = null;
                try
                {
                    // A path that cannot be resolved leaves the mapping unwatched rather than
                    // failing the edit.
                    path = this.getMappingPath(mapping);
                }
                catch (ArgumentException)
                {
                }
                catch (System.Security.SecurityException)
                {
                }
                catch (NotSupportedException)
                {
                }
                catch (IOException)
                {
                }
                // Drop any earlier registration of this mapping first. WatcherInfo.AddFile replaces
                // an entry with the same file name, and the
                // mapping may also have moved to another directory.
                this.removeMappingInternal(mapping);
                if (path == null)
                {
                    // A mapping whose new path cannot be resolved is forgotten completely, and its
                    // old entry is already gone.
                    mWatchedMappings.Remove(mapping);
                    return;
                }
                // The directory picks the shared watcher and the bare file name is the key inside
                // it, e.g. "C:\\src\\a.dll" gives "C:\\src" and "a.dll".
                string directoryPath = Path.GetDirectoryName(path);
                string fileName = Path.GetFileName(path);
                WatcherInfo watcher;
                if (!mWatchers.TryGetValue(directoryPath, out watcher))
                {
                    try
                    {
                        // WatcherInfo turns any failure to start watching into
                        // InvalidOperationException, which is caught here.
                        watcher = new WatcherInfo(this, directoryPath);
                    }
                    catch (InvalidOperationException)
                    {
                        //if we can't create a watcher then we can't update the file populations in the folder
                        //it's not a fatal error so we silently return
                        return;
                    }
                    mWatchers.Add(directoryPath, watcher);
                }
                watcher.AddFile(fileName, mapping);
                mWatchedMappings[mapping] = path;
                // Disposes any watcher left with no files, e.g. the old directory's watcher after
                // a mapping moved elsewhere.
                cleanupEmptyWatchers();
            }

            /// <summary>
            /// Drops the mapping's watcher entry and its recorded path, then closes any watcher
            /// that is now empty.
            /// </summary>
            public void RemoveMapping(FileMappingInfo mapping)
            {
                removeMappingInternal(mapping);
                mWatchedMappings.Remove(mapping);
                cleanupEmptyWatchers();
            }

            /// <summary>
            /// Uses the recorded path, not the mapping's current one, because the source may
            /// already have been changed to a new value.
            /// </summary>
            private void removeMappingInternal(FileMappingInfo mapping)
            {
                string path;
                if (mWatchedMappings.TryGetValue(mapping, out path))
                {
                    string directoryPath = Path.GetDirectoryName(path);
                    string fileName = Path.GetFileName(path);
                    WatcherInfo watcher;
                    if (mWatchers.TryGetValue(directoryPath, out watcher))
                    {
                        watcher.RemoveFile(fileName, mapping);
                    }
                }
            }

            /// <summary>
            /// Collects the keys first, because removing entries while enumerating the dictionary
            /// would throw.
            /// </summary>
            private void cleanupEmptyWatchers()
            {
                List<string> deleteList = new List<string>(mWatchers.Count);
                foreach (KeyValuePair<string, WatcherInfo> pair in mWatchers)
                {
                    if (pair.Value.IsEmpty)
                    {
                        deleteList.Add(pair.Key);
                    }
                }
                foreach (string deleteMe in deleteList)
                {
                    mWatchers[deleteMe].Dispose();
                    mWatchers.Remove(deleteMe);
                }
            }

            private string getMappingPath(FileMappingInfo mapping)
            {
                // Resolves the project-relative source and normalizes it to a full path, so the
                // same file always gives the same directory key.
                return Path.GetFullPath(mProject.ReconstructPath(mapping.SourceFileName));
            }

            private void handleMappingSourceFileChanged(FileMappingInfo mapping)
            {
                this.OnMappingSourceFileUpdated(new MappingSourceFileUpdatedEventArgs(mapping));
            }

            public event EventHandler<MappingSourceFileUpdatedEventArgs> MappingSourceFileUpdated;

            protected virtual void OnMappingSourceFileUpdated(MappingSourceFileUpdatedEventArgs e)
            {
                // Copies the delegate before the null check, so a handler removed in between is
                // not called as null.
                EventHandler<MappingSourceFileUpdatedEventArgs> handler = MappingSourceFileUpdated;
                if (handler != null)
                {
                    handler(this, e);
                }
            }

            /// <summary>
            /// Owns one FileSystemWatcher for one directory and a case-insensitive table from file
            /// name to mapping; only file names in the table produce notifications.
            /// </summary>
            private class WatcherInfo : IDisposable
            {
                private FileUpdateManager mManager;
                private System.IO.FileSystemWatcher mWatcher;
                private Dictionary<string, FileMappingInfo> mFileTable;

                public WatcherInfo(FileUpdateManager manager, string directoryPath)
                {
                    if (manager == null) throw new ArgumentNullException("manager");
                    mManager = manager;

                    try
                    {
                        //this can throw an ArgumentException if you pass an empty string to it
                        mWatcher = new System.IO.FileSystemWatcher(directoryPath);
                    }
                    catch (ArgumentException e)
                    {
                        // Rewraps the failure as InvalidOperationException, which is the one
                        // exception AddOrUpdateMapping expects.
                        throw new InvalidOperationException(Properties.Resources.InvalidOperationException_UnableToStartWatchingDirectory, e);
                    }
                    mFileTable = new Dictionary<string, FileMappingInfo>(StringComparer.OrdinalIgnoreCase);

                    // Events are marshalled to the editor control's thread, so handlers further up
                    // can update the list view directly.
                    mWatcher.SynchronizingObject = mManager.mSynchronizingObject;
                    // Only files directly in this directory are watched, which matches one watcher
                    // per directory.
                    mWatcher.IncludeSubdirectories = false;
                    mWatcher.Error += this.mWatcher_Error;
                    mWatcher.Changed += this.mWatcher_Changed;
                    mWatcher.Created += this.mWatcher_Created;
                    mWatcher.Deleted += this.mWatcher_Deleted;
                    mWatcher.Renamed += this.mWatcher_Renamed;
                    try
                    {
                        // Watching starts only after every handler is attached, so no early event
                        // is missed.
                        mWatcher.EnableRaisingEvents = true;
                    }
                    catch (PlatformNotSupportedException e)
                    {
                        throw new InvalidOperationException(Properties.Resources.InvalidOperationException_UnableToStartWatchingDirectory, e);
                    }
                    catch (FileNotFoundException e)
                    {
                        throw new InvalidOperationException(Properties.Resources.InvalidOperationException_UnableToStartWatchingDirectory, e);
                    }
                    catch (ArgumentException e)
                    {
                        throw new InvalidOperationException(Properties.Resources.InvalidOperationException_UnableToStartWatchingDirectory, e);
                    }
                }

                /// <summary>
                /// True once every file has been removed; cleanupEmptyWatchers then disposes this
                /// watcher.
                /// </summary>
                public bool IsEmpty
                {
                    get { return mFileTable.Count == 0; }
                }

                /// <summary>
                /// One entry per file name: a second mapping of the same source file takes the
                /// name's entry from the first.
                /// </summary>
                public void AddFile(string fileName, FileMappingInfo mapping)
                {
                    //if the file is already added its entry is replaced by this mapping
                    mFileTable[fileName] = mapping;
                }

                public void RemoveFile(string fileName, FileMappingInfo mapping)
                {
                    // Another mapping of the same file may have replaced this one's entry; that
                    // entry stays.
                    FileMappingInfo current;
                    // Removes the entry only if it still belongs to this mapping, compared by
                    // reference, so removing the mapping that lost the entry leaves the newer one
                    // watched.
                    if (mFileTable.TryGetValue(fileName, out current) && current == mapping)
                        mFileTable.Remove(fileName);
                }
                
                #region FSW event handlers
                /// <summary>
                /// A rename can make a watched name appear or disappear, so both the new and the
                /// old name are checked.
                /// </summary>
                private void mWatcher_Renamed(object sender, RenamedEventArgs e)
                {
                    this.updateByFileName(e.Name);
                    this.updateByFileName(e.OldName);
                }

                private void mWatcher_Deleted(object sender, FileSystemEventArgs e)
                {
                    this.updateByFileName(e.Name);
                }

                private void mWatcher_Created(object sender, FileSystemEventArgs e)
                {
                    this.updateByFileName(e.Name);
                }

                private void mWatcher_Changed(object sender, FileSystemEventArgs e)
                {
                    this.updateByFileName(e.Name);
                }

                /// <summary>
                /// An Error can mean events were lost, so every mapping in this directory is
                /// refreshed rather than guessing which ones changed.
                /// </summary>
                private void mWatcher_Error(object sender, ErrorEventArgs e)
                {
                    foreach(var mapping in this.mFileTable.Values)
                    {
                        updateMapping(mapping);
                    }
                }
                #endregion

                private void updateByFileName(string fileName)
                {
                    FileMappingInfo mapping;
                    // Changes to files that no mapping uses are ignored.
                    if (mFileTable.TryGetValue(fileName, out mapping))
                    {
                        updateMapping(mapping);
                    }
                }

                private void updateMapping(FileMappingInfo mapping)
                {
                    mManager.handleMappingSourceFileChanged(mapping);
                }

                /// <summary>
                /// Detaches every handler before disposing the FileSystemWatcher, so no later event
                /// reaches the manager.
                /// </summary>
                public void Dispose()
                {
                    mWatcher.Error -= this.mWatcher_Error;
                    mWatcher.Changed -= this.mWatcher_Changed;
                    mWatcher.Created -= this.mWatcher_Created;
                    mWatcher.Deleted -= this.mWatcher_Deleted;
                    mWatcher.Renamed -= this.mWatcher_Renamed;
                    mWatcher.Dispose();
                }
            }
        }

        #endregion

    }
}
