/*
 * Shows a StartWebSiteActionEditor bound to this builder through the editor service; Invalidate
 * reruns validation only, leaving display text and change events alone.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  using System;
  using Ralbevio.LannoRex.Update.Engine;
  using Ralbevio.LannoRex.Update.Engine.Core.Design;

  [Serializable]
  [PreserveVisibleNames]
  internal sealed class StartWebSiteActionBuilder : ActionBuilder
  {
    public StartWebSiteActionBuilder()
    {
    }

    public new StartWebSiteAction Action
    {
      get { return (StartWebSiteAction)base.Action; }
    }

    public override void StartEditingAction(System.IServiceProvider provider)
    {
      if (provider == null)
        return;

      // Because this is a direct cast, a service of the wrong type throws here, while a missing
      // service yields null and shows nothing.
      IWindowsFormsActionEditorService service = (IWindowsFormsActionEditorService)
        (provider.GetService(typeof(IWindowsFormsActionEditorService)));

      if (service != null)
      {

        StartWebSiteActionEditor editor = new StartWebSiteActionEditor();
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
