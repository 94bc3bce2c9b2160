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
  /// <see cref="RegisterAssemblyAction"/>
  /// .
  /// </summary>
  [PreserveVisibleNames]
  [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Reviewed.")]
  internal class RegisterAssemblyActionBuilder : ActionBuilder
  {
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="RegisterAssemblyActionBuilder"/>
    /// class.
    /// </summary>
    public RegisterAssemblyActionBuilder()
    {
    }

    /// <summary>
    /// Gets the current action instance cast to type
    /// <see cref="RegisterAssemblyAction"/>
    /// .
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Reviewed.")]
    public new RegisterAssemblyAction Action
    {
      get
      {
        // The cast throws InvalidCastException unless the base action is a RegisterAssemblyAction.
        return (RegisterAssemblyAction)base.Action;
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
    /// The label is rebuilt, then validation runs, then the change is raised, in that order, so
    /// listeners see current errors.
    /// </summary>
    internal void Invalidate()
    {
      resetDisplayText();

      base.ValidateAction();
      OnActionChanged(EventArgs.Empty);
    }

    private void resetDisplayText()
    {
      // The label takes no action fields and stays constant.
      DisplayText = string.Format(CultureInfo.CurrentCulture,
        Properties.Resources.RegisterAssemblyActionBuilder_DefaultDisplayText);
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
      // Only an empty command line is an error; the rollback line and target folder are never
      // checked.
      if (string.IsNullOrEmpty(Action.ExecuteCommandLine))
        errors.AddError(Properties.Resources.RegisterAssemblyActionBuilder_NoCommandLine);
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

      // The && binds tighter than ||, so each side tests one command line. The folder is logged
      // only if "<path>" appears in either line, matched case-insensitively.
      if (Action.ExecuteCommandLine != null && Action.ExecuteCommandLine.IndexOf("<path>", StringComparison.OrdinalIgnoreCase) >= 0 ||
        (Action.RollbackCommandLine != null && Action.RollbackCommandLine.IndexOf("<path>", StringComparison.OrdinalIgnoreCase) >= 0))
      {
        LogHelper.WriteLine(context, Properties.Resources.ExecuteRollbackActionBuilder_Log_TargetFolderFormat, LogHelper.GetFileDisplayName(Action.TargetFolder));
      }

      // Only the non-default 32-bit choice is logged.
      if (Action.Force32Bit)
        LogHelper.WriteLine(context, Properties.Resources.RegisterAssemblyActionBuilder_Log_Force32Bit);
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
        var uiEditor = new RegisterAssemblyActionBuilderEditor();
        uiEditor.Builder = this;
        service.ShowControl(uiEditor);
      }
    }
  }
}
