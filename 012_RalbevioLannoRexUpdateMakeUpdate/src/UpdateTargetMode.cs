namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Which installed versions a new update targets. Stored by name in the project file.
	/// </summary>
	internal enum UpdateTargetMode
	{
		/// <summary>The versions listed in the project's targets (or all versions).</summary>
		PreviousPublishVersions,
		/// <summary>The version published last.</summary>
		LatestRelease,
	}
}
