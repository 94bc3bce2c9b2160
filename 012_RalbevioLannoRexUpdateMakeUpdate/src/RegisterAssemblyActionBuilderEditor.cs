/*
 * Shows a folder, two command lines and a 32-bit option for the step that registers an assembly
 * for COM, and passes every change on to the builder's Invalidate.
 */
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that registers an assembly for COM.
	/// </summary>
	[PreserveVisibleNames]
	internal class RegisterAssemblyActionBuilderEditor : SimpleActionBuilderEditor
	{
		public RegisterAssemblyActionBuilderEditor()
		{
			AddTargetFolder("Folder:", "TargetFolder");
			AddTextBox("Command line:", "ExecuteCommandLine");
			AddTextBox("Rollback command line:", "RollbackCommandLine");
			AddCheckBox("Use the 32-bit registration tool", "Force32Bit");
		}

		/// <summary>
		/// The cast fails unless the builder is a RegisterAssemblyActionBuilder.
		/// </summary>
		protected override void OnActionUpdated()
		{
			((RegisterAssemblyActionBuilder)Builder).Invalidate();
		}
	}
}
