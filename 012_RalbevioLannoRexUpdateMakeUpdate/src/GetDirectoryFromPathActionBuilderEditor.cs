using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that takes the folder part of a path.
	/// </summary>
	[PreserveVisibleNames]
	internal class GetDirectoryFromPathActionBuilderEditor : SimpleActionBuilderEditor
	{
		public GetDirectoryFromPathActionBuilderEditor()
		{
			AddTextBox("Path shared property:", "PathSP");
			AddTextBox("Result shared property:", "ResultSP");
		}

		protected override void OnActionUpdated()
		{
			((GetDirectoryFromPathActionBuilder)Builder).Invalidate();
		}
	}
}
