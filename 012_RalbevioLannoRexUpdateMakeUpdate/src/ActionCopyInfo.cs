/*
 * Packages a sequence of action builders into a portable copy record and rebuilds builders from
 * it. The public constructor serializes each builder's action as an "Action" element under an
 * "ActionList" root into an in-memory XML byte array. It stores that array with a skipped flag per
 * action and a drag identifier. CreateFromData restores a record from a length-prefixed binary
 * buffer. RecreateBuilders parses the XML back into builders through UpdateProject and pairs each
 * with its condition and skipped state. All instances share one lazily created ActionSerializer.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using Ralbevio.LannoRex.Update.Engine;
    using Ralbevio.LannoRex.Update.Engine.Core.Design;

    [Serializable]
    internal struct ActionCopyInfo
    {
        /// <summary>
        /// Creates the shared serializer on first call; the second null check inside the lock keeps
        /// two threads that both saw null from each creating one.
        /// </summary>
        private static ActionSerializer getSerializer()
        {
            if (mSerializer == null)
            {
                lock (mSerializerLock)
                {
                    if (mSerializer == null)
                    {
                        mSerializer = new ActionSerializer(null);
                    }
                }
            }

            return mSerializer;
        }

        private static readonly object mSerializerLock = new object();

        private static ActionSerializer mSerializer;

        /// <summary>
        /// Serialized ActionList XML, whose Action elements RecreateBuilders reads back in document
        /// order.
        /// </summary>
        private byte[] mData;
        /// <summary>
        /// One flag per serialized action, in the same order as the Action elements; null when no
        /// collection supplied the flags.
        /// </summary>
        private bool[] mActionsAreSkipped;
        private Guid mDragId;

        /// <summary>
        /// Used by CreateFromData to wrap already decoded bytes without serializing again.
        /// </summary>
        private ActionCopyInfo(byte[] data, bool[] actionsAreSkipped, Guid dragId)
        {
            this.mData = data;
            this.mActionsAreSkipped = actionsAreSkipped;
            this.mDragId = dragId;
        }

        public ActionCopyInfo(IEnumerable<ActionBuilder> builders, ActionBuilderCollection collectionForExtraInformation, Guid dragId)
        {
            ActionSerializer actionSerializer = getSerializer();
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, ActionSerializer.CreateWriterSettings()))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("ActionList");

                    // A null builders sequence still yields a well-formed document with an empty
                    // ActionList root.
                    if (builders != null)
                    {
                        if (collectionForExtraInformation != null)
                        {
                            foreach (ActionBuilder builder in builders)
                            {
                                // Description, condition flag and condition text travel with each
                                // action so that recreating the builders can restore them.
                                actionSerializer.Serialize(writer, builder.Action, "Action", new ActionSerializationInfo(builder.Description, collectionForExtraInformation.UseCondition(builder), collectionForExtraInformation.Condition(builder)));
                            }
                        }
                        else
                        {
                            foreach (ActionBuilder builder in builders)
                            {
                                // Without a collection there is no condition information, so each
                                // action is written as unconditional with an empty condition.
                                actionSerializer.Serialize(writer, builder.Action, "Action", new ActionSerializationInfo(builder.Description, false, string.Empty));
                            }
                        }
                    }

                    writer.WriteEndElement();
                }

                // Read after the writer is disposed so that its buffered output has been flushed
                // into the stream.
                this.mData = stream.ToArray();
            }

            if (builders != null && collectionForExtraInformation != null)
            {
                List<bool> actionsAreSkipped = new List<bool>();
                // Enumerates builders a second time; the flags line up with the Action elements
                // only if the sequence yields the same builders in the same order both times.
                foreach (ActionBuilder builder in builders)
                {
                    actionsAreSkipped.Add(collectionForExtraInformation.IsBuilderSkipped(builder));
                }

                this.mActionsAreSkipped = actionsAreSkipped.ToArray();
            }
            else
            {
                this.mActionsAreSkipped = null;
            }

            this.mDragId = dragId;
        }

        public KeyValuePair<ActionBuilder, CopiedActionInfo>[] RecreateBuilders(UpdateProject project)
        {
            List<ActionBuilder> builders = new List<ActionBuilder>();
            List<CopiedActionInfo> useConditions = new List<CopiedActionInfo>();
            using (MemoryStream stream = new MemoryStream(this.mData))
            {
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    // Advances to the ActionList root so that ReadToDescendant searches beneath
                    // it.
                    while (reader.NodeType != XmlNodeType.Element)
                    {
                        reader.Read();
                    }

                    if (reader.ReadToDescendant("Action"))
                    {
                        do
                        {
                            bool useCondition;
                            string condition;
                            // ReadOuterXml consumes the whole element and leaves the reader after
                            // it, so the loop condition tests whether the next node opens another
                            // Action.
                            ActionBuilder builder = UpdateProject.ReadActionOrPlaceholder(reader.ReadOuterXml(), project, out useCondition, out condition);

                            builders.Add(builder);
                            useConditions.Add(new CopiedActionInfo(false, useCondition, condition));
                        }
                        while (reader.IsStartElement("Action"));
                    }
                }
            }

            KeyValuePair<ActionBuilder, CopiedActionInfo>[] result = new KeyValuePair<ActionBuilder, CopiedActionInfo>[builders.Count];
            // Flags are applied only when their count matches the parsed actions; for example,
            // three actions with an empty flag array fall back to the per-action info, which marks
            // each action as not skipped.
            if (this.mActionsAreSkipped != null && this.mActionsAreSkipped.Length == builders.Count)
            {
                for (int ctr = 0; ctr < result.Length; ctr++)
                {
                    result[ctr] = new KeyValuePair<ActionBuilder, CopiedActionInfo>(builders[ctr], new CopiedActionInfo(this.mActionsAreSkipped[ctr], useConditions[ctr].UseCondition, useConditions[ctr].Condition));
                }
            }
            else
            {
                for (int ctr = 0; ctr < result.Length; ctr++)
                {
                    result[ctr] = new KeyValuePair<ActionBuilder, CopiedActionInfo>(builders[ctr], useConditions[ctr]);
                }
            }

            return result;
        }

        public Guid DragId
        {
            get
            {
                return this.mDragId;
            }
        }

        /// <summary>
        /// Expects a 32-bit length, that many XML bytes, another 32-bit length, then one byte per
        /// action, where any nonzero byte means skipped; for example, flag bytes 00 02 give false,
        /// true.
        /// </summary>
        public static ActionCopyInfo CreateFromData(byte[] actionListData, Guid dragId)
        {
            using (MemoryStream stream = new MemoryStream(actionListData))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    uint dataLength = reader.ReadUInt32();
                    byte[] data = new byte[dataLength];
                    reader.Read(data, 0, data.Length);

                    uint skippedLength = reader.ReadUInt32();
                    byte[] skippedData = new byte[skippedLength];
                    reader.Read(skippedData, 0, skippedData.Length);
                    bool[] actionsAreSkipped = new bool[skippedData.Length];
                    for (int ctr = 0; ctr < skippedData.Length; ctr++)
                    {
                        actionsAreSkipped[ctr] = skippedData[ctr] == 0 ? false : true;
                    }

                    return new ActionCopyInfo(data, actionsAreSkipped, dragId);
                }
            }
        }
    }
}
