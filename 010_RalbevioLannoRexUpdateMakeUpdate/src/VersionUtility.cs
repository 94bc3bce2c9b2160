using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// Which versions a listed update applies to.
	/// </summary>
	internal static class VersionUtility
	{
		/// <summary>
		/// Whether an application at <paramref name="version"/> would take <paramref name="update"/>:
		/// the update is newer and one of its targets names the version (or all versions).
		/// </summary>
		public static bool UpdateAppliesToVersion(UpdateDirectoryUpdate update, Version version)
		{
			if (version == null || update.Version <= version)
				return false;
			foreach (TargetVersion target in update.TargetVersions)
			{
				if (target.IsAllVersions || target.Version == version || (target.IncludeAllGreater && version >= target.Version))
					return true;
			}
			return false;
		}
	}
}
