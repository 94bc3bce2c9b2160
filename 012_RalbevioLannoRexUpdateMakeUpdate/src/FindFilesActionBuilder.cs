/*
 * Provides the design-time builder for a find-files action. It sets a fixed display text, requires
 * both a search pattern and the name of a shared property that receives the results, and opens a
 * Windows Forms editor. The editor calls Invalidate after edits, which refreshes the text,
 * revalidates, and raises the change event in that order.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  internal class FindFilesActionBuilder : ActionBuilder
  {
    public FindFilesActionBuilder()
      : base()
    {
    }

    public FindFilesAction Action
    {
      get
      {
        return (FindFilesAction)base.Action;
      }
    }

    #region InitializeNewAction
    /// <summary>
    /// Only InitializeNewAction is overridden here, so the text is set when a new action is
    /// created.
    /// </summary>
    protected override void InitializeNewAction()
    {
      initialize();
    }
    #endregion

    #region initialize
    private void initialize()
    {
      this.resetDisplayText();
    }
    #endregion

    #region invalidate
    internal void Invalidate()
    {
      this.resetDisplayText();
      this.ValidateAction();
      this.OnActionChanged(EventArgs.Empty);
    }
    #endregion

    #region resetDisplayText
    private void resetDisplayText()
    {
      // With no format arguments, string.Format returns the literal unchanged.
      this.DisplayText = string.Format(CultureInfo.CurrentCulture, "Find files in folder");
    }
    #endregion

    #region ValidateActionCore
    protected override void ValidateActionCore(Ralbevio.LannoRex.Update.Engine.Core.Design.ValidationErrorCollection errors)
    {
      // Null and empty values are both rejected, and the two checks are independent, so both
      // errors can be reported together.
      if (string.IsNullOrEmpty(this.Action.SearchPattern))
      {
        errors.AddError("A search pattern is required.");
      }
	
	  if (string.IsNullOrEmpty(this.Action.SPForResults))
	  {
		errors.AddError("A shared property for results is required.");
	  }
    }
    #endregion

    #region StartEditingAction
    public override void StartEditingAction(IServiceProvider provider)
    {
      if (provider == null)
      {
        return;
      }

      IWindowsFormsActionEditorService wfaes = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
      if (wfaes != null)
      {
        // The builder is assigned after construction, so the editor must not use it in its
        // constructor.
        FindFilesActionBuilderEditor editor = new FindFilesActionBuilderEditor();
        editor.Builder = this;
        wfaes.ShowControl(editor);
      }
    }
    #endregion
  }
}
