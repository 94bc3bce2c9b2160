using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that runs a Windows Installer command line, with its rollback command
	/// line and exit code handling.
	/// </summary>
	[PreserveVisibleNames]
	internal class ExecuteMsiActionBuilderEditor : SimpleActionBuilderEditor
	{
		public ExecuteMsiActionBuilderEditor()
		{
			AddTargetFolder("Folder:", "TargetFolder");
			AddTextBox("Command line:", "ExecuteCommandLine");
			AddTextBox("Rollback command line:", "RollbackCommandLine");
			AddList<MsiFailureBehavior>("On failure:", "FailureBehavior");
			AddCheckBox("Store the exit code", "StoreExitCode");
			AddTextBox("Exit code shared property:", "ExitCodeSharedPropertyName");
		}

		protected override void OnActionUpdated()
		{
			((ExecuteMsiActionBuilder)Builder).Invalidate();
		}
	}
}
