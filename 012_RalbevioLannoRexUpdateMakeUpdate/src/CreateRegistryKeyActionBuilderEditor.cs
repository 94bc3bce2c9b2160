using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that creates a registry key.
	/// </summary>
	[PreserveVisibleNames]
	internal class CreateRegistryKeyActionBuilderEditor : SimpleActionBuilderEditor
	{
		public CreateRegistryKeyActionBuilderEditor()
		{
			AddRegistryKey("Key:", "Key");
		}

		protected override void OnActionUpdated()
		{
			((RegistryActionBuilder)Builder).Invalidate();
		}
	}
}
