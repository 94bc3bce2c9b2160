using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that stops the IIS web site.
	/// </summary>
	[PreserveVisibleNames]
	internal class StopWebSiteActionEditor : SimpleActionBuilderEditor
	{
		protected override void OnActionUpdated()
		{
			((StopWebSiteActionBuilder)Builder).Invalidate();
		}
	}
}
