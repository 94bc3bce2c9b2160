namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Where the version of the next update comes from. Stored by name in the project file
	/// ("Direct" and "AssemblyVersion" are also written by the Visual Studio project template).
	/// </summary>
	internal enum PublishVersionMode
	{
		/// <summary>The version typed into the project.</summary>
		Direct,
		/// <summary>The assembly version of the source file.</summary>
		AssemblyVersion,
		/// <summary>The file version of the source file.</summary>
		FileVersion,
	}
}
