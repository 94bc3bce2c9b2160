/*
 * Edits an action that runs a named action list once per item of a list held in a shared property.
 * The builder keeps the action's display text, reports missing settings, and opens an editor
 * control bound to itself. The editor calls Invalidate after a change, which rebuilds the text,
 * revalidates and raises the change event, in that order.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  using System;
  using Ralbevio.LannoRex.Update.Engine;
  using Ralbevio.LannoRex.Update.Engine.Core.Design;
  using Ralbevio.LannoRex.Update.Engine.Core;
  using System.Windows.Forms;

  [PreserveVisibleNames]
  internal class IterateActionListActionBuilder : ActionBuilder, IProjectReferenceActionBuilder
  {
    /// <summary>
    /// Project this builder belongs to; it is set only through the IProjectReferenceActionBuilder
    /// setter and is null until then.
    /// </summary>
    private IActionProject mProject;

    public IterateActionListActionBuilder()
      : base()
    {

    }

    internal IActionProject Project
    {
      get
      {
        return this.mProject;
      }
    }

    IActionProject IProjectReferenceActionBuilder.Project
    {
      get { return this.mProject; }
      set { this.mProject = value; }
    }

    public IterateActionListAction Action
    {
      get { return (IterateActionListAction)base.Action; }
    }

    protected override void InitializeNewAction()
    {
      this.initialize();
    }

    private void initialize()
    {
      this.resetDisplayText();
    }

    private void resetDisplayText()
    {
      // For ListToIterate "Files" and ActionListName "Copy" this yields "Iterate over Files, the
      // action list Copy"; a null value formats as empty text.
      this.DisplayText = string.Format("Iterate over {0}, the action list {1}", this.Action.ListToIterate, this.Action.ActionListName);
    }

    internal void Invalidate()
    {
      this.resetDisplayText();
      this.ValidateAction();
      this.OnActionChanged(EventArgs.Empty);
    }

    protected override void ValidateActionCore(ValidationErrorCollection errors)
    {
      // Each check adds its own error, so an action with all three settings empty reports three
      // errors.
      if (string.IsNullOrEmpty(this.Action.ActionListName))
        errors.AddError("An action list is required.");

      if (string.IsNullOrEmpty(this.Action.ListToIterate))
        errors.AddError("A Shared Property containing an IList collection is required.");

      if (string.IsNullOrEmpty(this.Action.ItemSPName))
        errors.AddError("A Shared Property to place the current list item is required.");
    }

    public override void StartEditingAction(System.IServiceProvider provider)
    {
      // With no provider, or no editor service available, nothing is shown and no error is raised.
      if (provider == null)
        return;

      IWindowsFormsActionEditorService service = provider.GetService(typeof(IWindowsFormsActionEditorService))
        as IWindowsFormsActionEditorService;

      if (service != null)
      {
        IterateActionListActionBuilderEditor editor = new IterateActionListActionBuilderEditor();
        editor.Builder = this;
        service.ShowControl(editor);
      }
    }
  }
}
