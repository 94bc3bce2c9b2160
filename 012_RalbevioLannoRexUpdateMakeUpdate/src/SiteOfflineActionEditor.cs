using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that takes the web site offline with an offline page.
	/// </summary>
	[PreserveVisibleNames]
	internal class SiteOfflineActionEditor : SimpleActionBuilderEditor
	{
		public SiteOfflineActionEditor()
		{
			AddTextBox("Custom offline page:", "CustomOfflinePage");
			AddTextBox("Packaged offline file:", "PackagedOfflineFileName");
		}

		protected override void OnActionUpdated()
		{
			((SiteOfflineActionBuilder)Builder).Invalidate();
		}
	}
}
