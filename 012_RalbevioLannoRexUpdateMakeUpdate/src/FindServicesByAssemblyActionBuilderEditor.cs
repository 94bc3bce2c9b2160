using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that finds the Windows services an assembly runs.
	/// </summary>
	[PreserveVisibleNames]
	internal class FindServicesByAssemblyActionBuilderEditor : SimpleActionBuilderEditor
	{
		public FindServicesByAssemblyActionBuilderEditor()
		{
			AddTextBox("Assembly:", "AssemblyToSearchFor");
			AddTextBox("Service names shared property:", "SPForServiceNameResults");
			AddTextBox("Folders shared property:", "SPForDirectoryResults");
		}

		protected override void OnActionUpdated()
		{
			((FindServicesByAssemblyActionBuilder)Builder).Invalidate();
		}
	}
}
