/*
 * Provides the design-time builder for an action that finds a service by name and stores the
 * result in a shared property. The display text embeds the searched name, validation requires both
 * the name and the target property, and a Windows Forms editor is shown on request. Invalidate
 * refreshes the text, revalidates, and raises ActionChanged, so a list showing the action sees the
 * new name and errors together.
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
  internal class FindServiceByNameActionBuilder : ActionBuilder
  {
    public FindServiceByNameActionBuilder()
      : base()
    {
    }

    public FindServiceByNameAction Action
    {
      get
      {
        return (FindServiceByNameAction)base.Action;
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
    /// Order matters: the text is refreshed before validation, so listeners notified by
    /// OnActionChanged see both the current text and the current errors.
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
      // A null name formats as an empty string, giving "Find Service by Name: " with nothing after
      // the colon until a name is entered.
      this.DisplayText = string.Format(CultureInfo.CurrentCulture, "Find Service by Name: {0}", this.Action.ServiceNameToSearchFor);
    }
    #endregion

    #region ValidateActionCore
    protected override void ValidateActionCore(Ralbevio.LannoRex.Update.Engine.Core.Design.ValidationErrorCollection errors)
    {
      // Each missing value adds its own error, so an untouched action reports two errors.
      if (string.IsNullOrEmpty(this.Action.ServiceNameToSearchFor))
      {
        errors.AddError("A Service Name to search for is required.");
      }
      if (string.IsNullOrEmpty(this.Action.SPToReadResultTo))
      {
        errors.AddError("A Shared Property to read into is required.");
      }
    }
    #endregion

    #region StartEditingAction
    /// <summary>
    /// Without a provider or the editor service this returns silently, and no editor appears.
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
        FindServiceByNameActionBuilderEditor editor = new FindServiceByNameActionBuilderEditor();
        editor.Builder = this;
        wfaes.ShowControl(editor);
      }
    }
    #endregion
  }
}
