/*
 * Runs a fixed-size dialog that edits a project's list of extra files, each held as a mapping from
 * a source path to a destination file name and shown as one row in a details list view. The
 * project's current entries and any files picked in the open dialog both pass through
 * addFileFromString, which keeps mWorkingCollection and the list rows in step. The Tag of each row
 * refers to its mapping, so removing rows and editing the selected path both act on that shared
 * object and then redraw the row from the file on disk. Results go back to the caller through
 * TransferPaths, which copies source names into a given collection only if something changed. A
 * nested list view subclass stretches its last column to fill the control's width.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.IO;
	using System.Security;
	using System.Windows.Forms;

	using Ralbevio.LannoRex.Update.Engine;

	internal class CustomUIDependenciesForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Holds the same mappings as the list rows; removing or replacing an entry here must also
		/// remove its row, which removeListItem and tsbRemoveFiles_Click do.
		/// </summary>
		private FileMappingInfoCollection mWorkingCollection;
		private UpdateProject mProject;
		/// <summary>
		/// Set by every add, remove and row refresh; TransferPaths writes back only while it is
		/// true.
		/// </summary>
		private bool mIsDirty;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private AutoFillLastColumnListView lvwFiles;
		private System.Windows.Forms.ColumnHeader fileName;
		private System.Windows.Forms.ColumnHeader type;
		private System.Windows.Forms.ColumnHeader size;
		private System.Windows.Forms.ColumnHeader colModified;
		private System.Windows.Forms.ColumnHeader assemblyVersion;
		private System.Windows.Forms.ColumnHeader fileVersion;
		private System.Windows.Forms.ColumnHeader localPath;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton tsbAddFiles;
		private System.Windows.Forms.ToolStripButton tsbRemoveFiles;
		private System.Windows.Forms.ToolStripButton cmdRefresh;
		private System.Windows.Forms.Panel pnlSelectedFile;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btnBrowseSelectedFile;
		private System.Windows.Forms.TextBox txtSelectedFile;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.OpenFileDialog ofdFile;
		private System.Windows.Forms.ImageList imageList;

		/// <summary>
		/// Each stored path is loaded like a newly picked file, so paths that cannot become a
		/// FileInfo are dropped, and entries sharing a destination name collapse to the last one.
		/// </summary>
		public CustomUIDependenciesForm(UpdateProject project)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mProject = project;
			mWorkingCollection = new FileMappingInfoCollection();
			foreach (string fileName in project.CustomUIDependencies)
			{
				this.addFileFromString(fileName);
			}
			this.setColumnWidths();
			// Cleared here because the loading above goes through addFileFromString and
			// updateListItem, which both set the flag.
			mIsDirty = false;
		}

		public ExtraFileNameCollection CustomUIDependencies
		{
			get
			{
				return null;
			}
		}

		private void tsbAddFiles_Click(object sender, System.EventArgs e)
		{
			this.lvwFiles.BeginUpdate();
			try
			{
				DialogResult result = this.ofdFile.ShowDialog(this);
				if (result == DialogResult.OK)
				{
					try
					{
						// Any ArgumentException escaping one file ends the loop, so the remaining
						// selected files are not added.
						foreach (string fileName in this.ofdFile.FileNames)
						{
							this.addFileFromString(fileName);
						}
					}
					catch (ArgumentException)
					{
						// Nothing to do here, we just don't add the file.
					}
				}
				this.setColumnWidths();
			}
			finally
			{
				this.lvwFiles.EndUpdate();
			}
		}

		private void tsbRemoveFiles_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.lvwFiles.BeginUpdate();
				foreach (ListViewItem item in this.lvwFiles.SelectedItems)
				{
					// The Tag was set by addFileListItem, so it always holds the mapping for this
					// row.
					FileMappingInfo mapping = (FileMappingInfo)item.Tag;
					this.mWorkingCollection.Remove(mapping);
					this.lvwFiles.Items.Remove(item);
					mIsDirty = true;
				}
			}
			finally
			{
				this.lvwFiles.EndUpdate();
			}
		}

		/// <summary>
		/// Turns a path into a mapping whose source is relative or absolute as the project decides
		/// and whose destination is the bare file name, and returns silently if either step throws
		/// one of the listed exceptions. Adding C:\b\App.config while c:\a\app.config is listed
		/// replaces the old entry, because destination names are compared without regard to case.
		/// </summary>
		private void addFileFromString(string fileName)
		{
			FileInfo fileInfo = null;
			try
			{
				fileInfo = new FileInfo(fileName);
			}
			catch (ArgumentException)
			{
				// This will be ignored.
			}
			catch (SecurityException)
			{
				// This will be ignored.
			}
			catch (UnauthorizedAccessException)
			{
				// This will be ignored.
			}
			catch (IOException)
			{
				// This will be ignored.
			}
			catch (NotSupportedException)
			{
				// This will be ignored.
			}
			if (fileInfo == null)
			{
				return;
			}

			string destinationName = fileInfo.Name;
			FileMappingInfo newMapping = null;
			try
			{
				newMapping = new FileMappingInfo(mProject.GetRelativeOrAbsolutePath(fileInfo.FullName), destinationName);
			}
			catch (ArgumentException)
			{
				// Nothing to do here, we just don't add the file.
			}
			if (newMapping == null)
			{
				return;
			}

			// Built lazily by removeListItem only when a clash is found, and passed by ref so that
			// several clashes reuse one table.
			Dictionary<FileMappingInfo, ListViewItem> itemLookupTable = null;
			FileMappingInfoCollection WorkingCollection = this.mWorkingCollection;
			// Walks backwards so RemoveAt does not shift indexes that are still to be visited.
			for (int i = WorkingCollection.Count-1; i >=0; i--)
			{
				if (String.Compare(WorkingCollection[i].DestinationFileName, destinationName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					this.removeListItem(WorkingCollection[i], ref itemLookupTable);
					WorkingCollection.RemoveAt(i);
				}
			}

			WorkingCollection.Add(newMapping);
			this.addFileListItem(newMapping);
			mIsDirty = true;
		}

		private void addFileListItem(FileMappingInfo mapping)
		{
			// Seven empty strings create SubItems 0 to 6, one per column, which updateListItem
			// writes by index.
			ListViewItem item = new ListViewItem(new string[7]);
			item.Tag = mapping;
			this.updateListItem(item);
			this.lvwFiles.Items.Add(item);
		}

		/// <summary>
		/// Finds the row for a mapping through a dictionary keyed by each row's Tag, filled from
		/// every row on first use.
		/// </summary>
		private void removeListItem(FileMappingInfo mapping, ref Dictionary<FileMappingInfo, ListViewItem> itemLookupTable)
		{
			if (itemLookupTable == null)
			{
				itemLookupTable = new Dictionary<FileMappingInfo, ListViewItem>(this.lvwFiles.Items.Count);
				foreach (ListViewItem item in this.lvwFiles.Items)
				{
					itemLookupTable.Add((FileMappingInfo)item.Tag, item);
				}
			}

			this.lvwFiles.Items.Remove(itemLookupTable[mapping]);
			mIsDirty = true;
		}

		/// <summary>
		/// Rewrites every column of a row from the file its mapping's source path points to. If
		/// that path cannot be turned into a FileInfo, the row is left as it was.
		/// </summary>
		private void updateListItem(ListViewItem item)
		{
			FileMappingInfo mapping = (FileMappingInfo)item.Tag;

			FileInfo fileInfo = null;
			try
			{
				fileInfo = new FileInfo(mProject.ReconstructPath(mapping.SourceFileName));
			}
			catch (ArgumentException)
			{
				// This will be ignored.
			}
			catch (SecurityException)
			{
				// This will be ignored.
			}
			catch (NotSupportedException)
			{
				// This will be ignored.
			}
			catch (UnauthorizedAccessException)
			{
				// This will be ignored.
			}
			catch (IOException)
			{
				// This will be ignored.
			}

			if (fileInfo == null)
			{
				return;
			}

			string name = fileInfo.Name;

			item.SubItems[0].Text = name;
			item.SubItems[1].Text = fileInfo.Extension;
			try
			{
				// Integer division truncates to whole kilobytes, so a 1536-byte file shows "1 KB";
				// the Tag keeps the exact byte count. Reading Length on a missing file throws
				// FileNotFoundException, an IOException, which leads to "(unknown)" and -1.
				item.SubItems[2].Text = String.Format(global::System.Globalization.CultureInfo.CurrentCulture, "{0:N0} KB", fileInfo.Length/1024);
				item.SubItems[2].Tag = fileInfo.Length;
			}
			catch (IOException)
			{
				item.SubItems[2].Text = "(unknown)";
				item.SubItems[2].Tag = -1;
			}
			item.SubItems[3].Tag = fileInfo.LastWriteTime;
			item.SubItems[3].Text = fileInfo.LastWriteTime.ToString("g", global::System.Globalization.CultureInfo.CurrentCulture);

			Version assemblyVersion = getAssemblyVersion(fileInfo);
			if (assemblyVersion != null)
			{
				item.SubItems[4].Tag = assemblyVersion;
				item.SubItems[4].Text = assemblyVersion.ToString();
			}
			else
			{
				// A 0.0 Version stands in as the Tag when the file has no assembly version.
				item.SubItems[4].Tag = new System.Version();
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
				item.SubItems[5].Tag = new System.Version();
				item.SubItems[5].Text = string.Empty;
			}

			item.SubItems[6].Text = fileInfo.Directory.FullName;

			// Missing files get a prefixed tooltip, a tinted background and image 0 from the image
			// list loaded from resources.
			if (fileInfo.Exists)
			{
				item.ToolTipText = fileInfo.FullName;
			}
			else
			{
				item.ToolTipText = string.Format(global::System.Globalization.CultureInfo.CurrentCulture, "(MISSING) {0}", fileInfo.FullName);
			}

			if (fileInfo.Exists)
			{
				item.BackColor = this.lvwFiles.BackColor;
				item.ImageIndex = getFileImageIndex(fileInfo);
			}
			else
			{
				// Red is moved a fifth of the way toward 255, and the other two arguments are four
				// fifths of the blue and green channels; a white background gives 255, 204, 204.
				item.BackColor = global::System.Drawing.Color.FromArgb((this.lvwFiles.BackColor.R*4 + 255)/5, this.lvwFiles.BackColor.B*4/5, this.lvwFiles.BackColor.G*4/5);
				item.ImageIndex = 0;
			}

			mIsDirty = true;
		}

		/// <summary>
		/// Every call for an existing file appends a new image, so refreshing a row again adds
		/// another entry; -1 means no image.
		/// </summary>
		private int getFileImageIndex(FileInfo fileInfo)
		{
			if (fileInfo.Exists)
			{
				Bitmap fileBitmap = getFileBitmap(fileInfo);
				if (fileBitmap != null)
				{
					this.imageList.Images.Add(fileBitmap);
					return this.imageList.Images.Count - 1;
				}
			}

			return -1;
		}

		/// <summary>
		/// Draws the file's associated icon scaled into a new 16 by 16 bitmap, which the caller
		/// then owns. The icon and the intermediate bitmap are disposed here, and an
		/// ArgumentException from extraction yields null.
		/// </summary>
		private static Bitmap getFileBitmap(FileInfo fileInfo)
		{
			Icon fileIcon = null;
			try
			{
				try
				{
					fileIcon = Icon.ExtractAssociatedIcon(fileInfo.FullName);
				}
				catch (ArgumentException)
				{
					return null;
				}

				using (Bitmap iconBitmap = fileIcon.ToBitmap())
				{
					Bitmap fileBitmap = new Bitmap(16, 16);

					using (Graphics g = System.Drawing.Graphics.FromImage(fileBitmap))
					{
						g.DrawImage(iconBitmap, 0, 0, 16, 16);
					}

					return fileBitmap;
				}
			}
			finally
			{
				if (fileIcon != null)
				{
					fileIcon.Dispose();
				}
			}
		}

		/// <summary>
		/// Only .exe and .dll files are checked, case-insensitively.
		/// </summary>
		private static Version getAssemblyVersion(FileInfo fileInfo)
		{
			if (string.Compare(fileInfo.Extension, ".exe", StringComparison.OrdinalIgnoreCase) == 0
				|| string.Compare(fileInfo.Extension, ".dll", StringComparison.OrdinalIgnoreCase) == 0
				)
			{
				return AssemblyVersionFinder.ReadPublishAssemblyVersionFromFile(fileInfo.FullName);
			}

			return null;
		}

		private static Version getFileVersion(FileInfo fileInfo)
		{
			if (string.Compare(fileInfo.Extension, ".exe", StringComparison.OrdinalIgnoreCase) == 0
				|| string.Compare(fileInfo.Extension, ".dll", StringComparison.OrdinalIgnoreCase) == 0
				)
			{
				try
				{
					FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(fileInfo.FullName);
					// A version is returned only when some number is nonzero or some descriptive
					// string is present, so a file with an empty version resource gives null
					// rather than 0.0.0.0.
					if (versionInfo != null
						&& (versionInfo.FileMajorPart > 0 || versionInfo.FileMinorPart > 0 || versionInfo.FileBuildPart > 0 || versionInfo.FilePrivatePart > 0 ||
						versionInfo.CompanyName != null || versionInfo.Comments != null || versionInfo.FileDescription != null || versionInfo.ProductName != null ||
						versionInfo.LegalCopyright != null || versionInfo.LegalTrademarks != null))
					{
						return new System.Version(versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart);
					}
				}
				catch (IOException)
				{
					// Totally non-critical - just means we don't find any version info in the file, and move along.
				}
			}

			return null;
		}

		/// <summary>
		/// Fits the name column to its content and the type and size columns to their headers when
		/// rows exist, then always hands the leftover width to the last column.
		/// </summary>
		private void setColumnWidths()
		{
			if (this.lvwFiles.Items.Count > 0)
			{
				this.lvwFiles.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
				this.lvwFiles.Columns[1].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
				this.lvwFiles.Columns[2].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
			}
			this.lvwFiles.SizeLastColumn();
		}

		private void lvwFiles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.tsbRemoveFiles.Enabled = this.lvwFiles.SelectedItems.Count > 0;

			if (this.lvwFiles.SelectedItems.Count == 1)
			{
				FileMappingInfo mapping = (FileMappingInfo)this.lvwFiles.SelectedItems[0].Tag;
				// Setting the text raises TextChanged, but the handler sees the text already
				// equals the source name and changes nothing.
				this.txtSelectedFile.Text = mapping.SourceFileName;
				this.pnlSelectedFile.Enabled = true;
			}
			else
			{
				this.pnlSelectedFile.Enabled = false;
				this.txtSelectedFile.Text = string.Empty;
			}
		}

		/// <summary>
		/// Switches the shared dialog to single selection for this pick and restores multiple
		/// selection for the add button afterwards. The chosen path goes into the text box, and the
		/// TextChanged handler applies it to the mapping.
		/// </summary>
		private void btnBrowseSelectedFile_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.ofdFile.Multiselect = false;
				DialogResult result = this.ofdFile.ShowDialog(this);
				if (result == DialogResult.OK)
				{
					try
					{
						this.txtSelectedFile.Text = mProject.GetRelativeOrAbsolutePath(this.ofdFile.FileName);
					}
					catch (ArgumentException)
					{
						// Nothing to do here, we just don't add the file
					}
				}
			}
			finally
			{
				this.ofdFile.Multiselect = true;
			}
		}

		/// <summary>
		/// Each text change rewrites the selected mapping's source and sets its destination to the
		/// file name of the rebuilt path. If Path.GetFileName throws, it falls back to the text
		/// after the last backslash, or else the last forward slash, or else the whole path.
		/// </summary>
		private void txtSelectedFile_TextChanged(object sender, System.EventArgs e)
		{
			if (this.lvwFiles.SelectedItems.Count == 1)
			{
				FileMappingInfo mapping = (FileMappingInfo)this.lvwFiles.SelectedItems[0].Tag;

				if (mapping.SourceFileName != this.txtSelectedFile.Text)
				{
					mapping.SourceFileName = this.txtSelectedFile.Text;
					string sourcePath = mProject.ReconstructPath(mapping.SourceFileName);
					try
					{
						mapping.DestinationFileName = Path.GetFileName(sourcePath);
					}
					catch (ArgumentException)
					{
						int separator = sourcePath.LastIndexOf('\\');
						if (separator == -1)
						{
							separator = sourcePath.LastIndexOf('/');
						}
						if (separator == -1)
						{
							mapping.DestinationFileName = sourcePath;
						}
						else
						{
							mapping.DestinationFileName = sourcePath.Substring(separator+1);
						}
					}

					this.updateListItem(this.lvwFiles.SelectedItems[0]);
				}
			}
		}

		/// <summary>
		/// When something changed, this replaces the target's contents with the source names in
		/// working-collection order, then empties the working collection and clears the flag, so a
		/// second call with no new edits leaves the target untouched.
		/// </summary>
		internal void TransferPaths(ExtraFileNameCollection extraFileNameCollection)
		{
			if (mIsDirty)
			{
				extraFileNameCollection.Clear();
				foreach (FileMappingInfo mapping in this.mWorkingCollection)
				{
					extraFileNameCollection.Add(mapping.SourceFileName);
				}
				this.mWorkingCollection.Clear();
				mIsDirty = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new global::System.ComponentModel.Container();
			global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(CustomUIDependenciesForm));
			this.panel1 = new global::System.Windows.Forms.Panel();
			this.toolStrip1 = new global::System.Windows.Forms.ToolStrip();
			this.tsbAddFiles = new global::System.Windows.Forms.ToolStripButton();
			this.tsbRemoveFiles = new global::System.Windows.Forms.ToolStripButton();
			this.cmdRefresh = new global::System.Windows.Forms.ToolStripButton();
			this.lvwFiles = new AutoFillLastColumnListView();
			this.fileName = new global::System.Windows.Forms.ColumnHeader();
			this.type = new global::System.Windows.Forms.ColumnHeader();
			this.size = new global::System.Windows.Forms.ColumnHeader();
			this.colModified = new global::System.Windows.Forms.ColumnHeader();
			this.assemblyVersion = new global::System.Windows.Forms.ColumnHeader();
			this.fileVersion = new global::System.Windows.Forms.ColumnHeader();
			this.localPath = new global::System.Windows.Forms.ColumnHeader();
			this.pnlSelectedFile = new global::System.Windows.Forms.Panel();
			this.label3 = new global::System.Windows.Forms.Label();
			this.btnBrowseSelectedFile = new global::System.Windows.Forms.Button();
			this.txtSelectedFile = new global::System.Windows.Forms.TextBox();
			this.label1 = new global::System.Windows.Forms.Label();
			this.btnOk = new global::System.Windows.Forms.Button();
			this.btnCancel = new global::System.Windows.Forms.Button();
			this.ofdFile = new global::System.Windows.Forms.OpenFileDialog();
			this.imageList = new global::System.Windows.Forms.ImageList(this.components);
			this.panel1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.pnlSelectedFile.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.toolStrip1);
			this.panel1.Controls.Add(this.lvwFiles);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// toolStrip1
			// 
			this.toolStrip1.GripStyle = global::System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.tsbAddFiles,
            this.tsbRemoveFiles,
            this.cmdRefresh});
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Name = "toolStrip1";
			// 
			// tsbAddFiles
			// 
			this.tsbAddFiles.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbAddFiles.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.add_document_16;
			resources.ApplyResources(this.tsbAddFiles, "tsbAddFiles");
			this.tsbAddFiles.Name = "tsbAddFiles";
			this.tsbAddFiles.Click += new global::System.EventHandler(this.tsbAddFiles_Click);
			// 
			// tsbRemoveFiles
			// 
			this.tsbRemoveFiles.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbRemoveFiles, "tsbRemoveFiles");
			this.tsbRemoveFiles.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.delete_16;
			this.tsbRemoveFiles.Name = "tsbRemoveFiles";
			this.tsbRemoveFiles.Click += new global::System.EventHandler(this.tsbRemoveFiles_Click);
			// 
			// cmdRefresh
			// 
			this.cmdRefresh.Alignment = global::System.Windows.Forms.ToolStripItemAlignment.Right;
			this.cmdRefresh.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.cmdRefresh, "cmdRefresh");
			this.cmdRefresh.Name = "cmdRefresh";
			// 
			// lvwFiles
			// 
			this.lvwFiles.AllowDrop = true;
			this.lvwFiles.Columns.AddRange(new global::System.Windows.Forms.ColumnHeader[] {
            this.fileName,
            this.type,
            this.size,
            this.colModified,
            this.assemblyVersion,
            this.fileVersion,
            this.localPath});
			resources.ApplyResources(this.lvwFiles, "lvwFiles");
			this.lvwFiles.FullRowSelect = true;
			this.lvwFiles.Name = "lvwFiles";
			this.lvwFiles.ShowItemToolTips = true;
			this.lvwFiles.Sorting = global::System.Windows.Forms.SortOrder.Ascending;
			this.lvwFiles.UseCompatibleStateImageBehavior = false;
			this.lvwFiles.View = global::System.Windows.Forms.View.Details;
			this.lvwFiles.SelectedIndexChanged += new global::System.EventHandler(this.lvwFiles_SelectedIndexChanged);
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
			// pnlSelectedFile
			// 
			this.pnlSelectedFile.Controls.Add(this.label3);
			this.pnlSelectedFile.Controls.Add(this.btnBrowseSelectedFile);
			this.pnlSelectedFile.Controls.Add(this.txtSelectedFile);
			resources.ApplyResources(this.pnlSelectedFile, "pnlSelectedFile");
			this.pnlSelectedFile.Name = "pnlSelectedFile";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// btnBrowseSelectedFile
			// 
			resources.ApplyResources(this.btnBrowseSelectedFile, "btnBrowseSelectedFile");
			this.btnBrowseSelectedFile.Name = "btnBrowseSelectedFile";
			this.btnBrowseSelectedFile.UseVisualStyleBackColor = true;
			this.btnBrowseSelectedFile.Click += new global::System.EventHandler(this.btnBrowseSelectedFile_Click);
			// 
			// txtSelectedFile
			// 
			resources.ApplyResources(this.txtSelectedFile, "txtSelectedFile");
			this.txtSelectedFile.Name = "txtSelectedFile";
			this.txtSelectedFile.TextChanged += new global::System.EventHandler(this.txtSelectedFile_TextChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = global::System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.btnOk, "btnOk");
			this.btnOk.Name = "btnOk";
			this.btnOk.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// ofdFile
			// 
			this.ofdFile.FileName = "openFileDialog1";
			this.ofdFile.Multiselect = true;
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((global::System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = global::System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "ValidActionNo.png");
			// 
			// CustomUIDependenciesForm
			// 
			this.AcceptButton = this.btnOk;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pnlSelectedFile);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomUIDependenciesForm";
			this.ShowInTaskbar = false;
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.pnlSelectedFile.ResumeLayout(false);
			this.pnlSelectedFile.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		/// <summary>
		/// A list view whose last column always takes whatever width the other columns leave.
		/// </summary>
		private class AutoFillLastColumnListView : ListView
		{
			/// <summary>
			/// -1 means no bounds have been applied yet.
			/// </summary>
			private int mLastWidth = -1;

			/// <summary>
			/// When the control shrinks, the column is narrowed before the new bounds are applied.
			/// When it grows, the bounds are applied first and the column is widened afterwards.
			/// </summary>
			protected override void SetBoundsCore(int x, int y, int width, int height, System.Windows.Forms.BoundsSpecified specified)
			{
				// Room for a vertical scroll bar is always kept, whether or not one is shown.
				int clientWidth = width - SystemInformation.VerticalScrollBarWidth;

				if (mLastWidth != -1 && clientWidth < mLastWidth)
				{
					this.sizeLastColumn(clientWidth);
					base.SetBoundsCore(x, y, width, height, specified);
				}
				else
				{
					base.SetBoundsCore(x, y, width, height, specified);
					this.sizeLastColumn(clientWidth);
				}
				mLastWidth = clientWidth;
			}

			protected override void OnSystemColorsChanged(System.EventArgs e)
			{
				base.OnSystemColorsChanged (e);
				this.SizeLastColumn();
			}

			public void SizeLastColumn()
			{
				this.sizeLastColumn(this.Width - SystemInformation.VerticalScrollBarWidth);
			}

			/// <summary>
			/// Subtracts the summed widths of all other columns plus four pixels from the given
			/// width and clamps the result at zero. For example, 500 wide with the other columns at
			/// 380 gives 116; with no columns it does nothing.
			/// </summary>
			private void sizeLastColumn(int clientWidth)
			{
				int usedWidth = 0;
				int lastColumn = this.Columns.Count - 1;
				if(lastColumn == -1)
				{
					return;
				}

				for(int i = 0;i < lastColumn;i++)
				{
					usedWidth += this.Columns[i].Width;
				}

				int width = clientWidth - usedWidth - 4; // a few extra pixels to make sure no scroll bars come about.
				if(width > 0)
				{
					this.Columns[lastColumn].Width = width;
				}
				else
				{
					this.Columns[lastColumn].Width = 0;
				}
			}
		}
	}
}
