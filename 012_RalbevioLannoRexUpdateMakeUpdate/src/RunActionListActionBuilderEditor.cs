using System;
using System.Windows.Forms;
using System.ComponentModel;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    #region RunActionListActionBuilderEditor

    [PreserveVisibleNames()]
    internal partial class RunActionListActionBuilderEditor : ActionBuilderEditor
    {
        private IActionProject mProject;

        #region Constructors/Disposers

        public RunActionListActionBuilderEditor()
            : base()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose repeats the unsubscribe because the editor may be disposed while still
                // bound.
                if (mProject != null)
                {
                    mProject.ActionLists.ListChanged -= new ListChangedEventHandler(this.mProject_ActionLists_ListChanged);
                    mProject = null;
                }
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Event Handlers

        private void cboListName_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Builder != null && Builder.Action != null && cboListName.SelectedIndex >= 0)
            {
                // Only string items are written back. The null check skips anything else.
                string name = cboListName.Items[cboListName.SelectedIndex] as string;
                if (name != null)
                {
                    Builder.Action.ListName = name;
                    Builder.Invalidate();
                }
            }
        }

        private void mProject_ActionLists_ListChanged(object sender, ListChangedEventArgs e)
        {
            resetDropdownItems();
        }

        #endregion

        #region Protected

        protected override EditorHelpTopic HelpTopic
        {
            get { return EditorHelpTopic.RunActionListActionEditor; }
        }

        #endregion

        #region Private

        private RunActionListActionBuilder Builder
        {
            get { return (RunActionListActionBuilder) base.Builder; }
        }

        //This function is called when the action has changed via a call to the BindAction method.
        //It is responsible for initializing the editor controls with the properties of the action in
        //an appropriate manner. In this case, the editor cannot perform the tasks unless the action
        //has been loaded.
        protected override void BindAction()
        {
            base.BindAction();
            mProject = Builder.Project;
            if (mProject != null)
            {
                // Watch for list name changes
                mProject.ActionLists.ListChanged += new ListChangedEventHandler(this.mProject_ActionLists_ListChanged);
            }
            resetDropdownItems();
            AddDescriptionBinding(txtDescription);
            cboListName.SelectedIndexChanged += new EventHandler(cboListName_SelectedIndexChanged);
        }


        //This method is called when the action has been updated.
        protected override void OnActionUpdated()
        {
            Builder.Invalidate();
        }

        //This function is called when the action must be unbound (due to a call to the BindAction method
        //with a different action, or the DetachEditor method). It is responsible for cleaning up any connections
        //with the old action.
        protected override void UnbindAction()
        {
            base.UnbindAction();
            if (mProject != null)
            {
                // The handler is removed before mProject is cleared, so a project that outlives
                // this editor no longer calls into it.
                mProject.ActionLists.ListChanged -= new ListChangedEventHandler(this.mProject_ActionLists_ListChanged);
                mProject = null;
            }
            RemoveDescriptionBinding(txtDescription);
            cboListName.SelectedIndexChanged -= new EventHandler(cboListName_SelectedIndexChanged);
        }

        private void picHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        private class ActionListItem
        {
            private ProjectActionList mList;

            public ActionListItem(ProjectActionList list)
            {
                mList = list;
            }

            public override string ToString()
            {
                return mList.Name;
            }
        }

        private void resetDropdownItems()
        {
            // Clearing first makes every rebuild start from the project's current lists. Clearing
            // also resets the selection, so selectedIndex must be set again afterwards.
            cboListName.Items.Clear();

            if (mProject != null)
            {
                string selectedText;
                if (Builder != null && Builder.Action != null)
                    selectedText = Builder.Action.ListName;
                else
                    selectedText = null;

                int selectedIndex = -1;
                // Index 0 of ActionLists is never offered as a target. Only lists from index 1 on
                // are added, so with a single list the dropdown holds nothing but a kept unknown
                // name.
                for (int i = 1; i < mProject.ActionLists.Count; i++)
                {
                    cboListName.Items.Add(mProject.ActionLists[i].Name);
                    // The match ignores case, so a stored name that differs from a list only in
                    // case still selects that list rather than adding a duplicate entry.
                    if (selectedText != null && String.Compare(mProject.ActionLists[i].Name, selectedText, StringComparison.OrdinalIgnoreCase) == 0)
                        selectedIndex = cboListName.Items.Count - 1;
                }
                // A name that matches no current list, for example after that list was renamed or
                // removed, is inserted at the top and selected so the action's value stays visible
                // instead of being blanked.
                if (selectedIndex == -1 && !String.IsNullOrEmpty(selectedText))
                {
                    cboListName.Items.Insert(0, selectedText);
                    selectedIndex = 0;
                }
                // This runs before BindAction attaches the SelectedIndexChanged handler, so the
                // first fill does not write back to the action.
                cboListName.SelectedIndex = selectedIndex;
            }
        }

        #endregion
    }

    #endregion
}
