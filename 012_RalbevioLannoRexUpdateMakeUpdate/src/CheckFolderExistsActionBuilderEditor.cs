using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that checks whether a folder exists: the folder and the shared property
	/// that gets the answer.
	/// </summary>
	[PreserveVisibleNames]
	internal class CheckFolderExistsActionBuilderEditor : SimpleActionBuilderEditor
	{
		public CheckFolderExistsActionBuilderEditor()
		{
			AddTargetFolder("Folder:", "TargetFolder");
			AddTextBox("Shared property:", "PropertyName");
		}

		protected override void OnActionUpdated()
		{
			((CheckFolderExistsActionBuilder)Builder).Invalidate();
		}
	}
}
