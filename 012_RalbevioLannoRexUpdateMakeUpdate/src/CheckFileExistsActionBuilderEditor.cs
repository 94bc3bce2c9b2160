using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that checks whether a file exists: the file and the shared property that
	/// gets the answer.
	/// </summary>
	[PreserveVisibleNames]
	internal class CheckFileExistsActionBuilderEditor : SimpleActionBuilderEditor
	{
		public CheckFileExistsActionBuilderEditor()
		{
			AddTextBox("File name:", "FileName");
			AddTextBox("Shared property:", "PropertyName");
		}

		protected override void OnActionUpdated()
		{
			((CheckFileExistsActionBuilder)Builder).Invalidate();
		}
	}
}
