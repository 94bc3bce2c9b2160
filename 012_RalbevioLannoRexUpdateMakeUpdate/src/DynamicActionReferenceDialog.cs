/*
 * Dialog that lists a project's dynamic action assembly references as name, version and path rows
 * and lets the user add and remove them. The list view mirrors DynamicActionAssemblyReferences:
 * the constructor fills it, and the ListChanged handler applies each add, delete, change or move
 * to the matching row. When an index does not line up with the rows, the handler rebuilds the
 * whole list instead. The Add and Remove buttons edit only the project collection, and the rows
 * follow through ListChanged. Locked references cannot be removed, and the add dialog is created
 * once and reused.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using System.ComponentModel;
using Ralbevio.LannoRex.Update.Engine;
using System.Globalization;
using System.Reflection;


namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    internal class DynamicActionReferenceDialog : Form
    {
        #region Initialization (On Demand)

        private IContainer components;
        private ListView list;
        private Button btnAdd;
        private Button btnClose;
        private Button btnRemove;
        /// <summary>
        /// The subscription to this project's reference list taken in the constructor is dropped in
        /// Dispose.
        /// </summary>
        private IActionProject mProject;
        /// <summary>
        /// Created on the first Add click, kept for reuse and disposed along with this dialog.
        /// </summary>
        private DynamicActionAddReferenceDialog mAddReferenceDialog;
        private ColumnHeader colName;
        private ColumnHeader colVersion;
        private ColumnHeader colPath;
        private Label label1;

        #endregion

        #region Constructors/Destructors/Finalizers (Public/Protected)

        public DynamicActionReferenceDialog(IActionProject project)
        {
            if (project == null)
                throw new ArgumentNullException("project");

            this.InitializeComponent();

            // Pressing Escape activates the Close button.
            this.CancelButton = this.btnClose;

            this.mProject = project;

            this.mProject.DynamicActionAssemblyReferences.ListChanged += this.mProject_DynamicActionAssemblyReferences_ListChanged;

            this.resetList();
        }

        #endregion

        #region Methods (Protected)

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.mProject.DynamicActionAssemblyReferences.ListChanged -= this.mProject_DynamicActionAssemblyReferences_ListChanged;

                if (this.mAddReferenceDialog != null)
                    this.mAddReferenceDialog.Dispose();

                if (this.components != null)
                    this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Methods (Private)

        private void mProject_DynamicActionAssemblyReferences_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.Reset)
            {
                this.resetList();
            }
            else if (e.ListChangedType == ListChangedType.ItemAdded)
            {
                // The list view lacks the new row, so an append fails this check: adding a 4th
                // item (NewIndex 3) to 3 rows causes a full rebuild, and only inserts before the
                // end are applied in place.
                if (e.NewIndex >= 0 && e.NewIndex < this.mProject.DynamicActionAssemblyReferences.Count && e.NewIndex < this.list.Items.Count)
                    this.addListItem(e.NewIndex, this.mProject.DynamicActionAssemblyReferences[e.NewIndex]);
                else
                    this.resetList();
            }
            else if (e.ListChangedType == ListChangedType.ItemDeleted)
            {
                // The collection has already shrunk, so deleting its last item (OldIndex equal to
                // the new Count) fails the check and causes a rebuild instead of a single row
                // removal.
                if (e.OldIndex >= 0 && e.OldIndex < this.mProject.DynamicActionAssemblyReferences.Count && e.OldIndex < this.list.Items.Count)
                    this.list.Items.RemoveAt(e.OldIndex);
                else
                    this.resetList();
            }
            else if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                if (e.NewIndex >= 0 && e.NewIndex < this.mProject.DynamicActionAssemblyReferences.Count && e.NewIndex < this.list.Items.Count)
                {
                    // A changed item is redrawn by replacing its row at the same position.
                    this.list.Items.RemoveAt(e.NewIndex);
                    this.addListItem(e.NewIndex, this.mProject.DynamicActionAssemblyReferences[e.NewIndex]);
                }
                else
                {
                    this.resetList();
                }
            }
            else if (e.ListChangedType == ListChangedType.ItemMoved)
            {
                if (e.NewIndex >= 0 && e.NewIndex < this.mProject.DynamicActionAssemblyReferences.Count && e.OldIndex >= 0 && e.OldIndex < this.mProject.DynamicActionAssemblyReferences.Count && e.NewIndex < this.list.Items.Count && e.OldIndex < this.list.Items.Count)
                {
                    // The existing row object is moved, keeping its Tag and texts.
                    ListViewItem item = this.list.Items[e.OldIndex];
                    this.list.Items.RemoveAt(e.OldIndex);
                    this.list.Items.Insert(e.NewIndex, item);
                }
                else
                {
                    this.resetList();
                }
            }
        }

        private void resetList()
        {
            try
            {
                // BeginUpdate and EndUpdate suppress repainting during the rebuild, and the
                // finally block makes painting resume even if building a row throws.
                this.list.BeginUpdate();
                this.list.Items.Clear();

                foreach (DynamicActionAssemblyReference reference in this.mProject.DynamicActionAssemblyReferences)
                    this.addListItem(this.list.Items.Count, reference);
            }
            finally
            {
                this.list.EndUpdate();
            }
        }

        private void addListItem(int index, DynamicActionAssemblyReference reference)
        {
            // The Tag holds the reference so that selection and removal can map a row back to its
            // collection entry.
            ListViewItem item = new ListViewItem(new string[] { reference.AssemblyName.Name, reference.AssemblyName.Version.ToString(), reference.Path })
            {
                Tag = reference
            };

            this.list.Items.Insert(index, item);
        }

        #endregion

        #region Event Handling (Private)

        private void list_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool enableRemove = false;

            // Remove is enabled only when exactly one row is selected and the collection does not
            // report its reference as locked.
            if (this.list.SelectedItems.Count == 1)
            {
                DynamicActionAssemblyReference reference = this.list.SelectedItems[0].Tag as DynamicActionAssemblyReference;
                if (reference != null)
                    enableRemove = !this.mProject.DynamicActionAssemblyReferences.IsLocked(reference);
            }

            this.btnRemove.Enabled = enableRemove;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (this.mAddReferenceDialog == null)
                this.mAddReferenceDialog = new DynamicActionAddReferenceDialog(this.mProject.DynamicActionTargetFramework);

            // Because the add dialog is reused, its selection is cleared before each showing.
            this.mAddReferenceDialog.ClearSelection();

            if (this.mAddReferenceDialog.ShowDialog(this) == DialogResult.OK)
            {
                foreach (AssemblyName assemblyName in this.mAddReferenceDialog.GetSelectedAssemblyNames())
                {
                    if (assemblyName != null)
                    {
                        bool canAdd = true;

                        // Names already present, as judged by
                        // AssemblyName.ReferenceMatchesDefinition, are skipped without a message.
                        foreach (DynamicActionAssemblyReference reference in this.mProject.DynamicActionAssemblyReferences)
                        {
                            if (AssemblyName.ReferenceMatchesDefinition(reference.AssemblyName, assemblyName))
                            {
                                canAdd = false;
                                break;
                            }
                        }

                        if (canAdd)
                        {
                            try
                            {
                                // The file is added through the name's CodeBase; a failure is
                                // shown for that assembly and the loop carries on with the rest.
                                this.mProject.DynamicActionAssemblyReferences.AddFile(assemblyName.CodeBase);
                            }
                            catch (Exception ex)
                            {
                                // These two exception types are rethrown rather than shown in a
                                // message box.
                                if (ex is StackOverflowException || ex is System.Threading.ThreadAbortException)
                                    throw;

                                MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, Resources.DynamicActionReferences_AddErrorFormat, ex.Message), Resources.MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, this.getMessageBoxOptions());
                            }
                        }
                    }
                }
            }
        }

        private MessageBoxOptions getMessageBoxOptions()
        {
            // Message boxes use right-to-left reading and right alignment when the dialog's
            // effective layout is right-to-left; otherwise they get no options.
            return isRightToLeft(this) == true ? (MessageBoxOptions.RtlReading | MessageBoxOptions.RightAlign) : (MessageBoxOptions)0;
        }

        /// <summary>
        /// Returns boolean indicating if the control has RTL layout as calculated by inheritance of the right to left setting.
        /// </summary>
        private static bool isRightToLeft(Control control)
        {
            // The loop walks up the parent chain while the setting is Inherit; if no ancestor
            // decides, the current culture's text direction does.
            while (control != null)
            {
                var value = control.RightToLeft;

                if (value == RightToLeft.Yes)
                    return true;
                else if (value == RightToLeft.No)
                    return false;
                else if (value == RightToLeft.Inherit)
                    control = control.Parent;
            }

            return CultureInfo.CurrentCulture.TextInfo.IsRightToLeft;
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            // Removal goes only through the collection, and the row disappears when the resulting
            // ListChanged event arrives.
            if (this.list.SelectedIndices.Count == 1)
            {
                DynamicActionAssemblyReference reference = this.list.SelectedItems[0].Tag as DynamicActionAssemblyReference;
                // The lock is checked again here, not only when the button is enabled.
                if (reference != null && this.mProject.DynamicActionAssemblyReferences.IsLocked(reference) == false)
                    this.mProject.DynamicActionAssemblyReferences.Remove(reference);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DynamicActionReferenceDialog));
            this.list = new System.Windows.Forms.ListView();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colVersion = new System.Windows.Forms.ColumnHeader();
            this.colPath = new System.Windows.Forms.ColumnHeader();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // list
            // 
            resources.ApplyResources(this.list, "list");
            this.list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colVersion,
            this.colPath});
            this.list.FullRowSelect = true;
            this.list.HideSelection = false;
            this.list.Name = "list";
            this.list.UseCompatibleStateImageBehavior = false;
            this.list.View = System.Windows.Forms.View.Details;
            this.list.SelectedIndexChanged += new System.EventHandler(this.list_SelectedIndexChanged);
            // 
            // colName
            // 
            resources.ApplyResources(this.colName, "colName");
            // 
            // colVersion
            // 
            resources.ApplyResources(this.colVersion, "colVersion");
            // 
            // colPath
            // 
            resources.ApplyResources(this.colPath, "colPath");
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // DynamicActionReferenceDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.list);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DynamicActionReferenceDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
