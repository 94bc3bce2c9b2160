namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  using System;
  using Ralbevio.LannoRex.Update.Engine;
  using Ralbevio.LannoRex.Update.Engine.Core.Design;

  /// <summary>
  /// An action builder that leverages the RemoveServiceAction.
  /// </summary>
  [PreserveVisibleNames]
  internal class RemoveServiceActionBuilder : ActionBuilder
  {
    /// <summary>
    /// Creates a new instance of RemoveServiceActionBuilder
    /// </summary>
    public RemoveServiceActionBuilder()
    {

    }

    /// <summary>
    /// Gets the RemoveServiceAction that we're using to wrap the data
    /// we're working with.
    /// </summary>
    public RemoveServiceAction Action
    {
      // The cast assumes the base action is always a RemoveServiceAction.
      get { return (RemoveServiceAction)base.Action; }
    }

    /// <summary>
    /// Initializes a newly created action.
    /// </summary>
    protected override void InitializeNewAction()
    {
      this.initialize();
    }

    /// <summary>
    /// Order matters: the display text is refreshed before validation, and listeners are told only
    /// after both are current.
    /// </summary>
    internal void Invalidate()
    {
      this.resetDisplayText();
      this.ValidateAction();
      this.OnActionChanged(EventArgs.Empty);
    }

    private void initialize()
    {
      this.resetDisplayText();
    }

    private void resetDisplayText()
    {
      this.DisplayText = string.Format("Remove \"{0}\" service.", this.Action.ServiceName);
    }

    /// <summary>
    /// Keeps track of any errors that we encounter.
    /// </summary>
    /// <param name="errors">A collection with information about any
    /// possible errors.</param>
    protected override void ValidateActionCore(ValidationErrorCollection errors)
    {
      if (string.IsNullOrEmpty(this.Action.ServiceName))
        errors.AddError("No service name specified.");

            // A rollback account with no password is rejected, while a password without an account
            // is accepted.
            if (!String.IsNullOrEmpty(this.Action.RollbackAccount) && String.IsNullOrEmpty(this.Action.RollbackPassword))
                errors.AddError("Password must be specified if an account is provided.");
    }

    /// <summary>
    /// Only logs the service name; nothing is copied into the build directory for this step.
    /// </summary>
    public override void PrepareForBuild(BuildContext context)
    {
      LogHelper.WriteLine(context, "Service Name: {0}", this.Action.ServiceName);
    }

    /// <summary>
    /// A null provider or a host without the editor service simply shows no editor.
    /// </summary>
    public override void StartEditingAction(System.IServiceProvider provider)
    {
      if (provider == null)
        return;

      IWindowsFormsActionEditorService service = provider.GetService(typeof(IWindowsFormsActionEditorService))
        as IWindowsFormsActionEditorService;

      if (service != null)
      {
        RemoveServiceActionBuilderEditor editor = new RemoveServiceActionBuilderEditor();
        editor.Builder = this;
        service.ShowControl(editor);
      }
    }
  }
}
