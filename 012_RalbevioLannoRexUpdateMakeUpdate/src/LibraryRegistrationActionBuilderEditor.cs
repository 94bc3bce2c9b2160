/*
 * Lays out rows for the register or unregister step using the SimpleActionBuilderEditor helpers,
 * and passes every change on to the builder's Invalidate.
 */
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the steps that register or unregister a library.
	/// </summary>
	[PreserveVisibleNames]
	internal class LibraryRegistrationActionBuilderEditor : SimpleActionBuilderEditor
	{
		/// <summary>
		/// Rows appear in call order, below the inherited Description row.
		/// </summary>
		public LibraryRegistrationActionBuilderEditor()
		{
			AddTargetFolder("Folder:", "LibraryFolder");
			AddTextBox("Library file name:", "LibraryFileName");
			AddList<LibraryRegistrationMode>("Mode:", "Mode");
			AddCheckBox("Silent", "Silent");
			AddCheckBox("Call DllRegisterServer", "UseRegisterServer");
			AddCheckBox("Call DllInstall", "UseDllInstall");
			AddTextBox("DllInstall command line:", "DllInstallCommandLine");
		}

		/// <summary>
		/// Folder edits reach this method through the base class's valueUpdated.
		/// </summary>
		protected override void OnActionUpdated()
		{
			((LibraryRegistrationActionBuilder)Builder).Invalidate();
		}
	}
}
