/*
 * Edits an action that runs another action list of the same project, named by ListName. The
 * project comes in through IProjectReferenceActionBuilder and is used only during validation, to
 * confirm that the named list exists. Display text comes from a resource format for both new and
 * loaded actions. Invalidate refreshes the text, the validation and the change notification, in
 * that order.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  using System;
  using System.Globalization;
  using Ralbevio.LannoRex.Update.Engine;
  using Ralbevio.LannoRex.Update.Engine.Core.Design;
  using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

  [PreserveVisibleNames]
  internal class RunActionListActionBuilder : ActionBuilder, IProjectReferenceActionBuilder
  {
    /// <summary>
    /// Set only through the interface setter; until then it is null, and every non-empty ListName
    /// fails validation.
    /// </summary>
    private IActionProject mProject;

    public RunActionListActionBuilder()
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

    public RunActionListAction Action
    {
      get { return (RunActionListAction)base.Action; }
    }

    protected override void InitializeNewAction()
    {
      this.initialize();
    }

    protected override void InitializeExistingAction()
    {
      this.initialize();
    }

    private void initialize()
    {
      this.resetDisplayText();
    }

    private void resetDisplayText()
    {
      this.DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.RunActionListActionBuilder_DefaultDisplayText, this.Action.ListName);
    }

    internal void Invalidate()
    {
      //Tell everyone that we did a redraw.
      this.resetDisplayText();
      this.ValidateAction();
      this.OnActionChanged(EventArgs.Empty);
    }

    protected override void ValidateActionCore(ValidationErrorCollection errors)
    {
      // An empty name reports only the missing-name error and skips the existence search.
      if (string.IsNullOrEmpty(Action.ListName))
      {
        errors.AddError(Resources.RunActionListActionBuilder_Error_ListNameMissing);
      }
      else
      {
        //We want to make sure the target ListName does indeed exist.
        //Search through the list - if you don't find it, add an error.
        bool exists = false;
        // With no project, exists stays false, so a ListName that is set still gets the bad-name
        // error.
        if (this.mProject != null)
        {
          foreach (ProjectActionList list in this.mProject.ActionLists)
          {
            // Names are compared ordinally without case, so "Main" matches a list called "MAIN";
            // the loop stops at the first match.
            if (string.Compare(list.Name, this.Action.ListName, StringComparison.OrdinalIgnoreCase) == 0)
            {
              exists = true;
              break;
            }
          }
        }

        if (!exists)
        {
          errors.AddError(string.Format(CultureInfo.CurrentCulture, Resources.RunActionListActionBuilder_Error_BadListNameFormat, Action.ListName));
        }
      }
    }

    public override void StartEditingAction(System.IServiceProvider provider)
    {
      if (provider == null)
        return;

      IWindowsFormsActionEditorService service = provider.GetService(typeof(IWindowsFormsActionEditorService))
        as IWindowsFormsActionEditorService;

      if (service != null)
      {
        RunActionListActionBuilderEditor editor = new RunActionListActionBuilderEditor();
        editor.Builder = this;
        service.ShowControl(editor);
      }
    }
  }
}
