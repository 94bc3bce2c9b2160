using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that runs a command line, with its rollback command line and exit code
	/// handling.
	/// </summary>
	[PreserveVisibleNames]
	internal class RunCommandLineActionBuilderEditor : SimpleActionBuilderEditor
	{
		public RunCommandLineActionBuilderEditor()
		{
			AddTargetFolder("Command line folder:", "TargetFolder1");
			AddTextBox("Command line:", "ExecuteCommandLine");
			AddTargetFolder("Rollback command line folder:", "TargetFolder2");
			AddTextBox("Rollback command line:", "RollbackCommandLine");
			AddCheckBox("Abort when the exit code is not zero", "AbortWithNonZeroExitCode");
			AddCheckBox("Store the exit code", "StoreExitCode");
			AddTextBox("Exit code shared property:", "ExitCodeSharedPropertyName");
		}

		protected override void OnActionUpdated()
		{
			((RunCommandLineActionBuilder)Builder).Invalidate();
		}
	}
}
