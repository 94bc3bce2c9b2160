using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that copies a whole folder's contents: the source folder, the target
	/// folder and whether subfolders go too.
	/// </summary>
	[PreserveVisibleNames]
	internal class CopyFolderContentsActionBuilderEditor : SimpleActionBuilderEditor
	{
		public CopyFolderContentsActionBuilderEditor()
		{
			AddTextBox("Source folder:", "SourceFolder");
			AddTargetFolder("Target folder:", "TargetFolder");
			AddCheckBox("Include subfolders", "Recursive");
		}

		protected override void OnActionUpdated()
		{
			((MassFileActionBuilder)Builder).Invalidate();
		}
	}
}
