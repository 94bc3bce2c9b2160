using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that puts the web site back online.
	/// </summary>
	[PreserveVisibleNames]
	internal class SiteOnlineActionEditor : SimpleActionBuilderEditor
	{
		protected override void OnActionUpdated()
		{
			((SiteOnlineActionBuilder)Builder).Invalidate();
		}
	}
}
