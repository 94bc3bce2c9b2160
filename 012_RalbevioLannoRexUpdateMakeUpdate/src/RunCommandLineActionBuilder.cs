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
  /// <see cref="RunCommandLineAction"/>
  /// .
  /// </summary>
  [PreserveVisibleNames]
  [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Reviewed.")]
  internal class RunCommandLineActionBuilder : ActionBuilder
  {
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="RunCommandLineActionBuilder"/>
    /// class.
    /// </summary>
    public RunCommandLineActionBuilder()
    {
    }

    /// <summary>
    /// Gets the current action instance cast to type
    /// <see cref="RunCommandLineAction"/>
    /// .
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Reviewed.")]
    public new RunCommandLineAction Action
    {
      get
      {
        // The cast throws InvalidCastException if the base action is any other type, so this
        // builder must only ever be paired with a RunCommandLineAction.
        return (RunCommandLineAction)base.Action;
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
    /// Editors call this after changing a field: the label is rebuilt first, then validation runs,
    /// then listeners hear of the change, so they see current errors.
    /// </summary>
    internal void Invalidate()
    {
      resetDisplayText();

      base.ValidateAction();
      OnActionChanged(EventArgs.Empty);
    }

    private void resetDisplayText()
    {
      // The label takes no action fields, so it stays the same whatever the command line holds; a
      // resource with placeholders would need arguments passed here.
      DisplayText = string.Format(CultureInfo.CurrentCulture,
        Properties.Resources.RunCommandLineActionBuilder_DefaultDisplayText);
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
        errors.AddError(Properties.Resources.RunCommandLineActionBuilder_NoCommandLine);

      // The exit code is only checked when it is stored; an empty property name alone is not an
      // error.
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

      if (!string.IsNullOrEmpty(Action.RollbackCommandLine))
        LogHelper.WriteLine(context, Properties.Resources.ExecuteRollbackActionBuilder_Log_RollbackCommandLineFormat, Action.RollbackCommandLine);

      // The && binds tighter than ||, so each side tests one command line; the folder is logged
      // when either line holds the token, compared case-insensitively.
      if (Action.ExecuteCommandLine != null && Action.ExecuteCommandLine.IndexOf("<path1>", StringComparison.OrdinalIgnoreCase) >= 0 ||
        (Action.RollbackCommandLine != null && Action.RollbackCommandLine.IndexOf("<path1>", StringComparison.OrdinalIgnoreCase) >= 0))
      {
        LogHelper.WriteLine(context, Properties.Resources.ExecuteRollbackActionBuilder_Log_TargetFolder1Format, LogHelper.GetFileDisplayName(Action.TargetFolder1));
      }

      // Same test as for the first folder, for the second token; a line naming both tokens logs
      // both folders.
      if (Action.ExecuteCommandLine != null && Action.ExecuteCommandLine.IndexOf("<path2>", StringComparison.OrdinalIgnoreCase) >= 0 ||
        (Action.RollbackCommandLine != null && Action.RollbackCommandLine.IndexOf("<path2>", StringComparison.OrdinalIgnoreCase) >= 0))
      {
        LogHelper.WriteLine(context, Properties.Resources.ExecuteRollbackActionBuilder_Log_TargetFolder2Format, LogHelper.GetFileDisplayName(Action.TargetFolder2));
      }

      using (LogHelper.CreateLogSection(context, Properties.Resources.RunCommandLineActionBuilder_Log_ExitCodeHeader))
      {
        // Abort takes precedence: when it is set, a stored property name is not logged even if
        // StoreExitCode is also true.
        if (Action.AbortWithNonZeroExitCode)
          LogHelper.WriteLine(context, Properties.Resources.RunCommandLineActionBuilder_Log_ExitCode_AbortIfNonZero);
        else if (Action.StoreExitCode)
          LogHelper.WriteLine(context, Properties.Resources.RunCommandLineActionBuilder_Log_ExitCode_StoreFormat, Action.ExitCodeSharedPropertyName);
        else
          LogHelper.WriteLine(context, Properties.Resources.RunCommandLineActionBuilder_Log_ExitCode_Ignore);
      }
    }

    /// <summary>
    /// When overridden in a derived class, begins editing the action.
    /// </summary> 
    /// <param name="provider">A service provider that allows access to environment services.</param>
    public override void StartEditingAction(IServiceProvider provider)
    {
      // With no provider or no editor service, editing silently does nothing.
      if (provider == null)
        return;

      var service = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
      if (service != null)
      {
        var uiEditor = new RunCommandLineActionBuilderEditor();
        uiEditor.Builder = this;
        service.ShowControl(uiEditor);
      }
    }
  }
}
