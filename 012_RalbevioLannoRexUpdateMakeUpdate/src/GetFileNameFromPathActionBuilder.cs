/*
 * Provides the design-time builder for an action that reads a path from one shared property and
 * writes its file-name part to another. It sets no display text of its own. Validation requires
 * both property names, and Invalidate revalidates and raises ActionChanged after the Windows Forms
 * editor changes the action.
 */
using System;
using System.Windows.Forms;

using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  [PreserveVisibleNamesAttribute]
  internal class GetFileNameFromPathActionBuilder : ActionBuilder
  {
    public GetFileNameFromPathActionBuilder()
      : base()
    {
    }

    public GetFileNameFromPathAction Action
    {
      get
      {
        return (GetFileNameFromPathAction)base.Action;
      }
    }

    #region invalidate
    /// <summary>
    /// Validation runs first, so handlers of the change event see up-to-date errors.
    /// </summary>
    internal void Invalidate()
    {
      this.ValidateAction();
      this.OnActionChanged(EventArgs.Empty);
    }
    #endregion

    #region ValidateActionCore
    /// <summary>
    /// Each empty or null name adds its own error, so both can appear together.
    /// </summary>
    protected override void ValidateActionCore(Ralbevio.LannoRex.Update.Engine.Core.Design.ValidationErrorCollection errors)
    {
      if (string.IsNullOrEmpty(this.Action.PathSP))
      {
        errors.AddError("A path shared property is required.");
      }
      if (string.IsNullOrEmpty(this.Action.ResultSP))
      {
        errors.AddError("A result shared property is required.");
      }
    }
    #endregion

    #region StartEditingAction
    /// <summary>
    /// The editor is shown only when a provider supplies the Windows Forms editor service.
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
        GetFileNameFromPathActionBuilderEditor editor = new GetFileNameFromPathActionBuilderEditor();
        editor.Builder = this;
        wfaes.ShowControl(editor);
      }
    }
    #endregion
  }
}
