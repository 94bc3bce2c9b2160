using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
	/// <summary>
	/// Editing actions on the design side, as ActionListProjectPane drives them: the palette
	/// of the built-in actions, a new builder per palette click, each builder's editor on a form
	/// (under Xvfb), an action read back from the project file, a placeholder for an action whose
	/// assembly is missing, and a dynamic C# action compiled at build time.
	/// </summary>
	public class ActionBuilderProjectTests
	{
		private const string ProjectNamespace = "http://www.vendor.example/LannoRexUpdate/UpdateSchema";

		private static AssemblyActionInfoCollection builtInActions()
		{
			return new AssemblyActionInfoCollection(typeof(CheckFileExistsAction).Assembly);
		}

		[Fact]
		public void PaletteListsTheBuiltInActionsWithCategoryNameDescriptionAndImage()
		{
			List<ActionPaletteItem> items = builtInActions().Select(info => info.CreatePaletteItem()).Where(item => item != null).ToList();

			Assert.True(items.Count > 60);
			Assert.All(items, item =>
			{
				Assert.NotEqual(item.ActionType.Name, item.DisplayName);
				Assert.False(string.IsNullOrEmpty(item.Category));
				Assert.False(string.IsNullOrEmpty(item.Description));
				Assert.NotNull(item.Image);
			});
			ActionPaletteItem checkFile = items.Single(item => item.ActionType == typeof(CheckFileExistsAction));
			Assert.Equal("Files and folders", checkFile.Category);
			Assert.Equal("Check file exists", checkFile.DisplayName);
			Assert.DoesNotContain(items, item => item.ActionType == typeof(ComparedFolderAction));
		}

		public static IEnumerable<object[]> BuiltInActionTypes()
		{
			return builtInActions().Select(info => new object[] { info.ActionType.Name });
		}

		/// <summary>
		/// A builder for a new action as a palette click makes it (UpdateActionInfo.CreateBuilder),
		/// in a project.
		/// </summary>
		private static ActionBuilder newBuilder(string actionTypeName, FakeProject project)
		{
			UpdateActionInfo info = builtInActions().Single(i => i.ActionType.Name == actionTypeName);
			var builder = (ActionBuilder)Activator.CreateInstance(info.GetBuilderType());
			IProjectReferenceActionBuilder referenceBuilder = builder as IProjectReferenceActionBuilder;
			if (referenceBuilder != null)
				referenceBuilder.Project = project;
			builder.Initialize(info.CreateAction(), true);
			builder.Description = "Step described";
			return builder;
		}

		/// <summary>
		/// Opens the editors in an application domain of their own: under Mono, once one thread has
		/// made WinForms controls, the message loop of another thread no longer ends on ExitThread
		/// (EngineRuleTests' ThreadSafeUI test runs such a loop).
		/// </summary>
		private static readonly Lazy<EditorHost> editorHost = new Lazy<EditorHost>(() =>
		{
			AppDomain domain = AppDomain.CreateDomain("Editors", null, AppDomain.CurrentDomain.SetupInformation);
			return (EditorHost)domain.CreateInstanceAndUnwrap(typeof(EditorHost).Assembly.FullName, typeof(EditorHost).FullName);
		});

		[Theory]
		[MemberData(nameof(BuiltInActionTypes))]
		public void EachEditorOpensWithItsBuildersValues(string actionTypeName)
		{
			string failure = editorHost.Value.Open(actionTypeName);
			Assert.True(failure == null, failure);
		}

		/// <summary>
		/// Opens a new builder's editor on a form, on a UI thread, and closes it as
		/// ActionListProjectPane's RemoveEditor does; returns what failed, or null.
		/// </summary>
		public class EditorHost : MarshalByRefObject
		{
			public string Open(string actionTypeName)
			{
				ActionBuilder builder = newBuilder(actionTypeName, new FakeProject());
				Exception failure = null;
				var ui = new Thread(() =>
				{
					try
					{
						var service = new EditorService();
						builder.StartEditingAction(service);
						Assert.NotNull(service.Editor);
						using (var form = new Form())
						{
							service.Editor.Dock = DockStyle.Fill;
							form.Controls.Add(service.Editor);
							form.Show();
							Application.DoEvents();

							Assert.Contains(descendants(service.Editor), c => c is TextBoxBase && c.Text == "Step described");

							form.Controls.Remove(service.Editor);
							service.Editor.Dispose();
						}
					}
					catch (Exception ex)
					{
						failure = ex;
					}
				});
				ui.SetApartmentState(ApartmentState.STA);
				ui.IsBackground = true;
				ui.Start();
				if (!ui.Join(120000))
					return "The editor's thread did not end.";
				return (failure == null) ? null : failure.ToString();
			}

			public override object InitializeLifetimeService()
			{
				return null;
			}
		}

		/// <summary>
		/// Actions saved in a project file as the editor saves it read back into equal builders, each kind
		/// of value once: text, enum and list of text (InstallServiceAction), flag, number and list of
		/// objects (TransactedStoredProcedureAction), nested object (CopyFolderContentsAction), decimal
		/// (SetSharedPropertyAction); an action whose assembly is missing becomes an invalid placeholder
		/// that is saved back unchanged.
		/// </summary>
		[Fact]
		public void ActionsReadBackFromTheProjectFileAsTheyWereSaved()
		{
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
			string file = Path.Combine(folder, "project.aup"), again = Path.Combine(folder, "again.aup");
			UpdateProject project = UpdateProject.NewUpdateProject(null);
			project.ResetKeyPair();
			project.ApplicationName = "Read back";
			ActionBuilderCollection saved = project.ActionLists[0].ActionBuilders;
			foreach (Type type in new[] { typeof(InstallServiceAction), typeof(TransactedStoredProcedureAction), typeof(CopyFolderContentsAction), typeof(SetSharedPropertyAction), typeof(RestartWindowsAction) })
				saved.Add(UpdateActionInfo.CreateBuilderForAction((UpdateAction)Fill(Activator.CreateInstance(type), 0), project, type.Name));
			project.SaveUpdateProject(file);
			project.Dispose();

			// The last action's assembly goes missing.
			string text = File.ReadAllText(file);
			string engineAssembly = typeof(RestartWindowsAction).Assembly.GetName().Name + ",";
			int last = text.IndexOf(engineAssembly, text.LastIndexOf(typeof(RestartWindowsAction).FullName, StringComparison.Ordinal), StringComparison.Ordinal);
			File.WriteAllText(file, text = text.Substring(0, last) + "Missing.Actions," + text.Substring(last + engineAssembly.Length));

			UpdateProject loaded = UpdateProject.LoadUpdateProject(file, null);
			try
			{
				ActionBuilderCollection read = loaded.ActionLists[0].ActionBuilders;
				var serializer = new ActionSerializer(ProjectNamespace);
				for (int i = 0; i < 4; i++)
				{
					Assert.Equal(saved[i].GetType(), read[i].GetType());
					Assert.Equal(saved[i].Description, read[i].Description);
					Assert.Equal(saved[i].ValidationErrors.Select(e => e.ErrorText), read[i].ValidationErrors.Select(e => e.ErrorText));
					Assert.Equal(write(serializer, saved[i]), write(serializer, read[i]));
				}
				PlaceholderActionBuilder placeholder = Assert.IsType<PlaceholderActionBuilder>(read[4]);
				Assert.Equal("Missing.Actions", placeholder.OriginalActionAssemblyName.Name);
				Assert.False(placeholder.IsValid);
				loaded.SaveUpdateProject(again);
			}
			finally
			{
				loaded.Dispose();
			}
			Assert.Equal(text, File.ReadAllText(again));
			Directory.Delete(folder, true);
		}

		private static string write(ActionSerializer serializer, ActionBuilder builder)
		{
			var text = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(text, ActionSerializer.CreateWriterSettings()))
				serializer.Serialize(writer, builder.Action, "Action", new ActionSerializationInfo(builder.Description, false, string.Empty));
			return text.ToString();
		}

		private static object Fill(object target, int depth)
		{
			foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (property.GetIndexParameters().Length > 0)
					continue;
				if (property.CanWrite && property.GetSetMethod() != null)
				{
					object value = Sample(property.PropertyType, property.Name, depth);
					if (value != null)
						property.SetValue(target, value, null);
				}
				else if (property.GetValue(target, null) is IList list)
					AddSamples(list, property.PropertyType, depth);
			}
			return target;
		}

		private static void AddSamples(IList list, Type listType, int depth)
		{
			Type itemType = listType.GetProperty("Item", new[] { typeof(int) }).PropertyType;
			list.Add(Sample(itemType, "first", depth));
			list.Add(Sample(itemType, "second", depth));
		}

		/// <summary>A value of the type that is not its default; null for types left as they are.</summary>
		private static object Sample(Type type, string name, int depth)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (type == typeof(string)) return name + " <&> $(X)";
			if (type == typeof(bool)) return true;
			if (type == typeof(decimal)) return 2.5m;
			if (type == typeof(DateTime)) return new DateTime(2021, 2, 3, 4, 5, 6, DateTimeKind.Utc);
			if (type == typeof(Version)) return new Version(1, 2, 3, 4);
			if (type == typeof(byte[])) return new byte[] { 1, 2 };
			if (type.IsEnum) return Enum.GetValues(type).Cast<object>().Last();
			if (type.IsPrimitive) return Convert.ChangeType(7, type);
			if (depth > 2 || type.IsAbstract || type.IsInterface || type == typeof(object) || type.GetConstructor(Type.EmptyTypes) == null) return null;
			object value = Activator.CreateInstance(type);
			if (value is IList list)
				AddSamples(list, type, depth + 1);
			else
				Fill(value, depth + 1);
			return value;
		}


		[Fact]
		public void DynamicCSharpActionCompilesAtBuildTime()
		{
			var project = new FakeProject();
			var builder = (DynamicActionBuilder)UpdateActionInfo.CreateBuilderForAction(new DynamicAction { Language = DynamicActionLanguage.CSharp }, project, string.Empty);
			builder.ResetCode();
			string className = builder.GetActionClassName();
			Assert.Equal("DynamicCodeActions.DynamicAction1", className);

			string buildPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(buildPath);
			try
			{
				var compiler = new DynamicActionCompiler();
				compiler.InitializeResolver(buildPath, null);
				DynamicActionCompileResult result = compiler.CompileDynamicActionAssembly(project.DynamicActionTargetFramework, DynamicActionLanguage.CSharp, buildPath, buildPath,
					new List<string> { typeof(UpdateAction).Assembly.Location },
					new[] { new DynamicActionInfo(className, 0, 0, 0, builder.Action.Code, false, null) }, false, false);

				Assert.False(result.HasErrors, string.Join(Environment.NewLine, result.CompileErrors));
				Assert.Null(result.Error);
				Assert.True(File.Exists(result.AssemblyPath));
				Assert.Contains("DynamicCodeActions.DynamicAction1", Assert.Single(result.ActionXmlFragments));
			}
			finally
			{
				Directory.Delete(buildPath, true);
			}
		}

		private static IEnumerable<Control> descendants(Control control)
		{
			foreach (Control child in control.Controls)
			{
				yield return child;
				foreach (Control grandChild in descendants(child))
					yield return grandChild;
			}
		}

		/// <summary>
		/// The editor's service provider as ActionListProjectPane's SelectedEditorManager offers it.
		/// </summary>
		private class EditorService : IServiceProvider, IWindowsFormsActionEditorService
		{
			public Control Editor { get; private set; }

			public object GetService(Type serviceType)
			{
				return (serviceType == typeof(IWindowsFormsActionEditorService)) ? this : null;
			}

			public void ShowControl(Control editor)
			{
				Editor = editor;
			}
		}

		/// <summary>
		/// What builders see of a project: its action lists, paths relative to the current folder,
		/// the framework dynamic actions are compiled against.
		/// </summary>
		private class FakeProject : IActionProject
		{
			public event PropertyChangedEventHandler PropertyChanged;

			public BindingList<ProjectActionList> ActionLists { get; } = new BindingList<ProjectActionList>();

			public DynamicActionAssemblyReferenceCollection DynamicActionAssemblyReferences
			{
				get { return null; }
			}

			public TargetFramework DynamicActionTargetFramework { get; set; } = TargetFramework.AvailableFrameworks[0];

			public bool EnableDynamicActionDebugging { get; set; }

			public DotNetProjectResolver ProjectResolver { get; } = new DotNetProjectResolver();

			public string ApplicationName
			{
				get { return "Application"; }
			}

			public string PublicKey
			{
				get { return null; }
			}

			public Version PublishVersion
			{
				get { return new Version(1, 0); }
			}

			public PublishVersionMode PublishVersionMode
			{
				get { return default(PublishVersionMode); }
			}

			public Version BuildingUpdateVersion
			{
				get { return null; }
			}

			public DateTime BuildingDateTime
			{
				get { return DateTime.Now; }
			}

			public string GetRelativeOrAbsolutePath(string absolutePath)
			{
				return absolutePath;
			}

			public string ReconstructPath(string relativeOrAbsolutePath)
			{
				return Path.GetFullPath(string.IsNullOrEmpty(relativeOrAbsolutePath) ? "." : relativeOrAbsolutePath);
			}
		}
	}
}
