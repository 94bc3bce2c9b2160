using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that creates a folder.
	/// </summary>
	[PreserveVisibleNames]
	internal class CreateFolderActionBuilderEditor : SimpleActionBuilderEditor
	{
		public CreateFolderActionBuilderEditor()
		{
			AddTargetFolder("Folder:", "TargetFolder");
		}

		protected override void OnActionUpdated()
		{
			((CreateFolderActionBuilder)Builder).Invalidate();
		}
	}
}
