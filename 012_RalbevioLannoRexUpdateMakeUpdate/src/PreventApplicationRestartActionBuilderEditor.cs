using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that keeps the application from being restarted after the update.
	/// </summary>
	[PreserveVisibleNames]
	internal class PreventApplicationRestartActionBuilderEditor : SimpleActionBuilderEditor
	{
		protected override void OnActionUpdated()
		{
			((PreventApplicationRestartActionBuilder)Builder).Invalidate();
		}
	}
}
