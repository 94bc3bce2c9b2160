using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that finds files by a search pattern.
	/// </summary>
	[PreserveVisibleNames]
	internal class FindFilesActionBuilderEditor : SimpleActionBuilderEditor
	{
		public FindFilesActionBuilderEditor()
		{
			AddTextBox("Search pattern:", "SearchPattern");
			AddTextBox("Results shared property:", "SPForResults");
		}

		protected override void OnActionUpdated()
		{
			((FindFilesActionBuilder)Builder).Invalidate();
		}
	}
}
