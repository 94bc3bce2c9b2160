/*
 * Turns a project's action lists into a byte blob and back, so they can be copied and pasted into
 * a project. The private constructor writes every list as XML through a shared action serializer
 * and keeps each action's skipped flag in a separate array. GetProjectData wraps both in a binary
 * envelope, and CreateFromData unpacks that envelope into a boxed ProjectCopyInfo or hands other
 * data to ActionCopyInfo. RecreateData then builds new lists for a target project, renames any
 * whose name clashes, and points run-list actions at the renamed lists.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

#endregion

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[Serializable]
	internal struct ProjectCopyInfo
	{
		static readonly object mSerializerLock = new object();
		static Engine.ActionSerializer mSerializer;

		byte[] mData;
		bool[][] mListActionsAreSkipped;

		/// <summary>
		/// Creates the shared serializer once. Double-checked locking means concurrent first calls
		/// build only one instance, and the outer null test skips the lock once it exists.
		/// </summary>
		static Ralbevio.LannoRex.Update.Engine.ActionSerializer getSerializer()
		{
			if (ProjectCopyInfo.mSerializer == null)
			{
				lock (ProjectCopyInfo.mSerializerLock)
				{
					if (ProjectCopyInfo.mSerializer == null)
						ProjectCopyInfo.mSerializer = new Engine.ActionSerializer(null);
				}
			}

			return ProjectCopyInfo.mSerializer;
		}

		/// <summary>
		/// Reports whether another list, either already in the project or among the lists pasted so
		/// far, has the same name ignoring case. actionList itself is skipped by reference, since
		/// it is already in pastedLists when this is called.
		/// </summary>
		private static bool isListNameTaken(ProjectActionList actionList, UpdateProject project, List<ProjectActionList> pastedLists)
		{
			foreach (ProjectActionList existingList in project.ActionLists)
			{
				if (!Object.ReferenceEquals(existingList, actionList)
					&& String.Compare(existingList.Name, actionList.Name, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}
			foreach (ProjectActionList otherList in pastedLists)
			{
				if (!Object.ReferenceEquals(otherList, actionList)
					&& String.Compare(otherList.Name, actionList.Name, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}
			return false;
		}

		private ProjectCopyInfo(byte[] data, bool[][] listActionsAreSkipped)
		{
			this.mData = data;
			this.mListActionsAreSkipped = listActionsAreSkipped;
		}

		/// <summary>
		/// Writes one ActionLists element holding an ActionList element per list, each with its
		/// Action elements in builder order. Skipped flags are not part of the XML, so they go into
		/// a jagged array indexed by list and action, which RecreateData reads back by position.
		/// </summary>
		private ProjectCopyInfo(UpdateProject project)
		{
			var serializer = getSerializer();

			using (var stream = new System.IO.MemoryStream())
			{
				using (var writer = XmlWriter.Create(stream, Ralbevio.LannoRex.Update.Engine.ActionSerializer.CreateWriterSettings()))
				{
					writer.WriteStartDocument();

					writer.WriteStartElement("ActionLists");
					var listActionsAreSkipped = new bool[project.ActionLists.Count][];
					for (int j = 0; j < project.ActionLists.Count; j++)
					{
						ProjectActionList actionList = project.ActionLists[j];
						var actionsAreSkipped = new bool[actionList.ActionBuilders.Count];
						writer.WriteStartElement("ActionList");

						writer.WriteAttributeString("name", actionList.Name);

						for (int i = 0; i < actionList.ActionBuilders.Count; i++)
						{
							ActionBuilder builder = actionList.ActionBuilders[i];
							serializer.Serialize(
								writer,
								builder.Action,
								"Action",
								new ActionSerializationInfo(
									builder.Description,
									actionList.ActionBuilders.UseCondition(builder),
									actionList.ActionBuilders.Condition(builder)));



							actionsAreSkipped[i] = actionList.ActionBuilders.IsBuilderSkipped(builder);
						}

						writer.WriteEndElement();

						listActionsAreSkipped[j] = actionsAreSkipped;
					}

					this.mListActionsAreSkipped = listActionsAreSkipped;

					writer.WriteEndElement();
				}
				// Read only after the writer's using block ends, so its disposal has flushed the
				// buffered XML into the stream.
				this.mData = stream.ToArray();
			}
		}

		/// <summary>
		/// Returns the rebuilt lists in XML order without adding them to project; data not rooted
		/// in an ActionLists element yields an empty array.
		/// </summary>
		public ProjectActionList[] RecreateData(UpdateProject project)
		{
			var result = new List<ProjectActionList>();
			var listsByName = new Dictionary<string, ProjectActionList>(StringComparer.OrdinalIgnoreCase);

			using (System.IO.MemoryStream mstream = new System.IO.MemoryStream(mData))
			using (XmlReader reader = XmlReader.Create(mstream))
			{
				// Skips the XML declaration and any other non-element nodes to reach the root
				// element.
				while (reader.NodeType != XmlNodeType.Element)
				{
					reader.Read();
				}
				if (reader.LocalName == "ActionLists")
				{
					int listIndex = 0;
					if (reader.ReadToDescendant("ActionList"))
					{
						do
						{
							var actionBuilders = new List<ActionBuilder>();
							var actionCopyInfos = new List<CopiedActionInfo>();

							string displayName = reader.GetAttribute("name") ?? String.Empty;
							int actionIndex = 0;
							if (reader.ReadToDescendant("Action"))
							{
								do
								{
									Boolean builderInvalid;
									String builderError;
									// ReadOuterXml moves the reader past the element, which is why
									// the loop goes on while the next node is another Action start
									// tag. The out parameters report whether the builder is
									// invalid and any error text.
									ActionBuilder builder = UpdateProject.ReadActionOrPlaceholder(
										reader.ReadOuterXml(), project, out builderInvalid, out builderError);
									actionBuilders.Add(builder);

									bool actionIsSkipped;
									// Flags are matched by position, and an action beyond the
									// stored array is treated as not skipped.
									if (listIndex < this.mListActionsAreSkipped.Length
										&& actionIndex < this.mListActionsAreSkipped[listIndex].Length)
									{
										actionIsSkipped = this.mListActionsAreSkipped[listIndex][actionIndex];
									}
									else
									{
										actionIsSkipped = false;
									}
									actionCopyInfos.Add(new CopiedActionInfo(
										actionIsSkipped, builderInvalid, builderError));
									actionIndex++;
								} while (reader.IsStartElement("Action"));
							}

							ProjectActionList actionList = new ProjectActionList(
								project, UpdateProject.Serializer, UpdateProject.RawSerializer);
							// The name as stored in the data is kept as the lookup key for
							// run-list references, before the default name or a numbered suffix
							// replaces it.
							string displayNameLocal = displayName;
							if (String.IsNullOrEmpty(displayName))
							{
								displayName = Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.ActionList_CopiedPrimary_DefaultName;
							}
							actionList.Name = displayName;
							for (int i = 0; i < actionBuilders.Count; i++)
							{
								actionList.ActionBuilders.Add(actionBuilders[i]);

								actionList.ActionBuilders.SetIsBuilderSkipped(
									actionBuilders[i], actionCopyInfos[i].IsSkipped);

								actionList.ActionBuilders.SetUseCondition(
									actionBuilders[i], actionCopyInfos[i].UseCondition);

								actionList.ActionBuilders.SetCondition(
									actionBuilders[i], actionCopyInfos[i].Condition);
							}

							result.Add(actionList);
							int tries = 2;
							string tempName = actionList.Name;
							// A clash gets the number appended using the resource format,
							// counting up from 2 until the name is free among the project
							// lists and the other pasted lists.
							while (isListNameTaken(actionList, project, result))
							{
								// Hmm. The name is already used! Let's fix that.
								actionList.Name = String.Format(
									System.Globalization.CultureInfo.CurrentCulture,
									Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.Project_NewListDuplicateNameFormat,
									tempName, tries++
									);
							}

							// Keyed case-insensitively by the stored name. If two pasted lists
							// share a stored name, the later one stays in the map.
							listsByName[displayNameLocal] = actionList;
							listIndex++;
						} while (reader.ReadToNextSibling("ActionList"));
					}
				}
			}

			// Second pass, run after all lists exist: a run-list action naming a list from this
			// batch is pointed at that list's final name, so a pasted list renamed with a suffix
			// is still found. References to names outside the batch are left unchanged.
			foreach (ProjectActionList actionList in result)
			{
				foreach (ActionBuilder builder in actionList.ActionBuilders)
				{
					var runAction = builder.Action as RunActionListAction;
					ProjectActionList subList;
					if (runAction != null
						&& listsByName.TryGetValue(runAction.ListName, out subList))
					{
						runAction.ListName = subList.Name;

						// A run-list builder is invalidated; any other builder only has its action
						// marked dirty.
						RunActionListActionBuilder runBuilder = builder as RunActionListActionBuilder;
						if (runBuilder != null)
						{
							runBuilder.Invalidate();
						}
						else
						{
							builder.SetActionDirty();
						}
					}
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// Envelope layout: UInt32 0, UInt32 1, UInt32 XML byte count, the XML bytes, UInt32 list
		/// count, then for each list a UInt32 action count followed by one byte per action, 1 for
		/// skipped and 0 otherwise.
		/// </summary>
		public static byte[] GetProjectData(UpdateProject project)
		{
			var info = new ProjectCopyInfo(project);

			using (MemoryStream memory = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(memory))
			{
				// First a single UInt32 that says if it's list actions or a list of actions.
				// 0 = a list of action lists
				// 1 = an action list with actions
				UInt32 value = 0;
				writer.Write(value);
				value = 1;
				writer.Write(value);

				// Then an int to say how long the XML data for these actions are
				value = (UInt32)info.mData.Length;
				writer.Write(value);

				// Then the XML data
				writer.Write(info.mData, 0, info.mData.Length);

				// Number of action lists
				value = (UInt32)info.mListActionsAreSkipped.Length;
				writer.Write(value);
				for (int i = 0; i < info.mListActionsAreSkipped.Length; i++)
				{
					bool[] actionsOnList = info.mListActionsAreSkipped[i];
					value = (UInt32)actionsOnList.Length;
                    writer.Write(value);

					for (int j = 0; j < actionsOnList.Length; j++)
					{
                        byte smallValue = actionsOnList[j] ? (byte)1 : (byte)0;
                        writer.Write(smallValue);
                    }
				}

                // Write the raw contents of the memory
                writer.Flush();
                // Flush pushes anything the writer still holds into memory before ToArray copies
                // it.
                return memory.ToArray();
			}
		}

		/// <summary>
		/// Reads the envelope written by GetProjectData. A first UInt32 other than 0 means the data
		/// is not project data, so it goes to ActionCopyInfo.CreateFromData with dragId. A 0 that
		/// is not followed by 1 throws InvalidOperationException.
		/// </summary>
		public static object CreateFromData(byte[] actionListData, Guid dragId)
		{
			using (System.IO.MemoryStream memory = new System.IO.MemoryStream(actionListData))
			using (BinaryReader reader = new BinaryReader(memory))
			{
				uint firstInt = reader.ReadUInt32();
                if (firstInt == 0)
                {
                    uint secondInt = reader.ReadUInt32();
                    if (secondInt == 1)
                    {
                        // We're dealing with a list of action lists with actions i.e. the value we're expecting
                        byte[] data = new byte[reader.ReadUInt32()];
                        reader.Read(data, 0, data.Length);
                        var listActionsAreSkipped = new bool[reader.ReadUInt32()][];
                        for (int i = 0; i < listActionsAreSkipped.Length; i++)
                        {
							uint numberActions = reader.ReadUInt32();
                            byte[] tempResult = new byte[numberActions];
                            reader.Read(tempResult, 0, tempResult.Length);
                            bool[] result = new bool[numberActions];
                            for (int j = 0; j < tempResult.Length; j++)
                            {
                                // Any nonzero byte reads as skipped.
                                result[j] = (tempResult[j] == 0) ? false : true;
                            }

                            listActionsAreSkipped[i] = result;
                        }
                        return new ProjectCopyInfo(data, listActionsAreSkipped);
                    }
                    else
                    {
                        throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ProjectData_InvalidData);
                    }
                }
                else
                {
                    return ActionCopyInfo.CreateFromData(actionListData, dragId);
                }
			}
		}
	}
}
