namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// What an update package runs. Stored by name in the project file; a project accepts only
	/// these four values.
	/// </summary>
	internal enum UpdateType
	{
		/// <summary>The built-in engine runs the project's action lists.</summary>
		KJUpdate,
		/// <summary>A program of the user's runs with the given arguments.</summary>
		CustomUpdater,
		/// <summary>msiexec runs an .msi or .msp package.</summary>
		WindowsInstaller,
		/// <summary>The engine runs the action lists of a LannoRex Manager application.</summary>
		LannoRexManager,
	}
}
