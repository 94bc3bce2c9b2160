using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that checks whether a Windows service exists: the service and the shared
	/// property that gets the answer.
	/// </summary>
	[PreserveVisibleNames]
	internal class CheckServiceExistsActionBuilderEditor : SimpleActionBuilderEditor
	{
		public CheckServiceExistsActionBuilderEditor()
		{
			AddTextBox("Service name:", "ServiceName");
			AddTextBox("Shared property:", "PropertyName");
		}

		protected override void OnActionUpdated()
		{
			((CheckServiceExistsActionBuilder)Builder).Invalidate();
		}
	}
}
