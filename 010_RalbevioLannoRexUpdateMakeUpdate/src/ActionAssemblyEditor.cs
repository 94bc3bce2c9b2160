/*
 * Lets the user choose which action assemblies an update project references, showing each assembly
 * known to ActionAssemblyManager in a checkable list with its status and location. Assigning
 * Project first records the manager's temporary references as a baseline. It then fills the list
 * from the global, temporary, inactive and missing references, marking those the project's actions
 * use. Adding files loads assemblies as temporary references, and a loaded assembly can take the
 * place of a missing row. UpdateProjectWithNewReferences commits the check boxes to the manager
 * and the project and takes a new baseline; otherwise switching projects or disposing rolls back
 * temporary references added since the baseline.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    internal partial class ActionAssemblyEditor : UserControl
    {
        /// <summary>
        /// Sets both the status text and what the check box allows: lvAssemblies_ItemCheck holds
        /// Global and Used rows checked, so only Unused rows can be toggled. Global rows are never
        /// written into the project's references.
        /// </summary>
        private enum ReferenceStatus
        {
            Global = 0,
            Unused = 1,
            Used = 2
        }

        /// <summary>
        /// Payload stored in each list item's Tag; every row this control adds carries one, and the
        /// handlers cast Tag to it without a check. Reference holds a LoadedAssemblyReference for
        /// loaded rows and a plain AssemblyReference for missing ones, which later code tells apart
        /// with an "as" cast.
        /// </summary>
        private class ReferenceWrapper
        {
            private AssemblyReference mReference;
            private ReferenceStatus mStatus;

            public ReferenceWrapper(AssemblyReference reference, ReferenceStatus status)
            {
                mReference = reference;
                mStatus = status;
            }

            public AssemblyReference Reference
            {
                get { return mReference; }
            }

            public ReferenceStatus Status
            {
                get { return mStatus; }
            }
        }

        private UpdateProject mProject;
        /// <summary>
        /// Baseline of the manager's temporary references, taken when Project is assigned and after
        /// each commit; resetManager deactivates any temporary reference not in it.
        /// </summary>
        private List<LoadedAssemblyReference> mOriginalTemporaryReferences;

        /// <summary>
        /// Subitem whose text the tooltip is currently showing, or null when no tooltip is up.
        /// </summary>
        private ListViewItem.ListViewSubItem mHoverItem;
        /// <summary>
        /// Set when no tooltip is shown but the pointer may still be over a cell, so MouseMove
        /// keeps hit-testing cells as the pointer moves.
        /// </summary>
        private bool mRecheckHoverItem;

        public ActionAssemblyEditor()
        {
            this.InitializeComponent();

            UserPreferences prefs = null;
            try
            {
                prefs = UserPreferences.GetUserPreferences();
            }
            catch (InvalidCastException)
            {
                // Ignore exception in case preferences file is invalid
            }

            // Saved widths of zero or less leave the designer widths in place. For example, a
            // saved width of 0 keeps the resource width, while 180 resizes the column to 180
            // pixels.
            if (prefs != null)
            {
                if (prefs.UIEditActionAssembliesAssemblyColumnWidth > 0)
                {
                    this.lvAssemblies.Columns[1].Width = prefs.UIEditActionAssembliesAssemblyColumnWidth;
                }
                if (prefs.UIEditActionAssembliesLocationColumnWidth > 0)
                {
                    this.lvAssemblies.Columns[2].Width = prefs.UIEditActionAssembliesLocationColumnWidth;
                }
                if (prefs.UIEditActionAssembliesStatusColumnWidth > 0)
                {
                    this.lvAssemblies.Columns[3].Width = prefs.UIEditActionAssembliesStatusColumnWidth;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Assigning null runs the Project setter, which rolls back temporary references
                // added since the last baseline and empties the list.
                this.Project = null;

                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public UpdateProject Project
        {
            get
            {
                return this.mProject;
            }

            set
            {
                // Reassigning the same project returns here, so neither the rollback nor the
                // rebuild happens.
                if (value == this.mProject)
                {
                    return;
                }

                if (this.mProject != null)
                {
                    // Leaving a project without a commit undoes temporary references added under
                    // it, judged against that project's baseline. This has to run before
                    // resetOriginalReferences replaces the baseline.
                    this.resetManager();
                }

                // The new baseline is taken after the rollback, so it reflects the manager's
                // restored state.
                this.resetOriginalReferences();
                this.mProject = value;

                try
                {
                    this.lvAssemblies.BeginUpdate();
                    this.lvAssemblies.Items.Clear();

                    if (this.mProject != null)
                    {
                        // Used as a set of assemblies that supply the type of any action in the
                        // project; a temporary reference whose assembly is here is shown as in
                        // use.
                        Dictionary<Assembly, object> usedAssemblies = new Dictionary<Assembly, object>();
                        Dictionary<string, object> missingUsedAssemblies = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        foreach (ProjectActionList actionList in mProject.ActionLists)
                        {
                            foreach (Engine.Core.Design.ActionBuilder actionBuilder in actionList.ActionBuilders)
                            {
                                Assembly assembly = actionBuilder.Action.GetType().Assembly;
                                usedAssemblies[assembly] = null;

                                // Placeholder builders' original assembly full names are collected
                                // case-insensitively so a missing reference with that name can be
                                // flagged as in use.
                                PlaceholderActionBuilder placeholder = actionBuilder as PlaceholderActionBuilder;
                                if (placeholder != null && !missingUsedAssemblies.ContainsKey(placeholder.OriginalActionAssemblyName.FullName))
                                {
                                    missingUsedAssemblies.Add(placeholder.OriginalActionAssemblyName.FullName, null);
                                }
                            }
                        }

                        // Rows are appended in this order: global, temporary, inactive, missing.
                        // Global and temporary rows start checked, inactive rows unchecked, and
                        // missing rows checked only when the project already lists them.
                        foreach (LoadedAssemblyReference reference in ActionAssemblyManager.GlobalReferences)
                        {
                            this.addGlobalReferenceToList(reference);
                        }
                        foreach (LoadedAssemblyReference reference in ActionAssemblyManager.TemporaryReferences)
                        {
                            this.addTemporaryReferenceToList(reference, usedAssemblies.ContainsKey(reference.Assembly));
                        }
                        foreach (LoadedAssemblyReference reference in ActionAssemblyManager.InactiveReferences)
                        {
                            this.addInactiveReferenceToList(reference);
                        }
                        foreach (AssemblyReference reference in ActionAssemblyManager.GetMissingReferences())
                        {
                            this.addMissingReferenceToList(reference, missingUsedAssemblies.ContainsKey(reference.AssemblyName.FullName));
                        }

                        // Adding files needs a project, because replacing a missing row calls
                        // FixProjectItems on it.
                        this.btnAddAssembly.Enabled = true;
                    }
                    else
                    {
                        this.btnAddAssembly.Enabled = false;
                    }
                }
                finally
                {
                    this.lvAssemblies.EndUpdate();
                }
            }
        }

        private void resetOriginalReferences()
        {
            // Copies the manager's current temporary references into a separate list, so later
            // activations in the manager leave the baseline unchanged.
            this.mOriginalTemporaryReferences = new List<LoadedAssemblyReference>(ActionAssemblyManager.TemporaryReferences.Count);
            this.mOriginalTemporaryReferences.AddRange(ActionAssemblyManager.TemporaryReferences);
        }

        private ListViewItem addGlobalReferenceToList(LoadedAssemblyReference loadedReference)
        {
            // Global rows start checked, and their status keeps them checked.
            ListViewItem item = createAssemblyItem(loadedReference, ReferenceStatus.Global);
            item.Checked = true;

            this.lvAssemblies.Items.Add(item);

            return item;
        }

        private ListViewItem addTemporaryReferenceToList(LoadedAssemblyReference loadedReference, bool inUse)
        {
            // Appends by inserting at the current item count.
            return this.addTemporaryReferenceToList(loadedReference, inUse, this.lvAssemblies.Items.Count);
        }

        private ListViewItem addTemporaryReferenceToList(LoadedAssemblyReference loadedReference, bool inUse, int index)
        {
            // Temporary rows start checked. The index lets a loaded assembly take the list
            // position of the missing row it replaces.
            ListViewItem item = createAssemblyItem(loadedReference, inUse ? ReferenceStatus.Used : ReferenceStatus.Unused);
            item.Checked = true;

            this.lvAssemblies.Items.Insert(index, item);

            return item;
        }

        private ListViewItem addInactiveReferenceToList(LoadedAssemblyReference loadedReference)
        {
            // Inactive references start unchecked with Unused status, so the user can check them
            // to activate them on commit.
            ListViewItem item = createAssemblyItem(loadedReference, ReferenceStatus.Unused);

            this.lvAssemblies.Items.Add(item);

            return item;
        }

        /// <summary>
        /// The wrapper for a missing reference holds a plain AssemblyReference. updateManager
        /// therefore skips these rows, and getNewProjectReferences reuses their directory and name
        /// unchanged.
        /// </summary>
        private void addMissingReferenceToList(AssemblyReference reference, bool inUse)
        {
            string status;
            if (inUse)
            {
                status = Properties.Resources.ActionAssemblyReferenceStatus_InUse;
            }
            else
            {
                status = Properties.Resources.ActionAssemblyReferenceStatus_Unused;
            }

            ListViewItem item = new ListViewItem(
                new string[]
                    {
                        string.Empty,
                        getMissingAssemblyDisplayName(reference.AssemblyName),
                        status,
                        reference.Directory
                    });
            item.Tag = new ReferenceWrapper(reference, inUse ? ReferenceStatus.Used : ReferenceStatus.Unused);
            // Set before the item joins the list; the row is checked only when the project's own
            // collection already contains this reference.
            item.Checked = this.mProject.AssemblyReferences.Contains(reference);

            this.lvAssemblies.Items.Add(item);
        }

        /// <summary>
        /// Builds the four cells in column order: an empty cell for the check column, the display
        /// name, the status text and the directory.
        /// </summary>
        private static ListViewItem createAssemblyItem(LoadedAssemblyReference reference, ReferenceStatus status)
        {
            string statusString;
            if (status == ReferenceStatus.Used)
            {
                statusString = Properties.Resources.ActionAssemblyReferenceStatus_InUse;
            }
            else if (status == ReferenceStatus.Unused)
            {
                statusString = Properties.Resources.ActionAssemblyReferenceStatus_Unused;
            }
            else
            {
                statusString = Properties.Resources.ActionAssemblyReferenceStatus_Global;
            }

            return new ListViewItem(
                new string[]
                    {
                        string.Empty,
                        getAssemblyDisplayName(reference.Assembly),
                        statusString,
                        reference.Directory
                    })
            { Tag = new ReferenceWrapper(reference, status) };
        }

        private static string getAssemblyDisplayName(Assembly assembly)
        {
            AssemblyName name = assembly.GetName();
            return string.Format(CultureInfo.CurrentCulture, Properties.Resources.ActionAssemblyReference_Name, name.Name, name.Version.ToString());
        }

        private static string getMissingAssemblyDisplayName(AssemblyName name)
        {
            // Uses a separate resource format so missing assemblies read differently from loaded
            // ones.
            return string.Format(CultureInfo.CurrentCulture, Properties.Resources.ActionAssemblyReference_MissingName, name.Name, name.Version.ToString());
        }

        public void UpdateProjectWithNewReferences()
        {
            // updateManager runs first, so checked inactive rows become active temporary
            // references before the project's references are recomputed. Any change then raises
            // ReferencesChanged once, and the baseline is retaken so a later project switch keeps
            // what was committed.
            bool changed = this.updateManager();

            AssemblyReferenceCollection newReferences = this.getNewProjectReferences();

            // Remove any existing that aren't in the new list
            for (int i = this.mProject.AssemblyReferences.Count - 1; i >= 0; i--)
            {
                // The loop walks from the end so RemoveAt(i) does not shift entries not yet
                // visited.
                AssemblyReference existingReference = this.mProject.AssemblyReferences[i];
                int index = newReferences.IndexOf(existingReference);
                // An existing reference stays only if the new list has a match whose directory
                // reconstructs to the same path, ignoring case. That match is then struck from the
                // new list so it is not added twice. An existing reference with a different
                // directory is removed, and its counterpart is added below.
                if (index >= 0 && String.Equals(mProject.ReconstructPath(existingReference.Directory), mProject.ReconstructPath(newReferences[index].Directory), StringComparison.OrdinalIgnoreCase))
                {
                    newReferences.RemoveAt(index);
                }
                else
                {
                    changed = true;
                    this.mProject.AssemblyReferences.RemoveAt(i);
                }
            }

            // Add any that aren't present
            foreach (AssemblyReference reference in newReferences)
            {
                // Every entry left here is new to the project. FixProjectItems is called for its
                // assembly name, and the error info it returns is not inspected here.
                changed = true;
                this.mProject.AssemblyReferences.Add(reference);
                ActionLoadErrorInfo errorInfo;
                ActionAssemblyManager.FixProjectItems(this.mProject, reference.AssemblyName, out errorInfo);
            }

            if (changed)
            {
                ActionAssemblyManager.RaiseReferencesChanged(EventArgs.Empty);
            }

            this.resetOriginalReferences();
        }

        /// <summary>
        /// Builds the references the project should have. It first adds one entry for each assembly
        /// that supplies an action type in the project, whatever the state of its row. It then adds
        /// one entry for each checked non-global row. A loaded row whose assembly is not yet
        /// covered gets a path from GetRelativeOrAbsolutePath; other rows, including missing ones,
        /// reuse the wrapper's directory and full name.
        /// </summary>
        private AssemblyReferenceCollection getNewProjectReferences()
        {
            AssemblyReferenceCollection newReferences = new AssemblyReferenceCollection();
            Dictionary<Assembly, object> usedAssemblies = new Dictionary<Assembly, object>();
            foreach (ProjectActionList actionList in mProject.ActionLists)
            {
                foreach (Engine.Core.Design.ActionBuilder actionBuilder in actionList.ActionBuilders)
                {
                    Assembly assembly = actionBuilder.Action.GetType().Assembly;
                    // Used as a set, so an assembly that supplies several actions gets a single
                    // entry.
                    if (!usedAssemblies.ContainsKey(assembly))
                    {
                        newReferences.Add(new AssemblyReference(assembly));
                        usedAssemblies.Add(assembly, null);
                    }
                }
            }

            foreach (ListViewItem item in this.lvAssemblies.Items)
            {
                ReferenceWrapper wrapper = (ReferenceWrapper)item.Tag;

                // Global rows are never copied into the project, checked or not.
                if (wrapper.Status != ReferenceStatus.Global && item.Checked)
                {
                    LoadedAssemblyReference loadedReference = wrapper.Reference as LoadedAssemblyReference;
                    if (loadedReference != null && !usedAssemblies.ContainsKey(loadedReference.Assembly))
                    {
                        newReferences.Add(new AssemblyReference(this.mProject.GetRelativeOrAbsolutePath(loadedReference.Directory), loadedReference.AssemblyName.FullName));
                        usedAssemblies.Add(loadedReference.Assembly, null);
                    }
                    else
                    {
                        newReferences.Add(new AssemblyReference(wrapper.Reference.Directory, wrapper.Reference.AssemblyName.FullName));
                    }
                }
            }

            return newReferences;
        }

        /// <summary>
        /// Syncs the manager with the check boxes: checked loaded rows are activated and unchecked
        /// ones deactivated, while missing and global rows are skipped. It returns true if any call
        /// reported a change; the non-short-circuit |= means every row is still processed after the
        /// first change.
        /// </summary>
        private bool updateManager()
        {
            bool changed = false;
            foreach (ListViewItem item in this.lvAssemblies.Items)
            {
                ReferenceWrapper wrapper = (ReferenceWrapper)item.Tag;

                if (wrapper.Status != ReferenceStatus.Global)
                {
                    LoadedAssemblyReference reference = wrapper.Reference as LoadedAssemblyReference;
                    if (reference != null)
                    {
                        if (item.Checked)
                        {
                            changed |= ActionAssemblyManager.ActivateTemporaryReference(reference);
                        }
                        else
                        {
                            changed |= ActionAssemblyManager.DeactivateTemporaryReference(reference);
                        }
                    }
                }
            }
            return changed;
        }

        private void resetManager()
        {
            // Deactivates temporary references that are not in the baseline, undoing additions
            // made since the last baseline. It walks from the end so the indices it still has to
            // visit stay valid if deactivation shrinks TemporaryReferences.
            for (int i = ActionAssemblyManager.TemporaryReferences.Count - 1; i >= 0; i--)
            {
                LoadedAssemblyReference reference = ActionAssemblyManager.TemporaryReferences[i];
                if (!this.mOriginalTemporaryReferences.Contains(reference))
                {
                    ActionAssemblyManager.DeactivateTemporaryReference(reference);
                    this.mOriginalTemporaryReferences.Remove(reference);
                }
            }
        }

        private void lvAssemblies_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Forces every row except Unused ones to stay checked, so a click on a Global or Used
            // row leaves it checked.
            if (((ReferenceWrapper)this.lvAssemblies.Items[e.Index].Tag).Status != ReferenceStatus.Unused)
            {
                e.NewValue = CheckState.Checked;
            }
        }

        private void btnAddAssembly_Click(object sender, EventArgs e)
        {
            // Each chosen file is tested in isolation for usable update actions before it is
            // loaded as a temporary reference. An assembly already listed is just checked and
            // selected. One matching a missing row by full name, or by
            // AssemblyNamesMatchAtLeastVersion, replaces that row in place after FixProjectItems
            // runs for the project. Any other assembly is appended as an unused temporary
            // reference.
            using (new WaitCursor(this))
            {
                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    dlg.Filter = Properties.Resources.AssemblyFileFilter;
                    dlg.Multiselect = true;
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        try
                        {
                            this.lvAssemblies.BeginUpdate();
                            // Cleared so that, afterwards, only the rows touched by this selection
                            // are highlighted.
                            this.lvAssemblies.SelectedIndices.Clear();

                            // Indexes the current rows: loaded rows by Assembly, and missing rows
                            // by full name with ordinal comparison, where the first row for a name
                            // wins. Both maps are updated as rows are replaced or added, so later
                            // files in the same selection find them.
                            Dictionary<Assembly, ListViewItem> loadedItems = new Dictionary<Assembly, ListViewItem>(this.lvAssemblies.Items.Count);
                            Dictionary<string, ListViewItem> notLoadedItems = new Dictionary<string, ListViewItem>(this.lvAssemblies.Items.Count, StringComparer.Ordinal);

                            foreach (ListViewItem item in this.lvAssemblies.Items)
                            {
                                AssemblyReference reference = ((ReferenceWrapper)item.Tag).Reference;
                                LoadedAssemblyReference loadedReference = reference as LoadedAssemblyReference;
                                if (loadedReference != null)
                                {
                                    loadedItems.Add(loadedReference.Assembly, item);
                                }
                                else
                                {
                                    string key = reference.AssemblyName.FullName; // The FullName is the most accurate representation
                                    if (!notLoadedItems.ContainsKey(key))
                                    {
                                        notLoadedItems.Add(key, item);
                                    }
                                }
                            }

                            // One tester is shared by all chosen files and disposed after the
                            // loop; it is given Program.AppDomain_AssemblyResolve as its assembly
                            // resolve handler.
                            using (IsolatedAssemblyTester tester = new IsolatedAssemblyTester(new ResolveEventHandler(Program.AppDomain_AssemblyResolve)))
                            {
                                foreach (string filename in dlg.FileNames)
                                {
                                    if (tester.AssemblyContainsUsableUpdateActions(filename))
                                    {
                                        LoadedAssemblyReference loadedReference = ActionAssemblyManager.AddTemporaryReferenceFromFile(filename);
                                        // When no reference is returned, the file is skipped
                                        // without a message.
                                        if (loadedReference != null)
                                        {
                                            ListViewItem item;
                                            if (!loadedItems.TryGetValue(loadedReference.Assembly, out item))
                                            {
                                                if (notLoadedItems.TryGetValue(loadedReference.AssemblyName.FullName, out item)
                                                    || findPreviousVersion(notLoadedItems, loadedReference.AssemblyName, out item))
                                                {
                                                    ActionLoadErrorInfo errorInfo;
                                                    // The value FixProjectItems returns becomes the new
                                                    // row's Used or Unused status.
                                                    bool inUse = ActionAssemblyManager.FixProjectItems(this.mProject, loadedReference.Assembly, out errorInfo);
                                                    this.showReplacementErrors(this.mProject, errorInfo);

                                                    // The new row is inserted at the removed row's
                                                    // index, so the order of rows is unchanged.
                                                    int index = this.lvAssemblies.Items.IndexOf(item);
                                                    this.lvAssemblies.Items.RemoveAt(index);
                                                    // Removes the key of the replaced row, which can be
                                                    // an older version's name; the later Remove also
                                                    // drops the loaded assembly's full name.
                                                    notLoadedItems.Remove(((ReferenceWrapper)item.Tag).Reference.AssemblyName.FullName);

                                                    item = this.addTemporaryReferenceToList(loadedReference, inUse, index);
                                                    // Added to the baseline because FixProjectItems has
                                                    // been run against it for this project, so
                                                    // resetManager will not deactivate it on a project
                                                    // switch or dispose.
                                                    this.mOriginalTemporaryReferences.Add(loadedReference);

                                                    loadedItems.Add(loadedReference.Assembly, item);
                                                    notLoadedItems.Remove(loadedReference.AssemblyName.FullName);
                                                }
                                                else
                                                {
                                                    // With no matching row, the assembly is appended
                                                    // with Unused status.
                                                    item = this.addTemporaryReferenceToList(loadedReference, false);
                                                    loadedItems.Add(loadedReference.Assembly, item);
                                                }
                                            }

                                            // Checking works here because ItemCheck lets Unused
                                            // rows change and keeps every other row checked
                                            // anyway.
                                            item.Checked = true;
                                            item.Selected = true;
                                        }
                                    }
                                    else
                                    {
                                        MessageBox.Show(this, Properties.Resources.NoUsableActionsInAssembly, Properties.Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
                                    }
                                }
                            }
                        }
                        finally
                        {
                            this.lvAssemblies.EndUpdate();
                        }
                    }
                }
            }
        }

        private void showReplacementErrors(UpdateProject project, ActionLoadErrorInfo errorInfo)
        {
            // A message is shown only when FixProjectItems reported errors; its text comes from
            // Utilities.GetReplacementErrorText.
            if (errorInfo.HasErrors)
            {
                MessageBox.Show(this, Utilities.GetReplacementErrorText(project, errorInfo), Properties.Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
            }
        }

        /// <summary>
        /// Returns the first missing row, in dictionary enumeration order, for which
        /// AssemblyNamesMatchAtLeastVersion matches the loaded name; each key is parsed back into
        /// an AssemblyName for the comparison.
        /// </summary>
        private static bool findPreviousVersion(Dictionary<string, ListViewItem> notLoadedItems, AssemblyName loadedName, out ListViewItem item)
        {
            foreach (KeyValuePair<string, ListViewItem> pair in notLoadedItems)
            {
                if (ActionAssemblyManager.AssemblyNamesMatchAtLeastVersion(loadedName, new AssemblyName(pair.Key)))
                {
                    item = pair.Value;
                    return true;
                }
            }

            item = null;
            return false;
        }

        private void lvAssemblies_MouseHover(object sender, EventArgs e)
        {
            // Converts the screen pointer position to list coordinates to find the cell under it.
            // A hit goes to showHoverTooltip; a miss hides any tooltip and sets mRecheckHoverItem
            // so MouseMove keeps looking.
            Point clientLocation = this.lvAssemblies.PointToClient(Control.MousePosition);
            ListViewItem item = this.lvAssemblies.GetItemAt(clientLocation.X, clientLocation.Y);
            ListViewItem.ListViewSubItem hoverItem;
            if (item != null)
            {
                hoverItem = item.GetSubItemAt(clientLocation.X, clientLocation.Y);
            }
            else
            {
                hoverItem = null;
            }
            
            if (hoverItem != null)
            {
                showHoverTooltip(hoverItem);
            }
            else
            {
                this.hideToolTip();
                this.mRecheckHoverItem = true;
            }
        }

        /// <summary>
        /// Shows the full cell text only when the cell cuts it off. The visible span is the cell
        /// inset by 2 pixels on each side and clipped to the client area. For example, a cell from
        /// 10 to 110 in a 500-pixel list gives 12 to 108, a 96-pixel span, so text measuring 96 or
        /// more gets a tooltip. A cell whose left edge is below -2, scrolled off to the left,
        /// always gets one.
        /// </summary>
        private void showHoverTooltip(ListViewItem.ListViewSubItem hoverItem)
        {
            // When this cell already has the tooltip, nothing is redone, so repeated mouse moves
            // within one cell do not re-show it.
            if (hoverItem == this.mHoverItem)
            {
                return;
            }

            using (Graphics g = this.lvAssemblies.CreateGraphics())
            {
                // Measured as a single line with NoPrefix, so an ampersand counts as an ordinary
                // character.
                int textWidth = TextRenderer.MeasureText(g, hoverItem.Text, this.lvAssemblies.Font, hoverItem.Bounds.Size, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine).Width;
                int clientLeft = Math.Max(hoverItem.Bounds.Left + 2, 0);
                int clientRight = Math.Min(hoverItem.Bounds.Right - 2, this.lvAssemblies.ClientRectangle.Width - 1);
                if (hoverItem.Bounds.Left < -2 || textWidth >= clientRight - clientLeft)
                {
                    this.mHoverItem = hoverItem;
                    // Shown at the cell's own location so the tooltip sits over the cut-off text.
                    this.toolTip.Show(hoverItem.Text, this.lvAssemblies, hoverItem.Bounds.Location);
                }
                else
                {
                    this.hideToolTip();
                    this.mRecheckHoverItem = true;
                }
            }
        }

        private void lvAssemblies_MouseMove(object sender, MouseEventArgs e)
        {
            // Does nothing unless a tooltip is shown or a recheck is pending, so plain mouse
            // movement costs no hit test. Otherwise, moving onto another cell shows or hides the
            // tooltip.
            if (this.mHoverItem != null || this.mRecheckHoverItem)
            {
                Point clientLocation = e.Location;
                ListViewItem item = this.lvAssemblies.GetItemAt(clientLocation.X, clientLocation.Y);
                ListViewItem.ListViewSubItem newHoverItem;
                if (item != null)
                {
                    newHoverItem = item.GetSubItemAt(clientLocation.X, clientLocation.Y);
                }
                else
                {
                    newHoverItem = null;
                }
                if (newHoverItem != this.mHoverItem)
                {
                    if (newHoverItem != null)
                    {
                        this.showHoverTooltip(newHoverItem);
                    }
                    else
                    {
                        this.hideToolTip();
                        this.mRecheckHoverItem = true;
                    }
                }
            }
        }

        private void lvAssemblies_MouseLeave(object sender, EventArgs e)
        {
            Point clientLocation = this.lvAssemblies.PointToClient(Control.MousePosition);
            // The tooltip is kept while the pointer is still within the hovered cell's bounds, as
            // when it moves onto the tooltip drawn over that cell. Otherwise the tooltip is
            // hidden, and the recheck stays set only if the pointer is still inside the list's
            // client area.
            if (this.mHoverItem != null)
            {
                if (!this.mHoverItem.Bounds.Contains(clientLocation))
                {
                    this.hideToolTip();
                    this.mRecheckHoverItem = this.lvAssemblies.ClientRectangle.Contains(clientLocation);
                }
            }
        }

        private void hideToolTip()
        {
            // Resets both hover fields; callers that still need MouseMove to keep checking set
            // mRecheckHoverItem again after calling this.
            this.toolTip.Hide(this.lvAssemblies);
            this.mHoverItem = null;
            this.mRecheckHoverItem = false;
        }

        private void lvAssemblies_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            // Saves the widths of columns 1 to 3 whenever any column is resized, column 0
            // included; these are the same indexes the constructor restores.
            UserPreferences prefs = UserPreferences.GetUserPreferences();
            if (prefs != null)
            {
                prefs.UIEditActionAssembliesAssemblyColumnWidth = this.lvAssemblies.Columns[1].Width;
                prefs.UIEditActionAssembliesLocationColumnWidth = this.lvAssemblies.Columns[2].Width;
                prefs.UIEditActionAssembliesStatusColumnWidth = this.lvAssemblies.Columns[3].Width;
            }
        }
    }
}
