using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that deletes a folder.
	/// </summary>
	[PreserveVisibleNames]
	internal class DeleteFolderActionBuilderEditor : SimpleActionBuilderEditor
	{
		public DeleteFolderActionBuilderEditor()
		{
			AddTargetFolder("Folder:", "TargetFolder");
		}

		protected override void OnActionUpdated()
		{
			((DeleteFolderActionBuilder)Builder).Invalidate();
		}
	}
}
