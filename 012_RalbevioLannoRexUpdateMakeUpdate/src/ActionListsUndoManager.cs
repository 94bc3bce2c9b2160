/*
 * Records undo and redo history for a project's action lists by keeping a snapshot of every list,
 * every builder and every per-builder setting, and comparing each change event against it. Each
 * event handler reads the old value from the snapshot. It then adds an undo entry unless an action
 * is executing, and finally updates the snapshot to the new value. A reset notification, or an
 * event from a list the snapshot does not hold, can throw away the journal and rebuild the
 * snapshot. Undo entries refer to builders through integer IDs that this manager maps back to live
 * builders, and those IDs are remapped when a builder object is swapped for another. Edits to an
 * action's content need PrepareAction before the edit and FinishPreparedAction after it, so that
 * the serialized before and after images end up in one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Xml;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using System.IO;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Manages undo/redo of Action List operations for a project.
	/// </summary>
	internal class ActionListsUndoManager : BasicUndoManager
	{
		#region Fields
		
		/// <summary>
		/// Maps each builder ID to the builder it currently stands for. mBuilderIdTable is its
		/// inverse, and GetBuilderId and MarkBuilderReplaced update both together so that a lookup
		/// in either direction agrees.
		/// </summary>
		private Dictionary<int, ActionBuilder> mBuilderTable;
		private Dictionary<ActionBuilder, int> mBuilderIdTable;
		/// <summary>
		/// The last ID handed out. GetBuilderId pre-increments it, so IDs start at 1, and reset
		/// sets it back to 0.
		/// </summary>
		private int mNextBuilderId;
		
		/// <summary>
		/// Snapshot of the project's action lists, kept at the same indices as Project.ActionLists.
		/// PrepareAction and the list-level handlers index both with the same number, so every
		/// insert, remove and move must be mirrored here.
		/// </summary>
		private List<ActionListInfo> mActionLists;
		
		/// <summary>
		/// The last values seen of the two project properties. They let Project_PropertyChanged
		/// supply the old value to an undo entry after the project already holds the new one.
		/// </summary>
		private bool mEnableDynamicActionDebugging;
		private TargetFramework mDynamicActionTargetFramework;
		
		/// <summary>
		/// State of the edit opened by PrepareAction. A non-null mPreparedListInfo means an edit is
		/// open, and mPreparedBuilderIndex is -1 when no builder is prepared.
		/// </summary>
		private ActionListInfo mPreparedListInfo;
		private ActionInfo mPreparedActionInfo;
		private int mPreparedBuilderIndex;
		
		#endregion
		
		#region Constructor-related
		
		internal ActionListsUndoManager(UpdateProject project) : base(project)
		{
			this.MaxActionJournalSize = 100;
			
			this.mBuilderTable = new Dictionary<int, ActionBuilder>();
			this.mBuilderIdTable = new Dictionary<ActionBuilder, int>();
			this.mActionLists = new List<ActionListInfo>();
			this.mPreparedBuilderIndex = -1;
			
			// The snapshot is built before subscribing to the project's list events below, so a
			// change event never looks for a list the snapshot has not read yet.
			this.hookLists();
			
			// Seeds the property cache so the first property change has an old value to record.
			this.mEnableDynamicActionDebugging = this.Project.EnableDynamicActionDebugging;
			this.mDynamicActionTargetFramework = this.Project.DynamicActionTargetFramework;
			
			this.Project.ActionLists.ListChanged += this.ActionLists_ListChanged;
			this.Project.PropertyChanged += this.Project_PropertyChanged;
		}
		
		/// <summary>
		/// Unhooking the previously tracked lists first means a rebuild after reset leaves each
		/// list with one subscription per handler instead of stacking another copy. Lists are then
		/// added in project order to keep the indices parallel.
		/// </summary>
		private void hookLists()
		{
			foreach (ActionListInfo info in this.mActionLists)
				this.unhookList(info.ActionList);
			this.mActionLists.Clear();
			
			foreach (ProjectActionList list in this.Project.ActionLists)
				this.mActionLists.Add(this.hookList(list));
		}
		
		/// <summary>
		/// Snapshots one list and subscribes every handler that tracks it. unhookList removes the
		/// same eight, so any handler added here must also be removed there.
		/// </summary>
		private ActionListInfo hookList(ProjectActionList list)
		{
			ActionListInfo info = new ActionListInfo(list);
			
			list.NameChanged += this.list_NameChanged;
			list.ActionBuilders.ItemIsSkippedChanged += this.list_ActionBuilders_ItemIsSkippedChanged;
			list.ActionBuilders.ItemUseConditionChanged += this.list_ActionBuilders_ItemUseConditionChanged;
			list.ActionBuilders.ItemConditionChanged += this.list_ActionBuilders_ItemConditionChanged;
			list.ActionBuilders.ItemActionChanged += this.list_ActionBuilders_ItemActionChanged;
			list.ActionBuilders.ReplacingPlaceholder += this.list_ReplacingPlaceholder;
			list.ActionBuilders.ListChanged += this.list_ActionBuilders_ListChanged;
			list.ActionBuilders.BeforeListChanged += this.list_ActionBuilders_BeforeListChanged;
			
			return info;
		}
		
		private void unhookList(ProjectActionList list)
		{
			list.NameChanged -= this.list_NameChanged;
			list.ActionBuilders.ItemIsSkippedChanged -= this.list_ActionBuilders_ItemIsSkippedChanged;
			list.ActionBuilders.ItemUseConditionChanged -= this.list_ActionBuilders_ItemUseConditionChanged;
			list.ActionBuilders.ItemConditionChanged -= this.list_ActionBuilders_ItemConditionChanged;
			list.ActionBuilders.ItemActionChanged -= this.list_ActionBuilders_ItemActionChanged;
			list.ActionBuilders.ReplacingPlaceholder -= this.list_ReplacingPlaceholder;
			list.ActionBuilders.ListChanged -= this.list_ActionBuilders_ListChanged;
			list.ActionBuilders.BeforeListChanged -= this.list_ActionBuilders_BeforeListChanged;
		}
		
		private void reset()
		{
			// A complex change to the project was made, so all the action journal information is now invalid.
			this.ClearJournal();
			
			// Rebuilding replaces every ActionListInfo with a fresh snapshot read from the
			// project's current state.
			this.hookLists();
			
			// Builder IDs are dropped along with the journal, and the next builder to be numbered
			// gets 1 again.
			this.mBuilderIdTable.Clear();
			this.mBuilderTable.Clear();
			this.mNextBuilderId = 0;
		}
		
		#endregion
		
		#region Internal
		
		/// <summary>
		/// Moves an existing ID from oldBuilder to newBuilder, so undo entries that saved the ID
		/// resolve to the builder now in the list. For example, if the old builder holds ID 3,
		/// afterwards 3 maps to newBuilder, newBuilder maps to 3, and the old builder has no entry.
		/// A builder that was never numbered is left alone, since no entry holds an ID for it.
		/// </summary>
		private void MarkBuilderReplaced(ActionBuilder oldBuilder, ActionBuilder newBuilder)
		{
			int id;
			if (this.mBuilderIdTable.TryGetValue(oldBuilder, out id))
			{
				this.mBuilderIdTable.Remove(oldBuilder);
				this.mBuilderIdTable[newBuilder] = id;
				
				this.mBuilderTable[id] = newBuilder;
			}
		}
		
		#endregion
		
		#region Private
		
		/// <summary>
		/// Returns the builder's ID and numbers the builder on first request. For example, on a
		/// fresh manager the first two distinct builders get 1 and 2, and asking again for the
		/// first returns 1 without using a new number.
		/// </summary>
		private int GetBuilderId(ActionBuilder builder)
		{
			int id;
			if (!this.mBuilderIdTable.TryGetValue(builder, out id))
			{
				// Assign an ID
				id = ++this.mNextBuilderId;
				this.mBuilderIdTable[builder] = id;
				this.mBuilderTable[id] = builder;
			}
			
			return id;
		}
		
		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException for an ID that is not in the table.
		/// </summary>
		private ActionBuilder GetBuilderById(int builderId)
		{
			return this.mBuilderTable[builderId];
		}
		
		#endregion
		
		#region Public

		/// <summary>
		/// Records the current state of an action before it is changed. Once the change is finished
		/// with FinishPreparedAction, the new state is recorded with the change in the undo history.
		/// </summary>
		/// <param name="list">The action list containing the action to be changed.</param>
		/// <param name="builder">The builder of the action to be changed.</param>
		public void PrepareAction(ProjectActionList list, ActionBuilder builder)
		{
			// Only one edit can be open at a time, because the fields below hold a single list, a
			// single index and a single before-image.
			if (this.mPreparedListInfo != null)
				throw new InvalidOperationException("Cannot prepare two actions at once.");

			// Relies on mActionLists being parallel to Project.ActionLists, so the project index
			// picks the matching snapshot. IndexOf returns -1 for a list or builder that is not
			// present, and the list indexers then throw.
			int listIndex = this.Project.ActionLists.IndexOf(list);
			this.mPreparedListInfo = this.mActionLists[listIndex];
			this.mPreparedBuilderIndex = list.ActionBuilders.IndexOf(builder);
			
			this.mPreparedActionInfo = this.mPreparedListInfo.Actions[this.mPreparedBuilderIndex];
			// Stores the before-image on the snapshot entry. list_ActionBuilders_ItemActionChanged
			// hands it to handleActionChanged, which records a change entry only while this is
			// non-null.
			this.mPreparedActionInfo.ActionXml = this.serializeAction(list.ActionBuilders, builder);
		}

		/// <summary>
		/// Finishes the prepared change by serializing the changed action, storing it
		/// with the pending change, and then sealing that change.
		/// </summary>
		public void FinishPreparedAction()
		{
			// Returns without effect when no edit is open.
			if (this.mPreparedListInfo != null && this.mPreparedBuilderIndex >= 0)
			{
				// The before-image is cleared first, so later ItemActionChanged events for this
				// builder create no change entries until the next PrepareAction.
				this.mPreparedActionInfo.ActionXml = null;
				
				// Only the entry at the current index is finished, and only when it is an
				// ActionChangedAction still waiting for its after-image. If the edit raised no
				// ItemActionChanged, or the entry was already sealed, nothing is serialized.
				if (this.CurrentActionIndex >= 0 && this.CurrentActionIndex < this.ActionJournal.Count)
				{
					ActionChangedAction action = this.ActionJournal[this.CurrentActionIndex] as ActionChangedAction;
					if (action != null && action.IsPending)
					{
						// The builder is read again by index, because a placeholder replacement
						// during the edit can leave a different builder object at that position
						// than the one passed to PrepareAction.
						byte[] newActionXml = this.serializeAction(this.mPreparedListInfo.ActionList.ActionBuilders, this.mPreparedListInfo.ActionList.ActionBuilders[this.mPreparedBuilderIndex]);
						
						action.Finish(newActionXml);
					}
				}
				
				this.mPreparedListInfo = null;
				this.mPreparedActionInfo = null;
				this.mPreparedBuilderIndex = -1;
			}
		}
		
		#endregion
		
		#region Overrides
		
		internal override void PrepareForSealing(MergableUndoAction action)
		{
			// If we have a pending action, finish it now. If we were actually doing
			// a drag-and-drop operation this would have been done when the drag ended,
			// but the action may have been sealed before that point (if something else
			// happened at the same time).
			ActionChangedAction caa = this.ActionJournal[this.CurrentActionIndex] as ActionChangedAction;
			// Uses the entry's own collection and index instead of the prepared fields, which may
			// already be cleared or may belong to a different edit.
			if (caa != null && caa.IsPending)
			{
				byte[] newActionXml = this.serializeAction(caa.ActionBuilders, caa.ActionBuilders[caa.ActionIndex]);
				caa.Finish(newActionXml);
			}
		}
		
		#endregion
		
		#region Serialization

		/// <summary>
		/// Serializes the builder's action, together with its description, use-condition flag and
		/// condition, into bytes with no XML declaration. ActionChangedAction.setValue reads these
		/// bytes back.
		/// </summary>
		private byte[] serializeAction(ActionBuilderCollection collection, ActionBuilder builder)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.OmitXmlDeclaration = true;
				using (XmlWriter writer = XmlWriter.Create(ms, settings))
				{
					ActionSerializationInfo info = new ActionSerializationInfo(builder.Description,
					                                                           collection.UseCondition(builder),
					                                                           collection.Condition(builder));
					UpdateProject.RawSerializer.Serialize(writer, builder.Action, "Action", info);
				}
				
				// ToArray runs after the writer's using block has disposed the writer, which
				// flushes its buffered output into the stream. Reading the stream inside that
				// block could return incomplete XML.
				return ms.ToArray();
			}
		}

		#endregion

		#region Event Handling
		
		private void Project_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			bool debuggingChanged, targetFrameworkChanged;
			// A null or empty property name is the INotifyPropertyChanged signal that any property
			// may have changed, so both cached values are compared directly.
			if (string.IsNullOrEmpty(e.PropertyName))
			{
				debuggingChanged = this.mEnableDynamicActionDebugging != this.Project.EnableDynamicActionDebugging;
				targetFrameworkChanged = this.mDynamicActionTargetFramework != this.Project.DynamicActionTargetFramework;
			}
			else if (e.PropertyName == "EnableDynamicActionDebugging")
			{
				debuggingChanged = true;
				targetFrameworkChanged = false;
			}
			else if (e.PropertyName == "DynamicActionTargetFramework")
			{
				debuggingChanged = false;
				targetFrameworkChanged = true;
			}
			else
			{
				debuggingChanged = false;
				targetFrameworkChanged = false;
			}
			
			// The cached value is compared again, so a notification that leaves the value as it
			// was records nothing. The cache is updated even while an action is executing, which
			// keeps it equal to the project. For example, with a cache of false and a project
			// value of true, the entry records false to true and the cache becomes true.
			if (debuggingChanged && this.mEnableDynamicActionDebugging != this.Project.EnableDynamicActionDebugging)
			{
				if (!this.IsExecutingAction)
					this.handleEnableDynamicActionDebuggingChanged();
				
				this.mEnableDynamicActionDebugging = this.Project.EnableDynamicActionDebugging;
			}
			
			if (targetFrameworkChanged && this.mDynamicActionTargetFramework != this.Project.DynamicActionTargetFramework)
			{
				if (!this.IsExecutingAction)
					this.handleDynamicActionTargetFramework();
				
				this.mDynamicActionTargetFramework = this.Project.DynamicActionTargetFramework;
			}
		}

		/// <summary>
		/// The old name comes from the snapshot because the list already holds the new one. A
		/// sender missing from the snapshot means the snapshot is out of step, so it is rebuilt
		/// unless an action is executing.
		/// </summary>
		private void list_NameChanged(object sender, EventArgs e)
		{
			ProjectActionList list = (ProjectActionList)sender;
			foreach (ActionListInfo info in this.mActionLists)
			{
				if (info.ActionList == list)
				{
					if (!this.IsExecutingAction)
						this.handleActionListNameChanged(list, info.Name);
					info.Name = list.Name;
					return;
				}
			}
			
			if (!this.IsExecutingAction)
				this.reset();
		}
		
		/// <summary>
		/// The three per-builder setting handlers follow the same pattern. The snapshot entry at
		/// the builder's current index supplies the old value, the collection supplies the new one,
		/// and the snapshot is updated afterwards. This relies on the snapshot order matching the
		/// collection order.
		/// </summary>
		private void list_ActionBuilders_ItemIsSkippedChanged(object sender, ListItemChangedEventArgs e)
		{
			ActionBuilderCollection builders = (ActionBuilderCollection)sender;
			ActionBuilder builder = (ActionBuilder)e.Item;
			foreach (ActionListInfo info in this.mActionLists)
			{
				if (info.ActionList.ActionBuilders == builders)
				{
					ActionInfo actionInfo = info.Actions[builders.IndexOf(builder)];
					
					if (!this.IsExecutingAction)
						this.handleBuilderIsSkippedChanged(builders, builder, actionInfo.IsSkipped);
					actionInfo.IsSkipped = builders.IsBuilderSkipped(builder);
					return;
				}
			}
			
			if (!this.IsExecutingAction)
				this.reset();
		}
		
		/// <summary>
		/// Same pattern as the skipped-flag handler, applied to the use-condition flag.
		/// </summary>
		private void list_ActionBuilders_ItemUseConditionChanged(object sender, ListItemChangedEventArgs e)
		{
			ActionBuilderCollection builders = (ActionBuilderCollection)sender;
			ActionBuilder builder = (ActionBuilder)e.Item;
			foreach (ActionListInfo info in this.mActionLists)
			{
				if (info.ActionList.ActionBuilders == builders)
				{
					ActionInfo actionInfo = info.Actions[builders.IndexOf(builder)];
					
					if (!this.IsExecutingAction)
						this.handleBuilderUseConditionChanged(builders, builder, actionInfo.UseCondition);
					actionInfo.UseCondition = builders.UseCondition(builder);
					return;
				}
			}
			
			if (!this.IsExecutingAction)
				this.reset();
		}
		
		/// <summary>
		/// Same pattern again, applied to the condition text.
		/// </summary>
		private void list_ActionBuilders_ItemConditionChanged(object sender, ListItemChangedEventArgs e)
		{
			ActionBuilderCollection builders = (ActionBuilderCollection)sender;
			ActionBuilder builder = (ActionBuilder)e.Item;
			foreach (ActionListInfo info in this.mActionLists)
			{
				if (info.ActionList.ActionBuilders == builders)
				{
					ActionInfo actionInfo = info.Actions[builders.IndexOf(builder)];
					
					if (!this.IsExecutingAction)
						this.handleBuilderConditionChanged(builders, builder, actionInfo.Condition);
					actionInfo.Condition = builders.Condition(builder);
					return;
				}
			}
			
			if (!this.IsExecutingAction)
				this.reset();
		}

		/// <summary>
		/// Only the description is refreshed in the snapshot. Whether an undo entry is made depends
		/// on the before-image stored by PrepareAction, as handleActionChanged checks.
		/// </summary>
		private void list_ActionBuilders_ItemActionChanged(object sender, ListItemChangedEventArgs e)
		{
			ActionBuilderCollection builders = (ActionBuilderCollection)sender;
			ActionBuilder builder = (ActionBuilder)e.Item;
			foreach (ActionListInfo info in this.mActionLists)
			{
				if (info.ActionList.ActionBuilders == builders)
				{
					int builderIndex = builders.IndexOf(builder);
					ActionInfo actionInfo = info.Actions[builderIndex];
					
					if (!this.IsExecutingAction)
						this.handleActionChanged(builders, info, builder, builderIndex, actionInfo.Description);
					actionInfo.Description = builder.Description;
					return;
				}
			}
			
			if (!this.IsExecutingAction)
				this.reset();
		}
		
		/// <summary>
		/// Swaps the snapshot's builder and remaps its ID without adding an undo entry, so the
		/// placeholder and its replacement count as the same action. Unlike the per-item handlers,
		/// an unknown collection resets here even while an action is executing.
		/// </summary>
		private void list_ReplacingPlaceholder(object sender, ReplacingPlaceholderEventArgs e)
		{
			ActionBuilderCollection builders = (ActionBuilderCollection)sender;
			ActionListInfo listInfo = this.findListInfo(builders);
			if (listInfo == null)
			{
				this.reset();
				return;
			}
			
			ActionInfo actionInfo = listInfo.Actions[e.Index];
			// Nothing needs remapping when the snapshot already holds the new builder.
			if (actionInfo.Builder != e.NewBuilder)
			{
				this.MarkBuilderReplaced(actionInfo.Builder, e.NewBuilder);
			
				listInfo.Actions[e.Index].ReplaceBuilder(e.NewBuilder);
			}
		}

		/// <summary>
		/// Sealing here, before the collection changes, closes the current entry while the
		/// positions it stores still match the list.
		/// </summary>
		private void list_ActionBuilders_BeforeListChanged(object sender, EventArgs e)
		{
			if (!this.IsExecutingAction)
				this.SealCurrentAction();
		}
		
		/// <summary>
		/// Keeps the snapshot's builder order in step with the collection for each change kind,
		/// then records the matching entry. A Reset notification, or a collection that no tracked
		/// list owns, rebuilds everything regardless of IsExecutingAction.
		/// </summary>
		private void list_ActionBuilders_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.Reset)
			{
				this.reset();
				return;
			}
			
			ActionBuilderCollection builders = (ActionBuilderCollection)sender;
			ActionListInfo listInfo = this.findListInfo(builders);
			if (listInfo == null)
			{
				this.reset();
				return;
			}
			
			if (e.ListChangedType == ListChangedType.ItemAdded)
			{
				ActionInfo actionInfo = new ActionInfo(builders, builders[e.NewIndex]);
				listInfo.Actions.Insert(e.NewIndex, actionInfo);
				if (!this.IsExecutingAction)
					this.handleActionAdded(builders, actionInfo, e.NewIndex);
			}
			else if (e.ListChangedType == ListChangedType.ItemDeleted)
			{
				// For ItemDeleted, NewIndex is the position that was removed. The snapshot entry
				// is taken before removal because it still holds the removed builder's skipped
				// flag, use-condition flag and condition, which the collection no longer reports.
				ActionInfo actionInfo = listInfo.Actions[e.NewIndex];
				listInfo.Actions.RemoveAt(e.NewIndex);
				if (!this.IsExecutingAction)
					this.handleActionRemoved(builders, actionInfo, e.NewIndex);
			}
			else if (e.ListChangedType == ListChangedType.ItemMoved)
			{
				// For example, a move from 1 to 3 in [A,B,C,D] removes B to give [A,C,D], then
				// inserts it at 3 to give [A,C,D,B].
				ActionInfo actionInfo = listInfo.Actions[e.OldIndex];
				listInfo.Actions.RemoveAt(e.OldIndex);
				listInfo.Actions.Insert(e.NewIndex, actionInfo);
				if (!this.IsExecutingAction)
					this.handleActionMoved(builders, e.OldIndex, e.NewIndex);
			}
			else if (e.ListChangedType == ListChangedType.ItemChanged)
			{
				ActionInfo oldActionInfo = listInfo.Actions[e.NewIndex];
				// An ItemChanged that keeps the same builder is left to the per-item events, which
				// say which setting changed. Only a different builder object at the index is
				// handled here.
				if (oldActionInfo.Builder != builders[e.NewIndex])
				{
					// If the action builder differs, the action was replaced.
				
					ActionInfo newActionInfo = new ActionInfo(builders, builders[e.NewIndex]);
					listInfo.Actions[e.NewIndex] = newActionInfo;
					if (!this.IsExecutingAction)
						this.handleActionReplaced(builders, oldActionInfo, newActionInfo, e.NewIndex);
				}
			}
		}

		/// <summary>
		/// Mirrors the project's list of action lists into mActionLists. It subscribes added and
		/// replacing lists and unsubscribes removed or replaced ones, so handlers here hear only
		/// from tracked lists.
		/// </summary>
		private void ActionLists_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.Reset)
			{
				this.reset();
				return;
			}
			
			if (e.ListChangedType == ListChangedType.ItemAdded)
			{
				this.mActionLists.Insert(
					e.NewIndex,
					this.hookList(this.Project.ActionLists[e.NewIndex]));
				if (!this.IsExecutingAction)
					this.handleActionListAdded(this.Project.ActionLists[e.NewIndex], e.NewIndex);
			}
			else if (e.ListChangedType == ListChangedType.ItemDeleted)
			{
				// The removed list is unsubscribed before the snapshot drops it. The list object
				// itself goes into the undo entry, so undo can reinsert that same object.
				ActionListInfo info = this.mActionLists[e.NewIndex];
				this.unhookList(info.ActionList);
				this.mActionLists.RemoveAt(e.NewIndex);
				if (!this.IsExecutingAction)
					this.handleActionListRemoved(info.ActionList, e.NewIndex);
			}
			else if (e.ListChangedType == ListChangedType.ItemMoved)
			{
				ActionListInfo info = this.mActionLists[e.OldIndex];
				this.mActionLists.RemoveAt(e.OldIndex);
				this.mActionLists.Insert(e.NewIndex, info);
				if (!this.IsExecutingAction)
					this.handleActionListMoved(e.OldIndex, e.NewIndex);
			}
			else if (e.ListChangedType == ListChangedType.ItemChanged)
			{
				ActionListInfo oldInfo = this.mActionLists[e.NewIndex];
				// Replacement is detected by reference, so an ItemChanged with the same list
				// object changes nothing here.
				if (oldInfo.ActionList != this.Project.ActionLists[e.NewIndex])
				{
					this.unhookList(oldInfo.ActionList);
					this.mActionLists.RemoveAt(e.NewIndex);
					this.mActionLists.Insert(e.NewIndex, this.hookList(this.Project.ActionLists[e.NewIndex]));
					
					if (!this.IsExecutingAction)
						this.handleActionListReplaced(oldInfo.ActionList, this.Project.ActionLists[e.NewIndex], e.NewIndex);
				}
			}
		}
		
		/// <summary>
		/// Linear search by reference on the builder collection. Null means no tracked list owns
		/// the collection, and every caller then resets.
		/// </summary>
		private ActionListInfo findListInfo(ActionBuilderCollection builders)
		{
			foreach (ActionListInfo info in this.mActionLists)
			{
				if (info.ActionList.ActionBuilders == builders)
					return info;
			}
			
			return null;
		}
		
		#endregion
		
		#region Undo Action Recording

		/// <summary>
		/// The cached field still holds the previous value here, because the caller updates it only
		/// after this returns.
		/// </summary>
		private void handleEnableDynamicActionDebuggingChanged()
		{
			this.AddUndoAction(new EnableDynamicActionDebuggingChangedAction(this.mEnableDynamicActionDebugging,
			                                                                 this.Project.EnableDynamicActionDebugging));
		}
		
		private void handleDynamicActionTargetFramework()
		{
			this.AddUndoAction(new DynamicActionTargetFrameworkChangedAction(this.mDynamicActionTargetFramework,
			                                                                 this.Project.DynamicActionTargetFramework));
		}
		
		private void handleActionListAdded(ProjectActionList list, int index)
		{
			this.AddUndoAction(new ActionListAddedAction(list, index));
		}
		
		private void handleActionListRemoved(ProjectActionList list, int index)
		{
			this.AddUndoAction(new ActionListRemovedAction(list, index));
		}
		
		private void handleActionListMoved(int oldIndex, int newIndex)
		{
			this.AddUndoAction(new ActionListMovedAction(oldIndex, newIndex));
		}
		
		private void handleActionListReplaced(ProjectActionList oldList, ProjectActionList newList, int index)
		{
			this.AddUndoAction(new ActionListReplacedAction(oldList, newList, index));
		}
		
		private void handleActionListNameChanged(ProjectActionList list, string oldName)
		{
			this.AddUndoAction(new ActionListNameChangedAction(list, oldName, list.Name));
		}
		
		/// <summary>
		/// The new value is read from the collection now, and the old one is the snapshot value
		/// passed in. The other two setting recorders work the same way.
		/// </summary>
		private void handleBuilderIsSkippedChanged(ActionBuilderCollection collection, ActionBuilder builder, bool oldIsSkipped)
		{
			this.AddUndoAction(new ActionBuilderIsSkippedChangedAction(
				collection,
				collection.IndexOf(builder),
				oldIsSkipped,
				collection.IsBuilderSkipped(builder)));
		}
		
		private void handleBuilderUseConditionChanged(ActionBuilderCollection collection, ActionBuilder builder, bool oldUseCondition)
		{
			this.AddUndoAction(new ActionBuilderUseConditionChangedAction(
				collection,
				collection.IndexOf(builder),
				oldUseCondition,
				collection.UseCondition(builder)));
		}
		
		private void handleBuilderConditionChanged(ActionBuilderCollection collection, ActionBuilder builder, string oldCondition)
		{
			this.AddUndoAction(new ActionBuilderConditionChangedAction(
				collection,
				collection.IndexOf(builder),
				oldCondition,
				collection.Condition(builder)));
		}

		/// <summary>
		/// The added builder is numbered through UndoActionInfo, so redo can find it even after its
		/// object has been replaced.
		/// </summary>
		private void handleActionAdded(ActionBuilderCollection builders, ActionInfo actionInfo, int index)
		{
			this.AddUndoAction(new ActionAddedAction(this, builders, actionInfo.Builder, index));
		}

		/// <summary>
		/// Uses the snapshot overload of UndoActionInfo, because the collection no longer holds the
		/// removed builder's settings.
		/// </summary>
		private void handleActionRemoved(ActionBuilderCollection builders, ActionInfo actionInfo, int index)
		{
			this.AddUndoAction(new ActionRemovedAction(this, actionInfo, builders, index));
		}

		private void handleActionMoved(ActionBuilderCollection builders, int oldIndex, int newIndex)
		{
			this.AddUndoAction(new ActionMovedAction(builders, oldIndex, newIndex));
		}

		private void handleActionReplaced(ActionBuilderCollection builders, ActionInfo oldInfo, ActionInfo newInfo, int index)
		{
			this.AddUndoAction(new ActionReplacedAction(this, builders, oldInfo.Builder, newInfo.Builder, index));
		}

		private void handleActionChanged(ActionBuilderCollection collection, ActionListInfo listInfo, ActionBuilder builder, int index, string oldDescription)
		{
			// If we don't have an actionXml recorded, we're replacing a placeholder that we
			// weren't expecting. So don't record it as a change-action; that's not right.
			if (listInfo.Actions[index].ActionXml != null)
				AddUndoAction(new ActionChangedAction(collection, builder, listInfo.Actions[index].ActionXml, oldDescription));
		}

		#endregion
		
		#region Undo Actions
		
		/// <summary>
		/// Base for entries that set a single value: undo writes the old value and redo the new one
		/// through SetValue. Merging keeps this entry's old value and takes the later entry's new
		/// value. For example, A to B followed by B to C merges into one entry that undoes to A and
		/// redoes to C.
		/// </summary>
		private abstract class PropertyChangedAction<T> : MergableUndoAction
		{
			T mOldValue;
			T mNewValue;
			
			protected abstract void SetValue(UpdateProject project, T value);
			
			protected PropertyChangedAction(T oldValue, T newValue)
			{
				this.mOldValue = oldValue;
				this.mNewValue = newValue;
			}
			
			protected virtual bool EnableMerging
			{
				get { return true; }
			}

			protected T NewValue
			{
				get { return this.mNewValue; }
				set { this.mNewValue = value; }
			}

			protected override bool CanMergeCore(UndoAction action)
			{
				// Merging requires the exact same runtime type, so two different subclasses over
				// the same T never merge. Subclasses narrow this further by target.
				return this.EnableMerging && action is PropertyChangedAction<T> && action.GetType() == this.GetType();
			}

			protected sealed override void MergeCore(UndoAction action)
			{
				PropertyChangedAction<T> pca = (PropertyChangedAction<T>)action;
				this.mNewValue = pca.mNewValue;
			}
			
			public sealed override void Undo(UpdateProject project)
			{
				this.SetValue(project, this.mOldValue);
			}
			
			public sealed override void Redo(UpdateProject project)
			{
				this.SetValue(project, this.mNewValue);
			}
		}
		
		/// <summary>
		/// Merging is turned off, so each toggle becomes its own entry.
		/// </summary>
		private class EnableDynamicActionDebuggingChangedAction : PropertyChangedAction<bool>
		{
			public EnableDynamicActionDebuggingChangedAction(bool oldValue, bool newValue)
				: base(oldValue, newValue)
			{}
			
			protected override bool EnableMerging
			{
				get { return false; }
			}

			protected override void SetValue(UpdateProject project, bool value)
			{
				project.EnableDynamicActionDebugging = value;
			}
		}
		
		/// <summary>
		/// Keeps the default merging, so consecutive framework changes collapse into one entry.
		/// </summary>
		private class DynamicActionTargetFrameworkChangedAction : PropertyChangedAction<TargetFramework>
		{
			public DynamicActionTargetFrameworkChangedAction(TargetFramework oldValue, TargetFramework newValue)
				: base(oldValue, newValue)
			{}

			protected override void SetValue(UpdateProject project, TargetFramework value)
			{
				project.DynamicActionTargetFramework = value;
			}
		}
		
		/// <summary>
		/// Undo removes the list at its index, and redo reinserts the same list object.
		/// </summary>
		private class ActionListAddedAction : MergableUndoAction
		{
			ProjectActionList mList;
			int mIndex;
			
			public ActionListAddedAction(ProjectActionList list, int index)
			{
				this.mList = list;
				this.mIndex = index;
			}

			public override void Undo(UpdateProject project)
			{
				project.ActionLists.RemoveAt(this.mIndex);
			}

			public override void Redo(UpdateProject project)
			{
				project.ActionLists.Insert(this.mIndex, this.mList);
			}

			/// <summary>
			/// A rename of the same list right after it was added is absorbed without keeping any
			/// data. Undo removes the list anyway, and redo reinserts the same object, which still
			/// carries its latest name.
			/// </summary>
			protected override bool CanMergeCore(UndoAction action)
			{
				ActionListNameChangedAction alnca = action as ActionListNameChangedAction;
				return alnca != null && alnca.List == this.mList;
			}

			protected override void MergeCore(UndoAction action)
			{
				// Do nothing
			}
		}
		
		/// <summary>
		/// Not mergable. Undo reinserts the same list object that was removed, at its old index.
		/// </summary>
		private class ActionListRemovedAction : UndoAction
		{
			ProjectActionList mList;
			int mIndex;
			
			public ActionListRemovedAction(ProjectActionList list, int index)
			{
				this.mList = list;
				this.mIndex = index;
			}

			public override void Undo(UpdateProject project)
			{
				project.ActionLists.Insert(this.mIndex, this.mList);
			}

			public override void Redo(UpdateProject project)
			{
				project.ActionLists.RemoveAt(this.mIndex);
			}
		}
		
		private class ActionListMovedAction : UndoAction
		{
			int mOldIndex;
			int mNewIndex;
			
			public ActionListMovedAction(int oldIndex, int newIndex)
			{
				this.mOldIndex = oldIndex;
				this.mNewIndex = newIndex;
			}

			/// <summary>
			/// Applies the move in reverse, from the new index back to the old one.
			/// </summary>
			public override void Undo(UpdateProject project)
			{
				project.MoveActionList(this.mNewIndex, this.mOldIndex);
			}

			public override void Redo(UpdateProject project)
			{
				project.MoveActionList(this.mOldIndex, this.mNewIndex);
			}
		}
		
		/// <summary>
		/// Keeps both list objects and swaps them at the index through the indexer.
		/// </summary>
		private class ActionListReplacedAction : UndoAction
		{
			ProjectActionList mOldList;
			ProjectActionList mNewList;
			int mIndex;
			
			public ActionListReplacedAction(ProjectActionList oldList, ProjectActionList newList, int index)
			{
				this.mOldList = oldList;
				this.mNewList = newList;
				this.mIndex = index;
			}

			public override void Undo(UpdateProject project)
			{
				project.ActionLists[this.mIndex] = this.mOldList;
			}

			public override void Redo(UpdateProject project)
			{
				project.ActionLists[this.mIndex] = this.mNewList;
			}
		}
		
		private class ActionListNameChangedAction : PropertyChangedAction<string>
		{
			ProjectActionList mList;
			
			public ActionListNameChangedAction(ProjectActionList list, string oldValue, string newValue)
				: base(oldValue, newValue)
			{
				this.mList = list;
			}
			
			/// <summary>
			/// Read by ActionListAddedAction to absorb a rename of the list it added.
			/// </summary>
			internal ProjectActionList List
			{
				get { return this.mList; }
			}

			protected override void SetValue(UpdateProject project, string value)
			{
				this.mList.Name = value;
			}

			/// <summary>
			/// Renames merge only when they target the same list object. The cast cannot fail,
			/// because the base check already requires the same type.
			/// </summary>
			protected override bool CanMergeCore(UndoAction action)
			{
				return base.CanMergeCore(action) && ((ActionListNameChangedAction)action).mList == this.mList;
			}
		}
		
		/// <summary>
		/// Stores the collection and index instead of the builder, and acts on whichever builder is
		/// at that index when applied, so it still works after the builder object there is swapped.
		/// Merging is turned off, so each toggle is a separate entry.
		/// </summary>
		private class ActionBuilderIsSkippedChangedAction : PropertyChangedAction<bool>
		{
			ActionBuilderCollection mCollection;
			int mBuilderIndex;
			
			public ActionBuilderIsSkippedChangedAction(ActionBuilderCollection collection, int builderIndex, bool oldValue, bool newValue)
				: base(oldValue, newValue)
			{
				this.mCollection = collection;
				this.mBuilderIndex = builderIndex;
			}
			
			protected override bool EnableMerging
			{
				get { return false; }
			}

			protected override void SetValue(UpdateProject project, bool value)
			{
				ActionBuilder builder = this.mCollection[this.mBuilderIndex];
				this.mCollection.SetIsBuilderSkipped(builder, value);
			}
		}

		/// <summary>
		/// Same shape as the skipped-flag entry, applied to the use-condition flag.
		/// </summary>
		private class ActionBuilderUseConditionChangedAction : PropertyChangedAction<bool>
		{
			ActionBuilderCollection mCollection;
			int mBuilderIndex;
			
			public ActionBuilderUseConditionChangedAction(ActionBuilderCollection collection, int builderIndex, bool oldValue, bool newValue)
				: base(oldValue, newValue)
			{
				this.mCollection = collection;
				this.mBuilderIndex = builderIndex;
			}
			
			protected override bool EnableMerging
			{
				get { return false; }
			}

			protected override void SetValue(UpdateProject project, bool value)
			{
				ActionBuilder builder = this.mCollection[this.mBuilderIndex];
				this.mCollection.SetUseCondition(builder, value);
			}
		}

		/// <summary>
		/// Condition edits merge only with edits to the same collection and index. A run of edits
		/// on one builder therefore collapses into one entry holding the first old condition and
		/// the last new one.
		/// </summary>
		private class ActionBuilderConditionChangedAction : PropertyChangedAction<string>
		{
			ActionBuilderCollection mCollection;
			int mBuilderIndex;
			
			public ActionBuilderConditionChangedAction(ActionBuilderCollection collection, int builderIndex, string oldValue, string newValue)
				: base(oldValue, newValue)
			{
				this.mCollection = collection;
				this.mBuilderIndex = builderIndex;
			}
			
			protected override void SetValue(UpdateProject project, string value)
			{
				ActionBuilder builder = this.mCollection[this.mBuilderIndex];
				this.mCollection.SetCondition(builder, value);
			}
			
			protected override bool CanMergeCore(UndoAction action)
			{
				if (base.CanMergeCore(action))
				{
					ActionBuilderConditionChangedAction ca = (ActionBuilderConditionChangedAction)action;
					return ca.mCollection == this.mCollection && ca.mBuilderIndex == this.mBuilderIndex;
				}
				else
					return false;
			}
		}

		/// <summary>
		/// Undo removes by index. Redo resolves the stored ID to the builder now standing for it,
		/// reinserts it, and then restores its settings, which the collection drops while the
		/// builder is out of the list.
		/// </summary>
		private class ActionAddedAction : UndoAction
		{
			ActionBuilderCollection mCollection;
			UndoActionInfo mActionInfo;
			int mIndex;
			
			public ActionAddedAction(ActionListsUndoManager manager, ActionBuilderCollection collection, ActionBuilder builder, int index)
			{
				this.mCollection = collection;
				// Captures the builder's ID and its current settings at the moment of the add.
				this.mActionInfo = new UndoActionInfo(manager, collection, builder);
				this.mIndex = index;
			}

			public override void Undo(UpdateProject project)
			{
				this.mCollection.RemoveAt(this.mIndex);
			}

			public override void Redo(UpdateProject project)
			{
				ActionBuilder builder = this.mActionInfo.GetBuilder(project);
				this.mCollection.Insert(this.mIndex, builder);
				this.mCollection.SetIsBuilderSkipped(builder, this.mActionInfo.IsSkipped);
				this.mCollection.SetUseCondition(builder, this.mActionInfo.UseCondition);
				this.mCollection.SetCondition(builder, this.mActionInfo.Condition);
			}
		}

		/// <summary>
		/// Mirror of ActionAddedAction: undo reinserts the builder and restores its settings, and
		/// redo removes it by index.
		/// </summary>
		private class ActionRemovedAction : UndoAction
		{
			ActionBuilderCollection mCollection;
			UndoActionInfo mActionInfo;
			int mIndex;
			
			/// <summary>
			/// The flags come from the snapshot: the collection has already dropped them for the
			/// removed builder.
			/// </summary>
			public ActionRemovedAction(ActionListsUndoManager manager, ActionInfo actionInfo, ActionBuilderCollection collection, int index)
			{
				this.mCollection = collection;
				this.mActionInfo = new UndoActionInfo(manager, actionInfo);
				this.mIndex = index;
			}
			
			public override void Undo(UpdateProject project)
			{
				ActionBuilder builder = this.mActionInfo.GetBuilder(project);
				this.mCollection.Insert(this.mIndex, builder);
				this.mCollection.SetIsBuilderSkipped(builder, this.mActionInfo.IsSkipped);
				this.mCollection.SetUseCondition(builder, this.mActionInfo.UseCondition);
				this.mCollection.SetCondition(builder, this.mActionInfo.Condition);
			}

			public override void Redo(UpdateProject project)
			{
				this.mCollection.RemoveAt(this.mIndex);
			}
		}
		
		private class ActionMovedAction : UndoAction
		{
			ActionBuilderCollection mCollection;
			int mOldIndex;
			int mNewIndex;
			
			public ActionMovedAction(ActionBuilderCollection collection, int oldIndex, int newIndex)
			{
				this.mCollection = collection;
				this.mOldIndex = oldIndex;
				this.mNewIndex = newIndex;
			}

			/// <summary>
			/// Moves from the new index back to the old one.
			/// </summary>
			public override void Undo(UpdateProject project)
			{
				this.mCollection.Move(this.mNewIndex, this.mOldIndex);
			}

			public override void Redo(UpdateProject project)
			{
				this.mCollection.Move(this.mOldIndex, this.mNewIndex);
			}
		}
		
		/// <summary>
		/// Both builders are stored as IDs, so each direction finds whichever object currently
		/// stands for that builder.
		/// </summary>
		private class ActionReplacedAction : UndoAction
		{
			ActionBuilderCollection mCollection;
			UndoActionInfo mOldActionInfo;
			UndoActionInfo mNewActionInfo;
			int mIndex;
			
			public ActionReplacedAction(ActionListsUndoManager manager, ActionBuilderCollection collection, ActionBuilder oldBuilder, ActionBuilder newBuilder, int index)
			{
				this.mCollection = collection;
				this.mOldActionInfo = new UndoActionInfo(manager, collection, oldBuilder);
				this.mNewActionInfo = new UndoActionInfo(manager, collection, newBuilder);
				this.mIndex = index;
			}
			
			public override void Undo(UpdateProject project)
			{
				replace(project, this.mOldActionInfo);
			}
			
			public override void Redo(UpdateProject project)
			{
				replace(project, this.mNewActionInfo);
			}
			
			/// <summary>
			/// The builder is put in place first and its settings are set afterwards, since the
			/// collection looks the settings up per builder.
			/// </summary>
			private void replace(UpdateProject project, UndoActionInfo actionInfo)
			{
				ActionBuilder builder = actionInfo.GetBuilder(project);
				this.mCollection[this.mIndex] = builder;
				this.mCollection.SetIsBuilderSkipped(builder, actionInfo.IsSkipped);
				this.mCollection.SetUseCondition(builder, actionInfo.UseCondition);
				this.mCollection.SetCondition(builder, actionInfo.Condition);
			}
		}

		/// <summary>
		/// Holds the serialized before and after images of one action, with a description for each.
		/// It is created pending, with only the before-image, and reads the new description from
		/// the builder at creation. Finish stores the after-image and seals the entry.
		/// </summary>
		private class ActionChangedAction : MergableUndoAction
		{
			ActionBuilderCollection mCollection;
			int mIndex;
			byte[] mOldActionXml;
			byte[] mNewActionXml;
			string mOldDescription;
			string mNewDescription;

			public ActionChangedAction(ActionBuilderCollection collection, ActionBuilder builder, byte[] oldActionXml, string oldDescription)
			{
				this.mCollection = collection;
				this.mIndex = collection.IndexOf(builder);
				this.mOldActionXml = oldActionXml;
				this.mOldDescription = oldDescription;
				this.mNewDescription = builder.Description;
			}

			public bool IsPending
			{
				// Pending means the after-image is missing. FinishPreparedAction and
				// PrepareForSealing check this before finishing the entry.
				get { return this.mNewActionXml == null; }
			}
			
			public ActionBuilderCollection ActionBuilders
			{
				get { return this.mCollection; }
			}
			
			public int ActionIndex
			{
				get { return this.mIndex; }
			}

			public void Finish(byte[] finalValue)
			{
				this.mNewActionXml = finalValue;
				this.Seal();
			}

			/// <summary>
			/// Changes to the same collection and index merge. The first old image and description
			/// stay, and the later new ones replace this entry's.
			/// </summary>
			protected override bool CanMergeCore(UndoAction action)
			{
				ActionChangedAction a = action as ActionChangedAction;
				return a != null && a.mCollection == this.mCollection && a.mIndex == this.mIndex;
			}

			protected sealed override void MergeCore(UndoAction action)
			{
				ActionChangedAction a = (ActionChangedAction)action;
				this.mNewActionXml = a.mNewActionXml;
				this.mNewDescription = a.mNewDescription;
			}

			public sealed override void Undo(UpdateProject project)
			{
				this.setValue(project, this.mOldActionXml, this.mOldDescription);
			}
			
			public sealed override void Redo(UpdateProject project)
			{
				this.setValue(project, this.mNewActionXml, this.mNewDescription);
			}
			
			/// <summary>
			/// Rebuilds a builder from an XML image and swaps it in at the stored index. The
			/// skipped flag, use-condition flag and condition are carried over from the builder
			/// being replaced, because the settings read along with the image are discarded.
			/// </summary>
			private void setValue(UpdateProject project, byte[] actionXml, string description)
			{
				using (MemoryStream ms = new MemoryStream(actionXml))
				{
					using (XmlReader reader = XmlReader.Create(ms))
					{
						UpdateAction action;
						ActionBuilder builder;
						try
						{
							// Moves the reader onto the first node, which is the root element
							// written by serializeAction with no declaration before it.
							reader.Read();
							ActionSerializationInfo info;
							action = UpdateProject.RawSerializer.Deserialize(reader, out info);
							builder = UpdateActionInfo.CreateBuilderForAction(action, project, description);
						}
						catch (Exception ex)
						{
							// Any failure to rebuild the action leads here. The stream is rewound
							// because the first reader consumed part of it, then the same bytes
							// are read as a placeholder marked CreationFailed with the exception's
							// description, so the list still gets an entry.
							ms.Seek(0, SeekOrigin.Begin);
							using (XmlReader retryReader = XmlReader.Create(ms))
							{
								retryReader.Read();
								ActionSerializationInfo info;
								PlaceholderAction placeholder = (PlaceholderAction)UpdateProject.RawSerializer.DeserializeAsPlaceholder(retryReader, out info);
								placeholder.SetReason(PlaceholderReason.CreationFailed, PlaceholderAction.GetReasonDescription(PlaceholderReason.CreationFailed, ex));
								builder = UpdateActionInfo.CreateBuilderForAction(placeholder, project, description);
							}
						}
						
						// If CreateBuilderForAction returns null, the list is left unchanged.
						if (builder != null)
						{
							ActionBuilder oldBuilder = this.mCollection[this.mIndex];
							bool isSkipped = this.mCollection.IsBuilderSkipped(oldBuilder);
							bool useCondition = this.mCollection.UseCondition(oldBuilder);
							string condition = this.mCollection.Condition(oldBuilder);
							
							this.mCollection[this.mIndex] = builder;
							this.mCollection.SetIsBuilderSkipped(builder, isSkipped);
							this.mCollection.SetUseCondition(builder, useCondition);
							this.mCollection.SetCondition(builder, condition);
							
							// Remapping the ID lets earlier entries that numbered the old builder,
							// such as an add or a remove, find the new one. It goes through the
							// project's ActionsUndoManager because this nested entry holds no
							// manager reference.
							project.ActionsUndoManager.MarkBuilderReplaced(oldBuilder, builder);
						}
					}
				}
			}
		}

		#endregion
		
		#region Structures
		
		/// <summary>
		/// Snapshot of one list: the list object, the name last seen, and one ActionInfo per
		/// builder in collection order.
		/// </summary>
		private class ActionListInfo
		{
			private ProjectActionList mActionList;
			private List<ActionInfo> mActionBuilders;
			private string mName;

			/// <summary>
			/// Initializes a new instance of the ActionListInfo class.
			/// </summary>
			public ActionListInfo(ProjectActionList actionList)
			{
				this.mActionList = actionList;
				this.mActionBuilders = new List<ActionInfo>();
				this.mName = this.mActionList.Name;
				foreach (ActionBuilder builder in this.mActionList.ActionBuilders)
					this.mActionBuilders.Add(new ActionInfo(this.mActionList.ActionBuilders, builder));
			}
			
			public ProjectActionList ActionList
			{
				get { return this.mActionList; }
			}

			public List<ActionInfo> Actions
			{
				get { return this.mActionBuilders; }
			}

			public string Name
			{
				get { return this.mName; }
				set { this.mName = value; }
			}
		}
		
		/// <summary>
		/// Snapshot of one builder's settings, used as the old value when a change event arrives.
		/// ActionXml holds the before-image set by PrepareAction and cleared by
		/// FinishPreparedAction, and is null otherwise.
		/// </summary>
		private class ActionInfo
		{
			private ActionBuilder mBuilder;
			private bool mIsSkipped;
			private bool mUseCondition;
			private string mCondition;
			private string mDescription;
			private byte[] mActionXml;

			public ActionInfo(ActionBuilderCollection collection, ActionBuilder builder)
			{
				this.mBuilder = builder;
				this.mIsSkipped = collection.IsBuilderSkipped(builder);
				this.mUseCondition = collection.UseCondition(builder);
				this.mCondition = collection.Condition(builder);
				this.mDescription = builder.Description;
			}

			public ActionBuilder Builder
			{
				get { return this.mBuilder; }
			}
			
			public bool IsSkipped
			{
				get { return this.mIsSkipped; }
				set { this.mIsSkipped = value; }
			}
			
			public bool UseCondition
			{
				get { return this.mUseCondition; }
				set { this.mUseCondition = value; }
			}
			
			public string Condition
			{
				get { return this.mCondition; }
				set { this.mCondition = value; }
			}
			
			public string Description
			{
				get { return this.mDescription; }
				set { this.mDescription = value; }
			}
			
			public byte[] ActionXml
			{
				get { return this.mActionXml; }
				set { this.mActionXml = value; }
			}
			
			/// <summary>
			/// Keeps the recorded settings when a placeholder is swapped for its replacement.
			/// </summary>
			internal void ReplaceBuilder(ActionBuilder newBuilder)
			{
				this.mBuilder = newBuilder;
			}
		}
		
		/// <summary>
		/// Stores a builder ID instead of a reference, plus the settings to restore. The first
		/// constructor reads the settings from the live collection. The second reads them from a
		/// snapshot, for builders the collection has already dropped.
		/// </summary>
		private class UndoActionInfo
		{
			private int mBuilderId;
			private bool mIsSkipped;
			private bool mUseCondition;
			private string mCondition;
			private string mDescription;
			
			public UndoActionInfo(ActionListsUndoManager manager, ActionBuilderCollection collection, ActionBuilder builder)
			{
				this.mBuilderId = manager.GetBuilderId(builder);
				this.mIsSkipped = collection.IsBuilderSkipped(builder);
				this.mUseCondition = collection.UseCondition(builder);
				this.mCondition = collection.Condition(builder);
				this.mDescription = builder.Description;
			}

			public UndoActionInfo(ActionListsUndoManager manager, ActionInfo actionInfo)
			{
				this.mBuilderId = manager.GetBuilderId(actionInfo.Builder);
				this.mIsSkipped = actionInfo.IsSkipped;
				this.mUseCondition = actionInfo.UseCondition;
				this.mCondition = actionInfo.Condition;
				this.mDescription = actionInfo.Description;
			}

			public bool IsSkipped
			{
				get { return this.mIsSkipped; }
				set { this.mIsSkipped = value; }
			}
			
			public bool UseCondition
			{
				get { return this.mUseCondition; }
				set { this.mUseCondition = value; }
			}
			
			public string Condition
			{
				get { return this.mCondition; }
				set { this.mCondition = value; }
			}
			
			public string Description
			{
				get { return this.mDescription; }
				set { this.mDescription = value; }
			}

			/// <summary>
			/// Resolves the ID through the project's ActionsUndoManager, so it returns the builder
			/// most recently mapped to that ID by MarkBuilderReplaced.
			/// </summary>
			public ActionBuilder GetBuilder(UpdateProject project)
			{
				return project.ActionsUndoManager.GetBuilderById(this.mBuilderId);
			}
		}
		
		#endregion
	}
}
