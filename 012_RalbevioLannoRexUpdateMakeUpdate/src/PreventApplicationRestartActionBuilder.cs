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
  /// <see cref="PreventApplicationRestartAction"/>
  /// .
  /// </summary>
  [PreserveVisibleNames]
  [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Reviewed.")]
  internal class PreventApplicationRestartActionBuilder : ActionBuilder
  {
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="PreventApplicationRestartActionBuilder"/>
    /// class.
    /// </summary>
    public PreventApplicationRestartActionBuilder()
    {
    }

    /// <summary>
    /// Gets the current action instance cast to type
    /// <see cref="PreventApplicationRestartAction"/>
    /// .
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Reviewed.")]
    public new PreventApplicationRestartAction Action
    {
      get
      {
        // The cast throws InvalidCastException unless the base action is a
        // PreventApplicationRestartAction.
        return (PreventApplicationRestartAction)base.Action;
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
    /// fresh errors. No ValidateActionCore override is shown here, so this builder adds no errors
    /// of its own.
    /// </summary>
    internal void Invalidate()
    {
      resetDisplayText();

      base.ValidateAction();
      OnActionChanged(EventArgs.Empty);
    }

    private void resetDisplayText()
    {
      // The label uses no action fields, so editing never changes it.
      DisplayText = string.Format(CultureInfo.CurrentCulture,
        Properties.Resources.PreventApplicationRestartActionBuilder_DefaultDisplayText);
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
        var uiEditor = new PreventApplicationRestartActionBuilderEditor();
        uiEditor.Builder = this;
        service.ShowControl(uiEditor);
      }
    }
  }
}
