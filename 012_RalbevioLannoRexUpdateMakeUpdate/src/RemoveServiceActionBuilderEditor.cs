using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that removes a Windows service, with the account to reinstall it under on
	/// rollback.
	/// </summary>
	[PreserveVisibleNames]
	internal class RemoveServiceActionBuilderEditor : SimpleActionBuilderEditor
	{
		public RemoveServiceActionBuilderEditor()
		{
			AddTextBox("Service name:", "ServiceName");
			AddTextBox("Rollback account:", "RollbackAccount");
			AddTextBox("Rollback password:", "RollbackPassword").UseSystemPasswordChar = true;
		}

		protected override void OnActionUpdated()
		{
			((RemoveServiceActionBuilder)Builder).Invalidate();
		}
	}
}
