using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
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
	/// Jobs M5, M6, M8 and M17 on the design side, as ActionListProjectPane drives them: the palette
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

		[Fact]
		public void CreateBuilderMakesABuilderWithAFreshAction()
		{
			var info = new UpdateActionInfo(typeof(RestartWindowsAction));

			ActionBuilder first = info.CreateBuilder(null);
			ActionBuilder second = info.CreateBuilder(null);

			Assert.IsType<RestartWindowsActionBuilder>(first);
			Assert.IsType<RestartWindowsAction>(first.Action);
			Assert.NotSame(first.Action, second.Action);
			Assert.Equal(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.RestartWindowsActionBuilder_DefaultDisplayText, first.DisplayText);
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
				ui.Start();
				ui.Join();
				return (failure == null) ? null : failure.ToString();
			}

			public override object InitializeLifetimeService()
			{
				return null;
			}
		}

		[Theory]
		[MemberData(nameof(BuiltInActionTypes))]
		public void ActionReadBackFromTheProjectFileGivesAnEqualBuilder(string actionTypeName)
		{
			var project = new FakeProject();
			ActionBuilder builder = newBuilder(actionTypeName, project);
			builder.ValidateAction();
			var serializer = new ActionSerializer(ProjectNamespace);

			string xml = write(serializer, builder);
			ActionBuilder readBack;
			using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
			{
				ActionSerializationInfo info;
				UpdateAction action = serializer.Deserialize(reader, out info);
				readBack = UpdateActionInfo.CreateBuilderForAction(action, project, info.Description);
			}

			Assert.Equal(builder.GetType(), readBack.GetType());
			Assert.Equal(builder.Description, readBack.Description);
			Assert.Equal(builder.ValidationErrors.Select(e => e.ErrorText), readBack.ValidationErrors.Select(e => e.ErrorText));
			Assert.Equal(xml, write(serializer, readBack));
		}

		private static string write(ActionSerializer serializer, ActionBuilder builder)
		{
			var text = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(text, ActionSerializer.CreateWriterSettings()))
				serializer.Serialize(writer, builder.Action, "Action", new ActionSerializationInfo(builder.Description, false, string.Empty));
			return text.ToString();
		}

		[Fact]
		public void ActionOfAMissingAssemblyBecomesAnInvalidPlaceholder()
		{
			var project = new FakeProject();
			var serializer = new ActionSerializer(ProjectNamespace);
			string xml = write(serializer, newBuilder(nameof(RestartWindowsAction), project))
				.Replace(typeof(RestartWindowsAction).Assembly.GetName().Name + ",", "Missing.Actions,");

			ActionBuilder builder;
			using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
			{
				ActionSerializationInfo info;
				PlaceholderAction placeholder = serializer.DeserializeAsPlaceholder(reader, out info);
				builder = UpdateActionInfo.CreateBuilderForAction(placeholder, project, info.Description);
			}

			PlaceholderActionBuilder placeholderBuilder = Assert.IsType<PlaceholderActionBuilder>(builder);
			Assert.Equal("Missing.Actions", placeholderBuilder.OriginalActionAssemblyName.Name);
			Assert.False(builder.IsValid);
			PlaceholderReason reason;
			Exception exception;
			Assert.Null(placeholderBuilder.TryCreateOriginalAction(serializer, out reason, out exception));
			Assert.Equal(PlaceholderReason.Assembly, reason);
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
