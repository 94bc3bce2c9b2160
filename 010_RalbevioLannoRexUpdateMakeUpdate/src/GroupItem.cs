/*
 * Wraps an action palette item with a settable filtered flag; the wrapped item is fixed once
 * constructed.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI {
  using Ralbevio.LannoRex.Update.Engine.Core.Design;

  class GroupItem {

    private ActionPaletteItem mPaletteItem;

    public bool IsFiltered { get; set; }
    public ActionPaletteItem PaletteItem { get { return mPaletteItem; } }

    public GroupItem(ActionPaletteItem paletteItem) {
      mPaletteItem = paletteItem;
    }

  }

}
