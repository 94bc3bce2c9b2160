namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.Globalization;
  using System.IO;
  using System.Windows.Forms;

  using Ralbevio.LannoRex.Update.Engine;
  using Ralbevio.LannoRex.Update.Engine.Core.Design;

  /// <summary>
  /// Defines a builder class that encapsulates a
  /// <see cref="CreateFileShortcutAction"/>
  /// .
  /// </summary>
  [PreserveVisibleNames]
  [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Reviewed.")]
  internal class CreateFileShortcutActionBuilder : ActionBuilder
  {
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="CreateFileShortcutActionBuilder"/>
    /// class.
    /// </summary>
    public CreateFileShortcutActionBuilder()
    {
    }

    /// <summary>
    /// Gets the current action instance cast to type
    /// <see cref="CreateFileShortcutAction"/>
    /// .
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Reviewed.")]
    public new CreateFileShortcutAction Action
    {
      get
      {
        // The cast throws InvalidCastException unless the base action is a
        // CreateFileShortcutAction.
        return (CreateFileShortcutAction)base.Action;
      }
    }

    /// <summary>
    /// When overridden in a derived class, initializes a new action instance,
    /// at which point the
    /// <see cref="ActionBuilder.Action"/>
    /// property is guaranteed to be set.
    /// </summary>
    protected override void InitializeNewAction()
    {
      initialize();
    }

    /// <summary>
    /// When overridden in a derived class, initializes an action instance that
    /// was previously read from a setup definition file, at which point the
    /// <see cref="ActionBuilder.Action"/>
    /// property is guaranteed to be set.
    /// </summary>
    protected override void InitializeExistingAction()
    {
      initialize();
    }

    private void initialize()
    {
      resetDisplayText();
    }

    /// <summary>
    /// The label depends on the shortcut target, so it is rebuilt before validation runs and before
    /// the change is raised.
    /// </summary>
    internal void Invalidate()
    {
      resetDisplayText();

      base.ValidateAction();
      OnActionChanged(EventArgs.Empty);
    }

    private void resetDisplayText()
    {
      // The label shows the target's base folder display name and its subpath.
      DisplayText = string.Format(CultureInfo.CurrentCulture,
        Properties.Resources.CreateFileShortcutActionBuilder_DefaultDisplayText,
        UIUtility.GetEnumDisplayName(Action.ShortcutTarget.Base),
        Action.ShortcutTarget.SubPath);
    }

    /// <summary>
    /// When overridden in a derived class, performs any pre-build steps necessary to initialize resources that will
    /// be used during the build process.
    /// </summary> 
    /// <param name="context">The build context in which the build action takes place.</param>
    public override void PrepareForBuild(BuildContext context)
    {
      LogHelper.WriteLine(context, Properties.Resources.CreateFileShortcutActionBuilder_Log_ShortcutLocationFormat,
        LogHelper.GetFileDisplayName(Action.ShortcutLocation));

      // The resource key is "ExistingShortcutFoundBehavior_" plus the enum member name; a member
      // with no matching resource logs null.
      LogHelper.WriteLine(context, Properties.Resources.CreateFileShortcutActionBuilder_Log_ExistingShortcutFoundBehaviorFormat,
         Properties.Resources.ResourceManager.GetString("ExistingShortcutFoundBehavior_" + Action.ExistingShortcutFoundBehavior.ToString()));

      if (!string.IsNullOrEmpty(Action.Arguments))
        LogHelper.WriteLine(context, Properties.Resources.CreateFileShortcutActionBuilder_Log_ArgumentsFormat, Action.Arguments);

      // The application folder with an empty subpath counts as the default and is not logged; any
      // other base, or any subpath, is logged.
      if ((Action.WorkingDirectory.Base != TargetFolderBase.ApplicationFolder) || !string.IsNullOrEmpty(Action.WorkingDirectory.SubPath))
        LogHelper.WriteLine(context, Properties.Resources.CreateFileShortcutActionBuilder_Log_WorkingDirectoryFormat, LogHelper.GetFileDisplayName(Action.WorkingDirectory));

      // Only a window state other than Normal is logged; the resource key is built from the enum
      // name.
      if (Action.InitialState != ShortcutInitialWindowState.Normal)
        LogHelper.WriteLine(context, Properties.Resources.CreateFileShortcutActionBuilder_Log_InitialStateFormat,
          Properties.Resources.ResourceManager.GetString("ShortcutInitialWindowState_" + Action.InitialState.ToString()));

      if (!string.IsNullOrEmpty(Action.ShortcutDescription))
        LogHelper.WriteLine(context, Properties.Resources.CreateFileShortcutActionBuilder_Log_DescriptionFormat, Action.ShortcutDescription);

      // The icon source and index are only logged when the source differs from the default, the
      // application folder with no subpath.
      if ((Action.IconSource.Base != TargetFolderBase.ApplicationFolder) || !string.IsNullOrEmpty(Action.IconSource.SubPath))
      {
        LogHelper.WriteLine(context, Properties.Resources.CreateFileShortcutActionBuilder_Log_IconSourceFormat,
          Action.IconIndex, LogHelper.GetFileDisplayName(Action.IconSource));
      }
    }

    /// <summary>
    /// When overridden in a derived class, checks the action for any errors,
    /// and populates the specified
    /// <paramref name="errors"/>
    /// collection as appropriate.
    /// </summary>
    /// <param name="errors">The collection of validation errors in which to store the results.</param>
    protected override void ValidateActionCore(ValidationErrorCollection errors)
    {
      // The shortcut location must name a file: an empty subpath, or one ending in a separator
      // such as "Menu\", fails.
      if (string.IsNullOrEmpty(Action.ShortcutLocation.SubPath) || isDirectory(Action.ShortcutLocation.SubPath))
        errors.AddError(Properties.Resources.CreateFileShortcutActionBuilder_Error_LocationRequired);

      // A target in the application folder needs a subpath; any other base folder passes even with
      // an empty subpath.
      if (Action.ShortcutTarget.Base == TargetFolderBase.ApplicationFolder && string.IsNullOrEmpty(Action.ShortcutTarget.SubPath))
        errors.AddError(Properties.Resources.CreateFileShortcutActionBuilder_Error_TargetRequired);

      // The && binds tighter than ||, so a subpath ending in a separator fails whatever its base;
      // an empty subpath fails only outside the application folder.
      if ((Action.IconSource.Base != TargetFolderBase.ApplicationFolder) && string.IsNullOrEmpty(Action.IconSource.SubPath) || isDirectory(Action.IconSource.SubPath))
        errors.AddError(Properties.Resources.CreateFileShortcutActionBuilder_Error_IconSourceMustBeFile);
    }

    /// <summary>
    /// This tests only for a trailing separator, so "a\b" is a file and "a\b\" is a directory. An
    /// empty or null path returns false, and nothing on disk is checked.
    /// </summary>
    private static bool isDirectory(string path)
    {
      return !string.IsNullOrEmpty(path) && (path.LastIndexOfAny(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) == (path.Length - 1));
    }

    /// <summary>
    /// When overridden in a derived class, begins editing the action.
    /// </summary> 
    /// <param name="provider">A service provider that allows access to environment services.</param>
    public override void StartEditingAction(IServiceProvider provider)
    {
      if (provider == null)
        return;

      var service = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
      if (service != null)
      {
        var uiEditor = new CreateFileShortcutActionBuilderEditor();
        uiEditor.Builder = this;
        service.ShowControl(uiEditor);
      }
    }
  }
}
