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
  /// <see cref="ReplacePublicKeyAction"/>
  /// .
  /// </summary>
  [PreserveVisibleNames]
  [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Reviewed.")]
  internal class ReplacePublicKeyActionBuilder : ActionBuilder, IProjectReferenceActionBuilder
  {
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ReplacePublicKeyActionBuilder"/>
    /// class.
    /// </summary>
    public ReplacePublicKeyActionBuilder()
    {
    }

    /// <summary>
    /// Gets the current action instance cast to type
    /// <see cref="ReplacePublicKeyAction"/>
    /// .
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Reviewed.")]
    public new ReplacePublicKeyAction Action
    {
      get
      {
        // The cast throws InvalidCastException unless the base action is a ReplacePublicKeyAction.
        return (ReplacePublicKeyAction)base.Action;
      }
    }

    /// <summary>
    /// This reads through the explicit interface property; it is null until the owner assigns a
    /// project.
    /// </summary>
    internal IActionProject Project { get { return ((IProjectReferenceActionBuilder)this).Project; } }

    private IActionProject mProject;
    IActionProject IProjectReferenceActionBuilder.Project
    {
      get
      {
        return mProject;
      }
      set
      {
        mProject = value;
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
        Properties.Resources.ReplacePublicKeyActionBuilder_DefaultDisplayText);
    }

    /// <summary>
    /// When overridden in a derived class, performs any pre-build steps necessary to initialize resources that will
    /// be used during the build process.
    /// </summary> 
    /// <param name="context">The build context in which the build action takes place.</param>
    public override void PrepareForBuild(BuildContext context)
    {
      // The old key is copied from the project only for the build; this throws if no project has
      // been assigned.
      Action.OldKey = Project.PublicKey;
      LogHelper.WriteLine(context, Properties.Resources.ReplacePublicKeyActionBuilder_Log_NewKeyFormat, Action.NewKey);
    }

    /// <summary>
    /// When overridden in a derived class, performs any post-build steps necessary to release resources acquired during
    /// the build process.
    /// </summary>
    /// <param name="context">The build context in which the build action takes place.</param>
    public override void CleanupAfterBuild(BuildContext context)
    {
      // The old key is cleared after the build, so it only holds a value from PrepareForBuild
      // until cleanup.
      Action.OldKey = string.Empty;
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
      // Only the presence of a new key is checked, not its format.
      if (string.IsNullOrEmpty(Action.NewKey))
        errors.AddError(Properties.Resources.ReplacePublicKeyActionBuilder_NoKey);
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
        var uiEditor = new ReplacePublicKeyActionBuilderEditor();
        uiEditor.Builder = this;
        service.ShowControl(uiEditor);
      }
    }
  }
}
