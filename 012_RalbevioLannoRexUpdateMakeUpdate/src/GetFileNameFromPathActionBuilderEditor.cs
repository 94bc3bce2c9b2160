using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that takes the file name part of a path.
	/// </summary>
	[PreserveVisibleNames]
	internal class GetFileNameFromPathActionBuilderEditor : SimpleActionBuilderEditor
	{
		public GetFileNameFromPathActionBuilderEditor()
		{
			AddTextBox("Path shared property:", "PathSP");
			AddTextBox("Result shared property:", "ResultSP");
		}

		protected override void OnActionUpdated()
		{
			((GetFileNameFromPathActionBuilder)Builder).Invalidate();
		}
	}
}
