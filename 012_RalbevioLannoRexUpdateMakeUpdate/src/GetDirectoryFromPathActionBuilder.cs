/*
 * Provides the design-time builder for an action that reads a path from one shared property and
 * writes its directory part to another. It sets no display text of its own. Validation requires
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
  internal class GetDirectoryFromPathActionBuilder : ActionBuilder
  {
    public GetDirectoryFromPathActionBuilder()
      : base()
    {
    }

    public GetDirectoryFromPathAction Action
    {
      get
      {
        return (GetDirectoryFromPathAction)base.Action;
      }
    }

    #region invalidate
    /// <summary>
    /// Validation runs before the change event, so listeners see current errors.
    /// </summary>
    internal void Invalidate()
    {
      this.ValidateAction();
      this.OnActionChanged(EventArgs.Empty);
    }
    #endregion

    #region ValidateActionCore
    /// <summary>
    /// Null and empty names both count as missing; with both unset, two errors are added.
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
    /// Returns without effect if there is no provider or no editor service.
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
        GetDirectoryFromPathActionBuilderEditor editor = new GetDirectoryFromPathActionBuilderEditor();
        editor.Builder = this;
        wfaes.ShowControl(editor);
      }
    }
    #endregion
  }
}
