using System;
using System.Collections.Generic;
using System.ComponentModel;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    /// <summary>
    /// Represents a collection of ProjectActionList objects.
    /// </summary>
    internal class ProjectActionListSet : BindingList<ProjectActionList>
    {
        #region Fields

        private bool mIsDirty;
        private UpdateProject mProject;
        private int mSuspendCount;
        private bool mIsMoving;

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the ProjectActionListSet class.
        /// </summary>
        /// <param name="project">The update project the collection applies to.</param>
        public ProjectActionListSet(UpdateProject project)
        {
            // Builders added later need this project for their assembly references and project
            // links.
            this.mProject = project;

            // Add the main, default action list
            ProjectActionList main = new ProjectActionList(project, UpdateProject.Serializer, UpdateProject.RawSerializer);
            // The main list is the root of the in-use search, so it always counts as in use and
            // starts out valid.
            main.IsInUse = true;
            main.IsNameValid = true;
            main.AreBuildersValid = true;
            this.hookItemEvents(main);
            base.InsertItem(0, main);
        }

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the collection contains unsaved changes.
        /// </summary>
        internal bool IsDirty
        {
            get
            {
                // The collection is dirty if its own structure changed (add, remove, move, skip)
                // or if any single list reports its own changes.
                if (this.mIsDirty)
                    return true;

                foreach (ProjectActionList l in this)
                {
                    if (l.IsDirty)
                        return true;
                }

                return false;
            }
        }

        #endregion Public Properties

        /// <summary>
        /// Marks the collection as being unchanged since its last save.
        /// </summary>
        internal void MarkClean()
        {
            // Clears the collection flag and the flag on every list, so that IsDirty reads false
            // afterwards.
            this.mIsDirty = false;
            foreach (ProjectActionList l in this)
            {
                l.MarkClean();
            }
        }

        #region Public Methods

        /// <summary>
        /// Suspends revalidation of all action lists, until the ResumeRechecking
        /// method is called.
        /// </summary>
        internal void SuspendRechecking()
        {
            // This is a counter, not a flag, so calls can nest. Rechecking only resumes when every
            // Suspend has been matched by a Resume.
            this.mSuspendCount++;
        }

        /// <summary>
        /// Resumes revalidation of all action lists.
        /// </summary>
        internal void ResumeRechecking()
        {
            // Extra Resume calls while nothing is suspended are ignored, so the count never goes
            // below zero.
            if (this.mSuspendCount > 0)
            {
                this.mSuspendCount--;
                if (this.mSuspendCount == 0)
                {
                    // In-use state is worked out before validation is requested, so handlers see
                    // the current reachability. Every list is then revalidated, because the adds
                    // and removes made while suspended skipped their own checks.
                    resetListsInUse();

                    this.OnValidationNeeded(new ActionValidationNeededEventArgs(false));
                    foreach (ProjectActionList l in this)
                    {
                        this.resetListIsValid(l.ActionBuilders, null);
                    }
                }
            }
        }

        /// <summary>
        /// Moves an action list from one index to another, shifting other
        /// lists as needed to preserve the ordering of all items.
        /// </summary>
        /// <param name="oldIndex">Index of the list to move.</param>
        /// <param name="newIndex">New index for the list.</param>
        internal void Move(int oldIndex, int newIndex)
        {
            // Index 0 holds the main list, so it can be neither the source nor the target of a
            // move.
            if (newIndex == 0 || oldIndex == 0)
                throw new ArgumentException("Cannot move or replace the primary action list.");

            ProjectActionList toMove = this[oldIndex];

            try
            {
                // Suspend notifications of removing and adding the items.
                this.mIsMoving = true;
                // Suspending makes the RemoveItem and InsertItem overrides skip their per-change
                // revalidation. The Resume in finally then does one full recheck, even when the
                // move fails.
                this.SuspendRechecking();

                // base.RemoveAt and base.Insert go through the RemoveItem and InsertItem
                // overrides. Index 0 has already been ruled out above, so their guards pass.
                // Example: Move(3, 1) on [Main, A, B, C] gives [Main, C, A, B].
                base.RemoveAt(oldIndex);
                try
                {
                    base.Insert(newIndex, toMove);
                }
                catch
                {
                    // Put it back where it used to be if the new index was bogus.
                    base.Insert(oldIndex, toMove);
                    // The list is back at its old index before the exception goes on. Because of
                    // the throw, the dirty flag and the ItemMoved event below are skipped.
                    throw;
                }
            }
            finally
            {
                // Resume notifications of the list being reordered.
                this.mIsMoving = false;
                this.ResumeRechecking();
            }

            this.mIsDirty = true;
            // Bound controls get one ItemMoved event in place of the remove and add pairs that
            // were suppressed while mIsMoving was set.
            this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, newIndex, oldIndex));
        }

        #endregion Public Methods

        /// <summary>
        /// Raises the ListChanged event.
        /// </summary>
        /// <param name="e">A ListChangedEventArgs event data object.</param>
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            // Ignore change notifications when moving items, because we
            // are actually removing and adding items, and we don't want
            // to revalidate things until the operation is complete.
            if (this.mIsMoving)
                return;

            // Only reached when no move is running. All other changes, including the ItemChanged
            // raised on rename, pass through.
            base.OnListChanged(e);
        }

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        /// <param name="index">The index that identifies the item to remove.</param>
        protected override void RemoveItem(int index)
        {
            // The main list can never be removed.
            if (index == 0)
                throw new InvalidOperationException(Resources.InvalidOperationException_CannotReplaceDefaultActionList);

            // Handlers are detached first, so the removed list can no longer trigger revalidation
            // of this set.
            this.unhookItemEvents(this[index]);
            base.RemoveItem(index);

            if (this.mSuspendCount == 0)
            {
                // Every list is revalidated because removing a list can end a name clash. For
                // example, after one of "Setup" and "setup" is removed, the other becomes valid
                // again.
                foreach (ProjectActionList l in this)
                {
                    this.resetListIsValid(l.ActionBuilders, null);
                }
                this.mIsDirty = true;

                // Removing a list can change which lists are reachable from the main list.
                this.resetListsInUse();

                this.OnValidationNeeded(new ActionValidationNeededEventArgs(false));
            }
        }

        /// <summary>
        /// Removes all items.
        /// </summary>
        protected override void ClearItems()
        {
            // Leave only the primary item
            if (this.Count == 1)
                return;

            // Goes from the end down to index 1 so the remaining indices stay valid.
            // base.RemoveItem bypasses the index-0 guard and the per-item recheck in the override.
            for (int i = this.Count - 1; i > 0; i--)
            {
                this.unhookItemEvents(this[i]);
                base.RemoveItem(i);
            }

            foreach (ProjectActionList l in this)
            {
                this.resetListIsValid(l.ActionBuilders, null);
            }

            this.mIsDirty = true;

            this.OnValidationNeeded(new ActionValidationNeededEventArgs(false));
        }

        /// <summary>
        /// Inserts an item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert.</param>
        protected override void InsertItem(int index, ProjectActionList item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            // Nothing can be inserted before the main list. Adding at Count, which is what Add
            // does, is allowed.
            if (index == 0)
                throw new InvalidOperationException(Resources.InvalidOperationException_CannotReplaceDefaultActionList);

            base.InsertItem(index, item);
            // Handlers are attached after the base insert, so they are only attached once the
            // insert has succeeded.
            this.hookItemEvents(item);

            if (this.mSuspendCount == 0)
            {
                // Only the new list's builders are checked in full here, but the name pass inside
                // resetListIsValid covers every list.
                this.resetListIsValid(item.ActionBuilders, null);
                this.mIsDirty = true;
                this.resetListsInUse();

                this.OnValidationNeeded(new ActionValidationNeededEventArgs(false));
            }
        }

        /// <summary>
        /// Sets the item at the specified index to a different value.
        /// </summary>
        /// <param name="index">The zero-based index of the item to replace.</param>
        /// <param name="item">Contains the new value for the given item.</param>
        protected override void SetItem(int index, ProjectActionList item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            // The main list cannot be replaced.
            if (index == 0)
                throw new InvalidOperationException(Resources.InvalidOperationException_CannotReplaceDefaultActionList);

            ProjectActionList oldItem = this[index];
            // The old item's handlers are removed so a list that has been swapped out stops
            // driving validation here.
            this.unhookItemEvents(oldItem);
            this.hookItemEvents(item);
            base.SetItem(index, item);

            foreach (ProjectActionList l in this)
            {
                this.resetListIsValid(l.ActionBuilders, null);
            }
            this.mIsDirty = true;
            this.resetListsInUse();

            this.OnValidationNeeded(new ActionValidationNeededEventArgs(false));
        }

        /// <summary>
        /// Determines if all of the builders in the specified list are valid, and
        /// sets the IsListValid property on each controller to true or false.
        /// </summary>
        /// <param name="actionBuilderCollection">An actionnbuilder collection.</param>
        private void resetListIsValid(ActionBuilderCollection actionBuilderCollection, ActionBuilder changedBuilder)
        {
            // Names are compared without case, so "Setup" and "SETUP" count as duplicates. Both
            // the first holder of a name and every later holder are marked invalid.
            Dictionary<string, ProjectActionList> names = new Dictionary<string, ProjectActionList>(StringComparer.OrdinalIgnoreCase);

            ProjectActionList modList = null;
            foreach (ProjectActionList f in this)
            {
                // preserve the action list that was just modified
                if (ReferenceEquals(f.ActionBuilders, actionBuilderCollection))
                {
                    modList = f;

                    // Only bother checking the builder that was just changed, because the rest
                    // of the builders in this list have already checked out fine.
                    if (changedBuilder != null && !actionBuilderCollection.IsBuilderSkipped(changedBuilder) && !changedBuilder.IsValid)
                    {
                        f.AreBuildersValid = false;
                    }
                    else
                    {
                        bool valid = true;
                        foreach (ActionBuilder g in actionBuilderCollection)
                        {
                            // Skipped builders never make a list invalid.
                            if (!actionBuilderCollection.IsBuilderSkipped(g) && !g.IsValid)
                            {
                                valid = false;
                                break;
                            }
                        }
                        f.AreBuildersValid = valid;
                    }
                }

                ProjectActionList dupe;
                // Every list's name validity is recomputed on each call, whichever builder
                // collection set off the call.
                if (names.TryGetValue(f.Name, out dupe))
                {
                    dupe.IsNameValid = false;
                    f.IsNameValid = false;
                }
                else
                {
                    names.Add(f.Name, f);
                    f.IsNameValid = true;
                }
            }

            if (modList != null)
            {
                foreach (ProjectActionList l in this)
                {
                    // The list that was changed is compared again against every other list, so a
                    // clash involving it is marked whatever order the lists come in.
                    if (!ReferenceEquals(l, modList) && string.Compare(l.Name, modList.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        l.IsNameValid = false;
                        modList.IsNameValid = false;
                    }
                }
            }
        }

        /// <summary>
        /// Hooks up events for the given item.
        /// </summary>
        /// <param name="item">The item to hook up events on.</param>
        private void hookItemEvents(ProjectActionList item)
        {
            // Each event subscribed here must have a matching unsubscribe in unhookItemEvents.
            // Otherwise a removed list would keep calling into this set.
            item.ActionBuilders.ItemValidationStateChanged += this.actionList_ItemValidationStateChanged;
            item.ActionBuilders.ListChanged += this.actionList_ListChanged;
            item.ActionBuilders.ItemIsSkippedChanged += this.actionList_ItemIsSkippedChanged;
            item.ActionBuilders.ItemUseConditionChanged += this.actionList_ItemUseConditionChanged;
            item.ActionBuilders.ItemConditionChanged += this.actionList_ItemConditionChanged;
            item.ActionBuilders.ItemActionChanged += this.actionList_ItemActionChanged;

            item.NameChanged += this.actionList_NameChanged;
        }

        /// <summary>
        /// Unhooks event handlers for the given item.
        /// </summary>
        /// <param name="item">The item to unhook events for.</param>
        private void unhookItemEvents(ProjectActionList item)
        {
            item.ActionBuilders.ItemValidationStateChanged -= this.actionList_ItemValidationStateChanged;
            item.ActionBuilders.ListChanged -= this.actionList_ListChanged;
            item.ActionBuilders.ItemIsSkippedChanged -= this.actionList_ItemIsSkippedChanged;
            item.ActionBuilders.ItemUseConditionChanged -= this.actionList_ItemUseConditionChanged;
            item.ActionBuilders.ItemConditionChanged -= this.actionList_ItemConditionChanged;
            item.ActionBuilders.ItemActionChanged -= this.actionList_ItemActionChanged;

            item.NameChanged -= this.actionList_NameChanged;
        }

        /// <summary>
        /// Handles item validation state changing in an action list.
        /// </summary>
        /// <param name="sender">The action list.</param>
        /// <param name="e">Event data.</param>
        private void actionList_ItemValidationStateChanged(object sender, ListItemChangedEventArgs e)
        {
            // The changed builder is passed so that only that builder needs checking in the fast
            // path. true marks the request as coming from a single item's state change.
            resetListIsValid((ActionBuilderCollection)sender, (ActionBuilder)e.Item);
            this.OnValidationNeeded(new ActionValidationNeededEventArgs(true));
        }

        /// <summary>
        /// Determines if the lists are in use for all the lists.
        /// </summary>
        private void resetListsInUse()
        {
            // Breadth-first search from the main list along Run and Iterate actions. A list is in
            // use only if the main list can reach it through builders that are not skipped.
            // Example: Main runs "A" and A iterates "b", which matches list "B". Then Main, A and
            // B are in use and an unreferenced list C is not.
            bool[] inUse = new bool[this.Count];
            List<ProjectActionList> toBeExamined = new List<ProjectActionList>();
            Dictionary<ProjectActionList, object> examined = new Dictionary<ProjectActionList, object>();

            // Seed the list with the main action list, which is generally going to
            // have the best shot at executing during the update.
            toBeExamined.Add(this[0]);

            while (toBeExamined.Count > 0)
            {
                // Remove items we've already examined from the most recently added list
                for (int i = toBeExamined.Count - 1; i >= 0; i--)
                {
                    // The examined set stops cycles, such as A running B while B runs A, from
                    // looping forever. It also stops a list reached twice from being expanded
                    // twice.
                    if (examined.ContainsKey(toBeExamined[i]))
                    {
                        toBeExamined.RemoveAt(i);
                    }
                    else
                    {
                        examined.Add(toBeExamined[i], null);
                        inUse[this.IndexOf(toBeExamined[i])] = true;
                    }
                }

                ProjectActionList[] currExaminationArray = toBeExamined.ToArray();
                toBeExamined.Clear();

                for (int i = 0; i < currExaminationArray.Length; i++)
                {
                    ProjectActionList list = currExaminationArray[i];

                    foreach (ActionBuilder builder in list.ActionBuilders)
                    {
                        if (!list.ActionBuilders.IsBuilderSkipped(builder))
                        {
                            RunActionListAction runAction = builder.Action as RunActionListAction;
                            if (runAction != null)
                            {
                                // Every list whose name matches is followed, so all lists that
                                // share a duplicated name are marked in use.
                                foreach (ProjectActionList otherList in this)
                                {
                                    if (string.Compare(runAction.ListName, otherList.Name, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        toBeExamined.Add(otherList);
                                    }
                                }
                            }

                            IterateActionListAction iterationAction = builder.Action as IterateActionListAction;
                            if (iterationAction != null)
                            {
                                foreach (ProjectActionList otherList in this)
                                {
                                    if (string.Compare(iterationAction.ActionListName, otherList.Name, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        toBeExamined.Add(otherList);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < inUse.Length; i++)
            {
                // Only changed entries are written. A list that has just come into use gets its
                // builders checked, because its validity may never have been worked out while it
                // was unused.
                if (this[i].IsInUse != inUse[i])
                {
                    this[i].IsInUse = inUse[i];
                    if (inUse[i])
                    {
                        // Item is newly in use, so force revalidation of it.
                        this.resetListIsValid(this[i].ActionBuilders, null);
                    }
                }
            }
        }

        /// <summary>
        /// Handles changes to the actionn list, which includes adding and removing
        /// builders to the list itself.
        /// </summary>
        /// <param name="sender">The ActionBuilderCollection.</param>
        /// <param name="e">Event data;</param>
        private void actionList_ListChanged(object sender, ListChangedEventArgs e)
        {
            ActionBuilderCollection builders = (ActionBuilderCollection)sender;

            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemChanged)
            {
                // Events that carry a valid index touch only that builder. An index out of range
                // is treated as a change to the whole list.
                if (e.NewIndex >= 0 && e.NewIndex < builders.Count)
                {
                    // Each new or changed builder may bring an action from another assembly, and
                    // may need the project set before its UI works.
                    this.ensureReference(builders[e.NewIndex]);
                    this.setProjectIfNeeded(builders[e.NewIndex]);
                    this.resetListIsValid(builders, builders[e.NewIndex]);
                }
                else
                {
                    foreach (ActionBuilder b in builders)
                    {
                        this.ensureReference(b);
                        this.setProjectIfNeeded(b);
                    }
                    this.resetListIsValid(builders, null);
                }

                this.resetListsInUse();
                this.OnValidationNeeded(new ActionValidationNeededEventArgs(false));
            }
            else if (e.ListChangedType == ListChangedType.Reset)
            {
                foreach (ActionBuilder b in builders)
                {
                    this.ensureReference(b);
                    this.setProjectIfNeeded(b);
                }
                this.resetListIsValid(builders, null);

                this.resetListsInUse();
                this.OnValidationNeeded(new ActionValidationNeededEventArgs(false));
            }
            else if (e.ListChangedType == ListChangedType.ItemDeleted)
            {
                // A deleted builder needs no reference or project set-up, but removing it can
                // change validity and which lists are reachable.
                this.resetListIsValid(builders, null);
                this.resetListsInUse();
                this.OnValidationNeeded(new ActionValidationNeededEventArgs(false));
            }
        }

        /// <summary>
        /// Handles a builder's IsSkipped property being changed.
        /// </summary>
        /// <param name="sender">The ActionBuilderCollection.</param>
        /// <param name="e">Event data;</param>
        private void actionList_ItemIsSkippedChanged(object sender, ListItemChangedEventArgs e)
        {
            this.resetListIsValid((ActionBuilderCollection)sender, (ActionBuilder)e.Item);
            this.resetListsInUse();
            this.OnValidationNeeded(new ActionValidationNeededEventArgs(false));

            // Turning skip on or off changes validity and can change reachability, because skipped
            // Run or Iterate actions are not followed.
            this.mIsDirty = true;
        }

        /// <summary>
        /// Handles an item's use condition changing.
        /// </summary>
        /// <param name="sender">The ActionBuilderCollection.</param>
        /// <param name="e">Event data;</param>
        private void actionList_ItemUseConditionChanged(object sender, ListItemChangedEventArgs e)
        {
            // Doesn't influence validation, but it does make the list dirty.
            this.mIsDirty = true;
        }

        /// <summary>
        /// Handles an item's Condition changing.
        /// </summary>
        /// <param name="sender">The ActionBuilderCollection.</param>
        /// <param name="e">Event data;</param>
        private void actionList_ItemConditionChanged(object sender, ListItemChangedEventArgs e)
        {
            // Doesn't influence validation, but it does make the list dirty.
            this.mIsDirty = true;
        }

        /// <summary>
        /// Handles an item's Action changing.
        /// </summary>
        /// <param name="sender">The ActionBuilderCollection.</param>
        /// <param name="e">Event data;</param>
        private void actionList_ItemActionChanged(object sender, ListItemChangedEventArgs e)
        {
            ActionBuilder builder = (ActionBuilder)e.Item;
            // Only Run and Iterate actions name other lists, so only they can change which lists
            // are in use.
            if (builder.Action is RunActionListAction || builder.Action is IterateActionListAction)
            {
                this.resetListsInUse();
            }
        }

        /// <summary>
        /// Handles an item's name changing.
        /// </summary>
        /// <param name="sender">The ActionBuilderCollection.</param>
        /// <param name="e">Event data;</param>
        private void actionList_NameChanged(object sender, EventArgs e)
        {
            ProjectActionList l = (ProjectActionList)sender;

            // A rename can make a list reachable or unreachable by name, and can create or end a
            // duplicate name.
            this.resetListsInUse();
            this.resetListIsValid(l.ActionBuilders, null);
            this.OnValidationNeeded(new ActionValidationNeededEventArgs(false));

            // This raises ItemChanged for the renamed list's row so bound views refresh it. It is
            // not suppressed unless a move is running.
            this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, this.IndexOf(sender as ProjectActionList)));
        }

        /// <summary>
        /// Checks the given builder to see if its action comes from an external
        /// assembly, and ensures that the action referenced assembly has been
        /// added to the project.
        /// </summary>
        /// <param name="builder">The builder to check.</param>
        private void ensureReference(ActionBuilder builder)
        {
            // Adds the assembly only when the project's reference collection does not already
            // contain an equal reference, so that the same assembly is not added twice.
            AssemblyReference actionRef = new AssemblyReference(builder.Action.GetType().Assembly);
            if (!this.mProject.AssemblyReferences.Contains(actionRef))
            {
                this.mProject.AssemblyReferences.Add(actionRef);
            }
        }

        /// <summary>
        /// Sets the project on the given builder if needed (because the builder's
        /// UI requires a reference to the project reference to function).
        /// </summary>
        /// <param name="builder">The ActionBuilder to update.</param>
        private void setProjectIfNeeded(ActionBuilder builder)
        {
            IProjectReferenceActionBuilder projectRefBuilder = builder as IProjectReferenceActionBuilder;
            if (projectRefBuilder != null)
            {
                // Only builders that implement the interface get the project. Other builders are
                // left unchanged.
                projectRefBuilder.Project = this.mProject;
            }
        }

        #region Event Raising

        /// <summary>
        /// Raises the ValidationNeeded event.
        /// </summary>
        /// <param name="e">A ActionValidationNeededEventArgs object.</param>
        protected virtual void OnValidationNeeded(ActionValidationNeededEventArgs e)
        {
            // Nothing is raised when there are no subscribers.
            if (this.ValidationNeeded != null)
            {
                this.ValidationNeeded(this, e);
            }
        }

        /// <summary>
        /// Occurs when some of the action lists need to perform action validation.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ActionValidationNeededEventArgs> ValidationNeeded;

        #endregion Event Raising
    }
}
