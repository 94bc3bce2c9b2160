using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that starts the IIS web site.
	/// </summary>
	[PreserveVisibleNames]
	internal class StartWebSiteActionEditor : SimpleActionBuilderEditor
	{
		protected override void OnActionUpdated()
		{
			((StartWebSiteActionBuilder)Builder).Invalidate();
		}
	}
}
