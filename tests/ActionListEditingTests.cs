extern alias editor;

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Microsoft.CSharp;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
	/// <summary>
	/// Editing actions and action lists on the model side, through the library calls that ActionListProjectPane
	/// and its ActionList control make: each edit is undone back to the exact state before it and
	/// redone to the exact state after it; an action of a custom assembly not yet found stays a
	/// placeholder until the assembly is added.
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

		/// <summary>
		/// Copied as the pane puts actions on the clipboard, which keeps them serialized (the
		/// clipboard itself is left out: WinForms on this thread would stop another test's UI thread).
		/// </summary>
		private static ActionCopyInfo copy(ActionBuilderCollection builders, params ActionBuilder[] copied)
		{
			var formatter = new BinaryFormatter();
			using (var stream = new MemoryStream())
			{
				formatter.Serialize(stream, new ActionCopyInfo(copied, builders, Guid.NewGuid()));
				stream.Position = 0;
				return (ActionCopyInfo)formatter.Deserialize(stream);
			}
		}

		[Fact]
		public void ActionsAddedEditedMovedCutCopiedAndPastedUndoAndRedoExactly()
		{
			UpdateProject project = UpdateProject.NewUpdateProject(null);
			ActionBuilderCollection main = project.ActionLists[0].ActionBuilders;
			ActionBuilder folder = null;
			try
			{
				checkUndoRedo(project,
					// Palette clicks (addActionToProject): one appended, one inserted at the top.
					() => main.Add(folder = new UpdateActionInfo(typeof(CreateFolderAction)).CreateBuilder(project)),
					() => main.Insert(0, new UpdateActionInfo(typeof(CommentAction)).CreateBuilder(project)),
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

				// A builder moved within the list (as undo and redo of a move do) keeps its condition settings.
				main.Move(1, 2);
				Assert.Equal(new[] { typeof(CommentAction), typeof(CommentAction), typeof(CreateFolderAction) }, main.Select(b => b.Action.GetType()));
				Assert.Equal("logs", ((CreateFolderAction)main[2].Action).TargetFolder.SubPath);
				Assert.Equal("[edition] = \"pro\"", main.Condition(main[2]));
				Assert.True(main.UseCondition(main[2]));
				Assert.Equal(new[] { true, true, false }, main.Select(b => main.IsBuilderSkipped(b)));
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

				// Pasted again: "Copied" clashes and its numbered name is taken by an earlier list, yet every list gets a name of its own.
				project.ActionLists[1].Name = String.Format(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.Project_NewListDuplicateNameFormat, "Copied", 2);
				foreach (ProjectActionList list in ((ProjectCopyInfo)ProjectCopyInfo.CreateFromData(ProjectCopyInfo.GetProjectData(source), Guid.Empty)).RecreateData(project))
					project.ActionLists.Add(list);
				string[] names = project.ActionLists.Select(l => l.Name).ToArray();
				Assert.Equal(names.Distinct(StringComparer.OrdinalIgnoreCase), names);
			}
			finally
			{
				project.Dispose();
				source.Dispose();
			}
		}

		[Fact]
		public void ActionOfACustomAssemblyIsAPlaceholderUntilTheAssemblyIsAddedToTheProject()
		{
			string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ActionListEditingTests." + Guid.NewGuid().ToString("N"))).FullName;
			UpdateProject project = UpdateProject.NewUpdateProject(null), loaded = null;
			try
			{
				// The editor's start: global action assemblies (none here) and the resolver for the project's ones.
				ActionAssemblyManager.LoadGlobalReferences(Directory.CreateDirectory(Path.Combine(root, "global")).FullName, null);
				string assembly = compileCustomActions(Path.Combine(root, "CustomActions.dll"));
				bool useCondition;
				string condition;
				ActionBuilder placeholder = UpdateProject.ReadActionOrPlaceholder("<Action type=\"CustomActions.HelloAction\" assembly=\"CustomActions, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null\" description=\"Greets\"><Greeting>Hi</Greeting></Action>",
					project, out useCondition, out condition);
				project.ActionLists[0].ActionBuilders.Add(placeholder);
				Assert.Equal(PlaceholderReason.Assembly, Assert.IsType<PlaceholderActionBuilder>(placeholder).Action.Reason);

				// "Locate assembly" on the placeholder (btnLocateAssembly_Click).
				LoadedAssemblyReference reference = ActionAssemblyManager.AddTemporaryReferenceFromFile(assembly);
				ActionLoadErrorInfo errors;
				Assert.True(ActionAssemblyManager.FixProjectItems(project, reference.Assembly, out errors));
				// An action whose replacement failed gets its line in the editor's message (MainForm.showReplacementErrors).
				errors.AddError(project.ActionLists[0], 0, new InvalidOperationException("Greeting unreadable"));
				Assert.EndsWith("Action 1: Greeting unreadable" + Environment.NewLine, editor::Ralbevio.LannoRex.Update.MakeUpdate.UI.Utilities.GetReplacementErrorText(project, errors));
				project.AssemblyReferences.Add(new AssemblyReference(reference.Assembly));
				ActionBuilder builder = project.ActionLists[0].ActionBuilders[0];
				Assert.Equal("CustomActions.HelloAction", builder.Action.GetType().FullName);
				Assert.Equal("Hi", builder.Action.GetType().GetProperty("Greeting").GetValue(builder.Action));
				Assert.Equal("Greets", builder.Description);

				string fileName = Path.Combine(root, "project.aup");
				project.SaveUpdateProject(fileName);
				Type actionType = builder.Action.GetType();
				project.Dispose();
				project = null;
				loaded = UpdateProject.LoadUpdateProject(fileName, null);
				Assert.Contains("CustomActions", loaded.AssemblyReferences.Select(r => r.AssemblyName.Name));
				Assert.Same(actionType, loaded.ActionLists[0].ActionBuilders[0].Action.GetType());
			}
			finally
			{
				ActionAssemblyManager.ClearTemporaryReferences();
				if (project != null)
					project.Dispose();
				if (loaded != null)
					loaded.Dispose();
				Directory.Delete(root, true);
			}
		}

		private static string compileCustomActions(string fileName)
		{
			using (var provider = new CSharpCodeProvider())
			{
				var parameters = new CompilerParameters(new[] { "System.dll", typeof(UpdateAction).Assembly.Location }, fileName);
				CompilerResults results = provider.CompileAssemblyFromSource(parameters,
					"[assembly: System.Reflection.AssemblyVersion(\"1.0.0.0\")] namespace CustomActions { public class HelloAction : Ralbevio.LannoRex.Update.Engine.Core.UpdateAction { " +
					"public string Greeting { get; set; } public override void Execute(Ralbevio.LannoRex.Update.Engine.Core.UpdateContext context) { } " +
					"public override void RollbackExecute(Ralbevio.LannoRex.Update.Engine.Core.UpdateContext context) { } } }");
				Assert.False(results.Errors.HasErrors, string.Join(Environment.NewLine, results.Errors.Cast<CompilerError>()));
				return fileName;
			}
		}
	}
}
