using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that records the application's new version with the manager.
	/// </summary>
	[PreserveVisibleNames]
	internal class LannoRexManagerSetVersionActionEditor : SimpleActionBuilderEditor
	{
		protected override void OnActionUpdated()
		{
			((LannoRexManagerSetVersionActionBuilder)Builder).Invalidate();
		}
	}
}
