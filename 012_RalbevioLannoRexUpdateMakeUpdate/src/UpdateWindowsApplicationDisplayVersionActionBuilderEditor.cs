using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that sets the version Windows shows for the installed application.
	/// </summary>
	[PreserveVisibleNames]
	internal class UpdateWindowsApplicationDisplayVersionActionBuilderEditor : SimpleActionBuilderEditor
	{
		public UpdateWindowsApplicationDisplayVersionActionBuilderEditor()
		{
			AddTextBox("MSI product code:", "MSIProductId");
			AddTextBox("Version:", "UpdateVersion");
		}

		protected override void OnActionUpdated()
		{
			((UpdateWindowsApplicationDisplayVersionActionBuilder)Builder).Invalidate();
		}
	}
}
