/*
 * Marks drag and build-list move data as coming from this application by comparing its DragId with
 * one GUID made per process.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI {
  using System;

  internal static class DragUtility {

    /// <summary>
    /// Made fresh on each start, so ids from another instance or run differ.
    /// </summary>
    private static readonly Guid mApplicationDragId = Guid.NewGuid();

    public static Guid ApplicationDragId {
      get { return mApplicationDragId; }
    }

    public static bool IsApplicationItem(ActionDragInfo dragInfo) {
      return dragInfo.DragId == ApplicationDragId;
    }

    public static bool IsApplicationItem(ActionBuildListMoveInfo moveInfo) {
      return moveInfo.DragId == ApplicationDragId;
    }

  }

}
