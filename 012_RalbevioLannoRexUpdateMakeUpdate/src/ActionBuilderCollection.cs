/*
 * Keeps an ordered list of action builders, per-builder side data (skip flag, use-condition flag,
 * condition text) and a dirty flag, and re-raises the builders' own events as collection events.
 * Every insert, replace, remove and clear raises BeforeListChanged first and then hooks or unhooks
 * the six item events. A replace moves the side data to the new builder. List change notifications
 * mark the collection dirty, and after a delete or reset they drop side data for builders no
 * longer in the list. Move turns a remove plus an insert into one ItemMoved notification.
 * TryReplacePlaceholderAt and UpdateAction rebuild a builder through the serializers and need the
 * project and both serializers to be set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "This inheritance is required because it inherits the semantics of its base")]
    internal class ActionBuilderCollection : BindingList<ActionBuilder>
    {
        /// <summary>
        /// Set by OnListChanged for adds, moves, changes, deletes and resets, and by
        /// item_ActionChanged. It is cleared only by MarkClean. TryReplacePlaceholderAt saves and
        /// restores it around its replace.
        /// </summary>
        private bool mIsDirty;

        /// <summary>
        /// If this or either serializer is null, TryReplacePlaceholderAt and UpdateAction throw
        /// InvalidOperationException before reading the list.
        /// </summary>
        private UpdateProject mProject;
        private ActionSerializer mSerializer;
        /// <summary>
        /// Used in place of mSerializer when the stored XML's first node has no namespace.
        /// </summary>
        private ActionSerializer mRawSerializer;

        /// <summary>
        /// Keyed by builder instance. GetBuilderInfo adds entries lazily, so even reading a flag
        /// creates one. trimExtraBuilderInfos removes entries for builders that have left the list.
        /// </summary>
        private Dictionary<ActionBuilder, ExtraBuilderInfo> mExtraBuilderInfos;

        /// <summary>
        /// True only inside Move. While it is set, OnListChanged skips both the trim and the base
        /// notification.
        /// </summary>
        private bool mIsMoving;

        public ActionBuilderCollection(UpdateProject project, ActionSerializer serializer, ActionSerializer rawSerializer)
        {
            mProject = project;
            mSerializer = serializer;
            mRawSerializer = rawSerializer;
            mExtraBuilderInfos = new Dictionary<ActionBuilder, ExtraBuilderInfo>();
        }

        public UpdateProject Project
        {
            get { return mProject; }
        }

        internal bool IsDirty
        {
            get { return mIsDirty; }
        }

        internal void MarkClean()
        {
            mIsDirty = false;
        }

        /// <summary>
        /// Creates missing entries with IsSkipped false, UseCondition false and Condition empty, so
        /// an unknown builder reads as not skipped, unconditioned and with an empty condition. An
        /// entry for a builder outside the list is dropped at the next delete or reset.
        /// </summary>
        private ExtraBuilderInfo GetBuilderInfo(ActionBuilder builder)
        {
            ExtraBuilderInfo info;
            if (!mExtraBuilderInfos.TryGetValue(builder, out info))
            {
                info = new ExtraBuilderInfo();
                info.Condition = string.Empty;
                mExtraBuilderInfos.Add(builder, info);
            }
            return info;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This method is called by Microsoft code")]
        public bool IsBuilderSkipped(ActionBuilder builder)
        {
            return GetBuilderInfo(builder).IsSkipped;
        }

        public void SetIsBuilderSkipped(ActionBuilder builder, bool isSkipped)
        {
            SetIsBuilderSkipped(builder, isSkipped, false);
        }

        /// <summary>
        /// The value is stored and the event raised only when it differs from the current value.
        /// Passing skipListChanged as true stores the value without raising ItemIsSkippedChanged.
        /// </summary>
        internal void SetIsBuilderSkipped(ActionBuilder builder, bool isSkipped, bool skipListChanged)
        {
            if (IsBuilderSkipped(builder) != isSkipped)
            {
                GetBuilderInfo(builder).IsSkipped = isSkipped;
                if (!skipListChanged)
                    OnItemIsSkippedChanged(new ListItemChangedEventArgs(builder));
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This method is called by Microsoft code")]
        public bool UseCondition(ActionBuilder builder)
        {
            return GetBuilderInfo(builder).UseCondition;
        }

        public void SetUseCondition(ActionBuilder builder, bool useCondition)
        {
            SetUseCondition(builder, useCondition, false);
        }

        /// <summary>
        /// Same rule as SetIsBuilderSkipped: no change means no event, and skipListChanged
        /// suppresses ItemUseConditionChanged.
        /// </summary>
        internal void SetUseCondition(ActionBuilder builder, bool useCondition, bool skipListChanged)
        {
            if (UseCondition(builder) != useCondition)
            {
                GetBuilderInfo(builder).UseCondition = useCondition;
                if (!skipListChanged)
                    OnItemUseConditionChanged(new ListItemChangedEventArgs(builder));
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This method is called by Microsoft code")]
        public string Condition(ActionBuilder builder)
        {
            return GetBuilderInfo(builder).Condition;
        }

        public void SetCondition(ActionBuilder builder, string condition)
        {
            SetCondition(builder, condition, false);
        }

        /// <summary>
        /// Uses string value equality against the stored value, whose default is empty. Setting
        /// null therefore counts as a change and raises ItemConditionChanged unless skipListChanged
        /// is true.
        /// </summary>
        internal void SetCondition(ActionBuilder builder, string condition, bool skipListChanged)
        {
            if (Condition(builder) != condition)
            {
                GetBuilderInfo(builder).Condition = condition;
                if (!skipListChanged)
                    OnItemConditionChanged(new ListItemChangedEventArgs(builder));
            }
        }

        /// <summary>
        /// Returns false at once when the item at the index is not a PlaceholderActionBuilder. For
        /// a placeholder, it rebuilds the original action from its stored XML and, on success,
        /// swaps in a new builder through SetItem, which also carries the side data over. If either
        /// step fails, the reason is recorded on the placeholder and false is returned.
        /// </summary>
        public bool TryReplacePlaceholderAt(int index)
        {
            if (mProject == null || mSerializer == null || mRawSerializer == null)
                throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotDeserializeInTemporaryBuilderCollection);

            PlaceholderActionBuilder builder = this[index] as PlaceholderActionBuilder;
            if (builder != null)
            {
                PlaceholderReason reason;
                Exception exception;

                UpdateAction createdAction;
                using (System.IO.StringReader reader = new System.IO.StringReader(builder.Action.OriginalActionContent))
                using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(reader))
                {
                    // read past the XML declaration
                    xmlReader.Read();

                    // choose the serializer to match the
                    // namespace of the file
                    if (string.IsNullOrEmpty(xmlReader.NamespaceURI))
                        createdAction = builder.TryCreateOriginalAction(mRawSerializer, out reason, out exception);
                    else
                        createdAction = builder.TryCreateOriginalAction(mSerializer, out reason, out exception);
                }

                // A null result leaves reason and exception as TryCreateOriginalAction set them.
                // They are recorded on the placeholder after this block.
                if (createdAction != null)
                {
                    ActionBuilder predictedNewBuilder = null;
                    try
                    {
                        // An exception thrown while building is turned into
                        // PlaceholderReason.Exception, so the placeholder keeps the error instead
                        // of the call throwing.
                        predictedNewBuilder = UpdateActionInfo.CreateBuilderForAction(createdAction, mProject, builder.Description);
                    }
                    catch (Exception ex)
                    {
                        reason = PlaceholderReason.Exception;
                        exception = ex;
                    }

                    if (predictedNewBuilder != null)
                    {
                        // SetItem raises an ItemChanged notification, and OnListChanged marks the
                        // collection dirty for it. Restoring the saved value afterwards means
                        // swapping a placeholder for its real builder does not by itself make the
                        // collection dirty.
                        bool isDirty = mIsDirty;

                        // Raised before SetItem, so handlers run while the placeholder is still at
                        // the index and receive the builder that will replace it.
                        OnReplacingPlaceholder(new ReplacingPlaceholderEventArgs(index, predictedNewBuilder));
                        SetItem(index, predictedNewBuilder);

                        mIsDirty = isDirty;
                        return true;
                    }
                }

                // Reached when the action could not be recreated or no builder could be made for
                // it.
                builder.Action.SetReason(reason, PlaceholderAction.GetReasonDescription(reason, exception));
            }
            return false;
        }

        /// <summary>
        /// Converts the builder at the index into one for newActionType. It writes the current
        /// action, description and condition settings into an in-memory XML document targeted at
        /// the new type, reads that document back as a new action, and replaces the item with a
        /// builder for it.
        /// </summary>
        internal void UpdateAction(int index, Type newActionType)
        {
            if (mProject == null || mSerializer == null || mRawSerializer == null)
                throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotDeserializeInTemporaryBuilderCollection);

            ActionBuilder oldBuilder = this[index];
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                // UseCondition and Condition create a side-data entry for the old builder if none
                // exists. SetItem then always finds an entry to move, so the skip flag carries
                // over as well.
                ActionSerializationInfo info = new ActionSerializationInfo(oldBuilder.Description, UseCondition(oldBuilder), Condition(oldBuilder));
                using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(stream, ActionSerializer.CreateWriterSettings()))
                {
                    mSerializer.Serialize(writer, oldBuilder.Action, "Action", info, newActionType);
                }

                // The writer leaves the stream position at the end, so it must be rewound before
                // the reader can see the document.
                stream.Seek(0, System.IO.SeekOrigin.Begin);

                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream))
                {
                    // read past the XML declaration
                    while (reader.NodeType != System.Xml.XmlNodeType.Element)
                        reader.Read();

                    // The reader is positioned on the root element here, which is where
                    // Deserialize starts reading.
                    ActionBuilder builder = UpdateActionInfo.CreateBuilderForAction(mSerializer.Deserialize(reader), mProject, info.Description);
                    SetItem(index, builder);
                    SetUseCondition(builder, info.UseCondition);
                    SetCondition(builder, info.Condition);
                }
            }
        }

        /// <summary>
        /// The removed builder's events are unhooked so it no longer reaches this collection. Its
        /// side data stays until the ItemDeleted notification triggers a trim.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            OnBeforeListChanged(EventArgs.Empty);
            unhookItemEvents(this[index]);
            base.RemoveItem(index);
        }

        /// <summary>
        /// The base clear raises a Reset notification, and the resulting trim empties the side-data
        /// dictionary.
        /// </summary>
        protected override void ClearItems()
        {
            OnBeforeListChanged(EventArgs.Empty);
            foreach (ActionBuilder item in this)
                unhookItemEvents(item);
            base.ClearItems();
        }

        /// <summary>
        /// A null item is rejected before BeforeListChanged fires, so listeners never see an insert
        /// that does not happen.
        /// </summary>
        protected override void InsertItem(int index, ActionBuilder item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            OnBeforeListChanged(EventArgs.Empty);
            hookItemEvents(item);
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Moves the old builder's entry to the new builder, overwriting any entry the new builder
        /// already had. If the old builder had no entry, the new builder keeps whatever entry it
        /// had.
        /// </summary>
        protected override void SetItem(int index, ActionBuilder item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            OnBeforeListChanged(EventArgs.Empty);

            ActionBuilder oldItem = this[index];

            unhookItemEvents(oldItem);
            hookItemEvents(item);

            ExtraBuilderInfo info;
            if (mExtraBuilderInfos.TryGetValue(oldItem, out info))
            {
                mExtraBuilderInfos.Remove(oldItem);
                mExtraBuilderInfos[item] = info;
            }

            base.SetItem(index, item);
        }

        /// <summary>
        /// Must subscribe to exactly the events unhookItemEvents removes; otherwise removed
        /// builders would keep firing into this collection.
        /// </summary>
        private void hookItemEvents(ActionBuilder item)
        {
            item.IsValidChanged += item_IsValidChanged;
            item.ValidationErrorsChanged += item_ValidationErrorsChanged;
            item.DisplayTextChanged += item_DisplayTextChanged;
            item.ImageChanged += item_ImageChanged;
            item.DescriptionChanged += item_DescriptionChanged;
            item.ActionChanged += item_ActionChanged;
        }

        private void unhookItemEvents(ActionBuilder item)
        {
            item.IsValidChanged -= item_IsValidChanged;
            item.ValidationErrorsChanged -= item_ValidationErrorsChanged;
            item.DisplayTextChanged -= item_DisplayTextChanged;
            item.ImageChanged -= item_ImageChanged;
            item.DescriptionChanged -= item_DescriptionChanged;
            item.ActionChanged -= item_ActionChanged;
        }

        /// <summary>
        /// Notification types other than those listed leave the dirty flag alone. While a move is
        /// in progress, listeners do not see the intermediate delete and add.
        /// </summary>
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                case ListChangedType.ItemMoved:
                case ListChangedType.ItemChanged:
                    mIsDirty = true;
                    break;

                case ListChangedType.Reset:
                case ListChangedType.ItemDeleted:
                    mIsDirty = true;
                    if (!mIsMoving)
                        trimExtraBuilderInfos();
                    break;
            }

            if (!mIsMoving)
                base.OnListChanged(e);
        }

        /// <summary>
        /// Index 0 is rejected as either source or target. newIndex is applied after the removal:
        /// for example, Move(3, 1) removes the item at 3, inserts it at 1, and raises ItemMoved
        /// with new index 1 and old index 3. BeforeListChanged still fires for both the remove and
        /// the insert.
        /// </summary>
        internal void Move(int oldIndex, int newIndex)
        {
            if (newIndex == 0 || oldIndex == 0)
            {
                // should be impossible, and if it's possible the actions need to be serialized differently to guarantee that the original action list class is used for the primary action list

                throw new ArgumentException("Cannot move or replace the primary action list.");
            }

            ActionBuilder builder = this[oldIndex];
            try
            {
                mIsMoving = true;

                // With mIsMoving set, the remove and insert below still mark dirty but neither trim
                // extra info nor raise ListChanged; the single ItemMoved is raised after.
                RemoveAt(oldIndex);

                // Reinserting at oldIndex on failure keeps the builder in the list; the builder's
                // extra info survives because no trim runs while the move is in progress.
                try
                {
                    Insert(newIndex, builder);
                }
                catch
                {
                    // On failure the builder goes back to oldIndex and the exception is rethrown,
                    // so no ItemMoved is raised.
                    Insert(oldIndex, builder);
                    throw;
                }
            }
            finally
            {
                mIsMoving = false;
            }

            // Raised after mIsMoving is cleared, so this notification marks the collection dirty
            // and reaches the base listeners.
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, newIndex, oldIndex));
        }

        /// <summary>
        /// Both IsValidChanged and ValidationErrorsChanged map to ItemValidationStateChanged, with
        /// the sending builder passed in the event args.
        /// </summary>
        private void item_IsValidChanged(object sender, EventArgs e)
        {
            OnItemValidationStateChanged(new ListItemChangedEventArgs(sender));
        }

        private void item_ValidationErrorsChanged(object sender, EventArgs e)
        {
            OnItemValidationStateChanged(new ListItemChangedEventArgs(sender));
        }

        private void item_DisplayTextChanged(object sender, EventArgs e)
        {
            OnItemDisplayTextChanged(new ListItemChangedEventArgs(sender));
        }

        private void item_ImageChanged(object sender, EventArgs e)
        {
            OnItemImageChanged(new ListItemChangedEventArgs(sender));
        }

        private void item_DescriptionChanged(object sender, EventArgs e)
        {
            OnItemDescriptionChanged(new ListItemChangedEventArgs(sender));
        }

        /// <summary>
        /// Of the relayed item events, only an action change marks the collection dirty.
        /// </summary>
        private void item_ActionChanged(object sender, EventArgs e)
        {
            mIsDirty = true;
            OnItemActionChanged(new ListItemChangedEventArgs(sender));
        }

        /// <summary>
        /// Rebuilds the dictionary from the builders currently in the list, walking the whole list
        /// once on each delete or reset.
        /// </summary>
        private void trimExtraBuilderInfos()
        {
            // remove any infos for builders that don't exist in the builder collection

            Dictionary<ActionBuilder, ExtraBuilderInfo> newInfos = new Dictionary<ActionBuilder, ExtraBuilderInfo>();
            foreach (ActionBuilder builder in this)
            {
                ExtraBuilderInfo info;
                if (mExtraBuilderInfos.TryGetValue(builder, out info))
                    newInfos.Add(builder, info);
            }

            mExtraBuilderInfos = newInfos;
        }

        /// <summary>
        /// Holds a builder's side data. Its instances live only in mExtraBuilderInfos.
        /// </summary>
        private class ExtraBuilderInfo
        {
            public bool IsSkipped;
            public bool UseCondition;
            public string Condition;
        }

        /// <summary>
        /// NonSerialized on the backing fields keeps subscribers out of any serialization of the
        /// collection.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ListItemChangedEventArgs> ItemIsSkippedChanged;
        [field: NonSerialized]
        public event EventHandler<ListItemChangedEventArgs> ItemUseConditionChanged;
        [field: NonSerialized]
        public event EventHandler<ListItemChangedEventArgs> ItemConditionChanged;
        [field: NonSerialized]
        public event EventHandler<ListItemChangedEventArgs> ItemValidationStateChanged;
        [field: NonSerialized]
        public event EventHandler<ListItemChangedEventArgs> ItemDisplayTextChanged;
        [field: NonSerialized]
        public event EventHandler<ListItemChangedEventArgs> ItemImageChanged;
        [field: NonSerialized]
        public event EventHandler<ListItemChangedEventArgs> ItemDescriptionChanged;
        [field: NonSerialized]
        public event EventHandler<ListItemChangedEventArgs> ItemActionChanged;
        [field: NonSerialized]
        internal event EventHandler<ReplacingPlaceholderEventArgs> ReplacingPlaceholder;
        [field: NonSerialized]
        internal event EventHandler BeforeListChanged;

        /// <summary>
        /// Copies the handler to a local before the null check, so an unsubscribe between the check
        /// and the call cannot cause a null invocation. The other raise helpers follow the same
        /// pattern.
        /// </summary>
        protected virtual void OnItemValidationStateChanged(ListItemChangedEventArgs e)
        {
            EventHandler<ListItemChangedEventArgs> eh = ItemValidationStateChanged;
            if (eh != null)
                eh(this, e);
        }

        protected virtual void OnItemIsSkippedChanged(ListItemChangedEventArgs e)
        {
            EventHandler<ListItemChangedEventArgs> eh = ItemIsSkippedChanged;
            if (eh != null)
                eh(this, e);
        }

        protected virtual void OnItemUseConditionChanged(ListItemChangedEventArgs e)
        {
            EventHandler<ListItemChangedEventArgs> eh = ItemUseConditionChanged;
            if (eh != null)
                eh(this, e);
        }

        protected virtual void OnItemConditionChanged(ListItemChangedEventArgs e)
        {
            EventHandler<ListItemChangedEventArgs> eh = ItemConditionChanged;
            if (eh != null)
                eh(this, e);
        }

        protected virtual void OnItemDisplayTextChanged(ListItemChangedEventArgs e)
        {
            EventHandler<ListItemChangedEventArgs> eh = ItemDisplayTextChanged;
            if (eh != null)
                eh(this, e);
        }

        protected virtual void OnItemImageChanged(ListItemChangedEventArgs e)
        {
            EventHandler<ListItemChangedEventArgs> eh = ItemImageChanged;
            if (eh != null)
                eh(this, e);
        }

        protected virtual void OnItemDescriptionChanged(ListItemChangedEventArgs e)
        {
            EventHandler<ListItemChangedEventArgs> eh = ItemDescriptionChanged;
            if (eh != null)
                eh(this, e);
        }

        protected virtual void OnItemActionChanged(ListItemChangedEventArgs e)
        {
            EventHandler<ListItemChangedEventArgs> eh = ItemActionChanged;
            if (eh != null)
                eh(this, e);
        }

        internal virtual void OnReplacingPlaceholder(ReplacingPlaceholderEventArgs e)
        {
            var eh = ReplacingPlaceholder;
            if (eh != null)
                eh(this, e);
        }

        /// <summary>
        /// Called by every insert, replace, remove and clear before the list changes, so handlers
        /// still see the old contents.
        /// </summary>
        internal virtual void OnBeforeListChanged(EventArgs e)
        {
            var eh = BeforeListChanged;
            if (eh != null)
                eh(this, e);
        }
    }
}
