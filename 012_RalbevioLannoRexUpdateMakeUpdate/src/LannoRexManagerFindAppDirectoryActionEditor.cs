using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that finds the application folder the manager knows.
	/// </summary>
	[PreserveVisibleNames]
	internal class LannoRexManagerFindAppDirectoryActionEditor : SimpleActionBuilderEditor
	{
		protected override void OnActionUpdated()
		{
			((LannoRexManagerFindAppDirectoryActionBuilder)Builder).Invalidate();
		}
	}
}
