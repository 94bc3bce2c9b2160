using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that reads a file's version into a shared property.
	/// </summary>
	[PreserveVisibleNames]
	internal class ReadFileVersionActionBuilderEditor : SimpleActionBuilderEditor
	{
		public ReadFileVersionActionBuilderEditor()
		{
			AddTextBox("File name:", "FileName");
			AddCheckBox("Read the assembly version", "GetAssemblyVersion");
			AddTextBox("Shared property:", "PropertyName");
		}

		protected override void OnActionUpdated()
		{
			((ReadFileVersionActionBuilder)Builder).Invalidate();
		}
	}
}
