using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
	/// <summary>
	/// Jobs M5, M6 and M7 on the model side, through the library calls that ActionListProjectPane
	/// and its ActionList control make: each edit is undone back to the exact state before it and
	/// redone to the exact state after it.
	/// </summary>
	public class ActionListEditingTests
	{
		/// <summary>
		/// Every list with its name, actions, descriptions, conditions and skip flags, as the
		/// project's copy data holds them.
		/// </summary>
		private static string state(UpdateProject project)
		{
			return Encoding.UTF8.GetString(ProjectCopyInfo.GetProjectData(project));
		}

		/// <summary>
		/// Makes each step, then undoes them all (checking the state before each step) and redoes
		/// them all (checking the state after each step).
		/// </summary>
		private static void checkUndoRedo(UpdateProject project, params Action[] steps)
		{
			var states = new List<string> { state(project) };
			foreach (Action step in steps)
			{
				step();
				states.Add(state(project));
				Assert.NotEqual(states[states.Count - 2], states[states.Count - 1]);
			}

			for (int i = steps.Length - 1; i >= 0; i--)
			{
				project.ActionsUndoManager.Undo();
				Assert.Equal(states[i], state(project));
			}
			Assert.False(project.ActionsUndoManager.CanUndo);
			for (int i = 1; i <= steps.Length; i++)
			{
				project.ActionsUndoManager.Redo();
				Assert.Equal(states[i], state(project));
			}
			Assert.False(project.ActionsUndoManager.CanRedo);
		}

		/// <summary>
		/// As the ActionList control inserts pasted or moved builders with their flags, in its undo
		/// transaction.
		/// </summary>
		private static void insert(ActionBuilderCollection builders, int index, IEnumerable<KeyValuePair<ActionBuilder, CopiedActionInfo>> inserted)
		{
			foreach (KeyValuePair<ActionBuilder, CopiedActionInfo> builder in inserted)
			{
				builders.Insert(index++, builder.Key);
				builders.SetIsBuilderSkipped(builder.Key, builder.Value.IsSkipped);
				builders.SetUseCondition(builder.Key, builder.Value.UseCondition);
				builders.SetCondition(builder.Key, builder.Value.Condition);
			}
		}

		private static void inTransaction(UpdateProject project, Action change)
		{
			using (project.ActionsUndoManager.BeginTransaction("Actions"))
				change();
		}

		/// <summary>Copied as the pane puts actions on the clipboard (which serializes them) and read back.</summary>
		private static ActionCopyInfo copy(ActionBuilderCollection builders, params ActionBuilder[] copied)
		{
			var data = new DataObject();
			data.SetData(typeof(ActionCopyInfo), new ActionCopyInfo(copied, builders, Guid.NewGuid()));
			var formatter = new BinaryFormatter();
			using (var stream = new MemoryStream())
			{
				formatter.Serialize(stream, data.GetData(typeof(ActionCopyInfo)));
				stream.Position = 0;
				return (ActionCopyInfo)formatter.Deserialize(stream);
			}
		}

		[Fact]
		public void ActionsAddedEditedMovedCutCopiedAndPastedUndoAndRedoExactly()
		{
			UpdateProject project = UpdateProject.NewUpdateProject(null);
			ActionBuilderCollection main = project.ActionLists[0].ActionBuilders;
			ActionBuilder folder = null, comment = null;
			try
			{
				checkUndoRedo(project,
					// Palette clicks (addActionToProject): one appended, one inserted at the top.
					() => main.Add(folder = new UpdateActionInfo(typeof(CreateFolderAction)).CreateBuilder(project)),
					() => main.Insert(0, comment = new UpdateActionInfo(typeof(CommentAction)).CreateBuilder(project)),
					// The action's editor, between StartEditing's PrepareAction and RemoveEditor's FinishPreparedAction.
					() =>
					{
						project.ActionsUndoManager.PrepareAction(project.ActionLists[0], folder);
						folder.Description = "Logs folder";
						((CreateFolderAction)folder.Action).TargetFolder = new TargetFolderInfo { SubPath = "logs" };
						folder.SetActionDirty();
						project.ActionsUndoManager.FinishPreparedAction();
					},
					// Include/skip and the condition panel.
					() => main.SetIsBuilderSkipped(main[0], true, false),
					() => main.SetUseCondition(main[1], true),
					() => main.SetCondition(main[1], "[edition] = \"pro\""),
					// Move up (moveBuilders): taken out with its flags and put back one higher.
					() => inTransaction(project, () => insert(main, 0, moved(main, main[1]))),
					// Copy and paste after the last action, then cut the first one.
					() => inTransaction(project, () => insert(main, 2, copy(main, main[0], main[1]).RecreateBuilders(project))),
					() => inTransaction(project, () => main.Remove(main[0])));

				Assert.Equal(new[] { typeof(CommentAction), typeof(CreateFolderAction), typeof(CommentAction) }, main.Select(b => b.Action.GetType()));
				Assert.Equal("logs", ((CreateFolderAction)main[1].Action).TargetFolder.SubPath);
				Assert.Equal("[edition] = \"pro\"", main.Condition(main[1]));
				Assert.Equal(new[] { true, false, true }, main.Select(b => main.IsBuilderSkipped(b)));
			}
			finally
			{
				project.Dispose();
			}
		}

		/// <summary>As moveBuilders takes a builder out with its flags before inserting it again.</summary>
		private static KeyValuePair<ActionBuilder, CopiedActionInfo>[] moved(ActionBuilderCollection builders, ActionBuilder builder)
		{
			var info = new KeyValuePair<ActionBuilder, CopiedActionInfo>(builder, new CopiedActionInfo(builders.IsBuilderSkipped(builder), builders.UseCondition(builder), builders.Condition(builder)));
			builders.Remove(builder);
			return new[] { info };
		}

		[Fact]
		public void ActionListsAddedRenamedMovedDeletedAndPastedUndoAndRedoExactly()
		{
			UpdateProject project = UpdateProject.NewUpdateProject(null);
			UpdateProject source = UpdateProject.NewUpdateProject(null);
			source.AddActionList().Name = "Copied";
			source.ActionLists[1].ActionBuilders.Add(UpdateActionInfo.CreateBuilderForAction(new RunActionListAction { ListName = "Copied" }, source, "Again"));
			try
			{
				checkUndoRedo(project,
					// The add button starts renaming the new list at once; the rename is part of the add.
					() => { project.AddActionList().Name = "Second"; project.ActionsUndoManager.SealCurrentAction(); },
					() => { project.AddActionList(); project.ActionsUndoManager.SealCurrentAction(); },
					() => { project.ActionLists[2].Name = "Third"; project.ActionsUndoManager.SealCurrentAction(); },
					// A tab dragged to the front, a list deleted.
					() => project.MoveActionList(2, 1),
					() => project.ActionLists.Remove(project.ActionLists[2]),
					// Action lists pasted from another project, as one undo step.
					() =>
					{
						var info = (ProjectCopyInfo)ProjectCopyInfo.CreateFromData(ProjectCopyInfo.GetProjectData(source), Guid.Empty);
						using (project.ActionsUndoManager.BeginTransaction("Paste action lists"))
							foreach (ProjectActionList list in info.RecreateData(project))
								project.ActionLists.Add(list);
					});

				Assert.Equal(new[] { "", "Third", Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.ActionList_CopiedPrimary_DefaultName, "Copied" }, project.ActionLists.Select(l => l.Name));
			}
			finally
			{
				project.Dispose();
				source.Dispose();
			}
		}
	}
}
