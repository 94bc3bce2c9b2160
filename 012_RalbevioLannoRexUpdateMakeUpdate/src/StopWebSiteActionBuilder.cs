/*
 * Opens a StopWebSiteActionEditor bound to this builder through the editor service; Invalidate
 * does nothing beyond rerunning validation.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  using System;
  using Ralbevio.LannoRex.Update.Engine;
  using Ralbevio.LannoRex.Update.Engine.Core.Design;

  [Serializable]
  [PreserveVisibleNames]
  internal sealed class StopWebSiteActionBuilder : ActionBuilder
  {
    public StopWebSiteActionBuilder()
    {
    }

    public new StopWebSiteAction Action
    {
      get { return (StopWebSiteAction)base.Action; }
    }

    public override void StartEditingAction(System.IServiceProvider provider)
    {
      if (provider == null)
        return;

      // A service of another type makes this direct cast throw InvalidCastException; when no
      // service is registered, the null result simply skips the editor.
      IWindowsFormsActionEditorService service = (IWindowsFormsActionEditorService)
        (provider.GetService(typeof(IWindowsFormsActionEditorService)));

      if (service != null)
      {

        StopWebSiteActionEditor editor = new StopWebSiteActionEditor();
        editor.Builder = this;
        service.ShowControl(editor);
      }
    }

    public void Invalidate()
    {
      this.ValidateAction();
    }
  }
}
