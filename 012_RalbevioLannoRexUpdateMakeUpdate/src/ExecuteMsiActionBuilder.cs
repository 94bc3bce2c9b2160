namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.Globalization;
  using System.Windows.Forms;

  using Ralbevio.LannoRex.Update.Engine;
  using Ralbevio.LannoRex.Update.Engine.Core.Design;

  /// <summary>
  /// Defines a builder class that encapsulates a
  /// <see cref="ExecuteMsiAction"/>
  /// .
  /// </summary>
  [PreserveVisibleNames]
  [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Reviewed.")]
  internal class ExecuteMsiActionBuilder : ActionBuilder
  {
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ExecuteMsiActionBuilder"/>
    /// class.
    /// </summary>
    public ExecuteMsiActionBuilder()
    {
    }

    /// <summary>
    /// Gets the current action instance cast to type
    /// <see cref="ExecuteMsiAction"/>
    /// .
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Reviewed.")]
    public new ExecuteMsiAction Action
    {
      get
      {
        // The cast throws InvalidCastException unless the base action is an ExecuteMsiAction.
        return (ExecuteMsiAction)base.Action;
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
    /// The label is rebuilt, then validation runs, then the change is raised, so listeners see
    /// current errors.
    /// </summary>
    internal void Invalidate()
    {
      resetDisplayText();

      base.ValidateAction();
      OnActionChanged(EventArgs.Empty);
    }

    private void resetDisplayText()
    {
      DisplayText = string.Format(CultureInfo.CurrentCulture,
        Properties.Resources.ExecuteMsiActionBuilder_DefaultDisplayText);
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
      if (string.IsNullOrEmpty(Action.ExecuteCommandLine))
        errors.AddError(Properties.Resources.ExecuteMsiActionBuilder_NoCommandLine);

      // This reuses the run-command-line message for a stored exit code with no property name.
      if (Action.StoreExitCode && string.IsNullOrEmpty(Action.ExitCodeSharedPropertyName))
        errors.AddError(Properties.Resources.RunCommandLineActionBuilder_MissingExitCodePropertyName);
    }

    /// <summary>
    /// When overridden in a derived class, performs any pre-build steps necessary to initialize resources that will
    /// be used during the build process.
    /// </summary> 
    /// <param name="context">The build context in which the build action takes place.</param>
    public override void PrepareForBuild(BuildContext context)
    {
      LogHelper.WriteLine(context, Properties.Resources.ExecuteRollbackActionBuilder_Log_ExecuteCommandLineFormat, Action.ExecuteCommandLine);

      // The resource key is built from the enum name, e.g. "MsiFailureBehavior_" plus the member
      // name; renaming a member without adding its resource leaves a null in the log line.
      LogHelper.WriteLine(context, Properties.Resources.ExecuteMsiActionBuilder_Log_FailureBehaviorFormat,
        Properties.Resources.ResourceManager.GetString("MsiFailureBehavior_" + Action.FailureBehavior.ToString()));

      if (!string.IsNullOrEmpty(Action.RollbackCommandLine))
        LogHelper.WriteLine(context, Properties.Resources.ExecuteRollbackActionBuilder_Log_RollbackCommandLineFormat, Action.RollbackCommandLine);

      // The && binds tighter than ||; the folder is logged when either the execute or the rollback
      // line holds "<path>", in any case.
      if (Action.ExecuteCommandLine != null && Action.ExecuteCommandLine.IndexOf("<path>", StringComparison.OrdinalIgnoreCase) >= 0 ||
        (Action.RollbackCommandLine != null && Action.RollbackCommandLine.IndexOf("<path>", StringComparison.OrdinalIgnoreCase) >= 0))
      {
        LogHelper.WriteLine(context, Properties.Resources.ExecuteRollbackActionBuilder_Log_TargetFolderFormat, LogHelper.GetFileDisplayName(Action.TargetFolder));
      }

      // This line is formatted with the current culture and is not a resource, unlike the other
      // log lines.
      if (Action.StoreExitCode)
        LogHelper.WriteLine(context, string.Format("Storing Exit Code in Shared Property: {0}", Action.ExitCodeSharedPropertyName));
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
        var uiEditor = new ExecuteMsiActionBuilderEditor();
        uiEditor.Builder = this;
        service.ShowControl(uiEditor);
      }
    }
  }
}
