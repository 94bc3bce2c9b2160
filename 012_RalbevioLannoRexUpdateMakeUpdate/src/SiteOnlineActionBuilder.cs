/*
 * Has the editor service show a SiteOnlineActionEditor bound to this builder; Invalidate only
 * revalidates, without touching display text or raising a change event.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  using System;
  using Ralbevio.LannoRex.Update.Engine;
  using Ralbevio.LannoRex.Update.Engine.Core.Design;

  [Serializable]
  [PreserveVisibleNames]
  internal class SiteOnlineActionBuilder : ActionBuilder
  {
    public SiteOnlineActionBuilder()
    {
    }

    public new SiteOnlineAction Action
    {
      get { return (SiteOnlineAction)base.Action; }
    }

    public override void StartEditingAction(System.IServiceProvider provider)
    {
      if (provider == null)
        return;

      // A direct cast, unlike as, throws InvalidCastException if the service is some other type; a
      // null result passes through and is skipped.
      IWindowsFormsActionEditorService service = (IWindowsFormsActionEditorService)
        (provider.GetService(typeof(IWindowsFormsActionEditorService)));

      if (service != null)
      {

        SiteOnlineActionEditor editor = new SiteOnlineActionEditor();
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
