/*
 * Provides the design-time builder for an action that finds services by assembly name. It writes
 * two kinds of results into separate shared properties: directories and service names. The display
 * text embeds the assembly name. Validation requires the assembly name and both result property
 * names. Invalidate, called by the Windows Forms editor, refreshes the text, revalidates, and
 * raises ActionChanged.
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
  [PreserveVisibleNamesAttribute]
  internal class FindServicesByAssemblyActionBuilder : ActionBuilder
  {
    public FindServicesByAssemblyActionBuilder()
      : base()
    {
    }

    public FindServicesByAssemblyAction Action
    {
      get
      {
        return (FindServicesByAssemblyAction)base.Action;
      }
    }

    #region InitializeNewAction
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
    /// <summary>
    /// Text comes first, so the change notification carries both the updated label and the fresh
    /// validation result.
    /// </summary>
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
      // A null assembly name shows as empty after the colon, because string.Format treats a null
      // argument as an empty string.
      this.DisplayText = string.Format(CultureInfo.CurrentCulture, "Find Services by Assembly Name: {0}", this.Action.AssemblyToSearchFor);
    }
    #endregion

    #region ValidateActionCore
    /// <summary>
    /// The three checks run independently, so a new action with nothing filled in reports three
    /// errors, one for each missing value.
    /// </summary>
    protected override void ValidateActionCore(Ralbevio.LannoRex.Update.Engine.Core.Design.ValidationErrorCollection errors)
    {
      if (string.IsNullOrEmpty(this.Action.AssemblyToSearchFor))
      {
        errors.AddError("Assembly to search for is required.");
      }
      if (string.IsNullOrEmpty(this.Action.SPForDirectoryResults))
      {
        errors.AddError("A Directory Results Shared Property to read into is required.");
      }
      if (string.IsNullOrEmpty(this.Action.SPForServiceNameResults))
      {
        errors.AddError("A Service Names Shared Property to read into is required.");
      }
    }
    #endregion

    #region StartEditingAction
    /// <summary>
    /// The editor is created only when the service provider offers an
    /// IWindowsFormsActionEditorService; otherwise the call has no effect.
    /// </summary>
    public override void StartEditingAction(IServiceProvider provider)
    {
      if (provider == null)
      {
        return;
      }

      IWindowsFormsActionEditorService wfaes = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
      if (wfaes != null)
      {
        FindServicesByAssemblyActionBuilderEditor editor = new FindServicesByAssemblyActionBuilderEditor();
        editor.Builder = this;
        wfaes.ShowControl(editor);
      }
    }
    #endregion
  }
}
