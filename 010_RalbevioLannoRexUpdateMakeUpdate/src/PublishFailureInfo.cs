using System.Collections.Generic;
using Ralbevio.LannoRex.Update.MakeUpdate.Tasks;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// What a publish run left undone: the built update, the locations that failed and all tasks.
	/// </summary>
	internal class PublishFailureInfo
	{
		public PublishFailureInfo(BuiltUpdateInfo builtUpdate, List<PublishLocation> failedLocations, List<BackgroundTask> tasks)
		{
			BuiltUpdate = builtUpdate;
			FailedLocations = failedLocations;
			Tasks = tasks;
		}

		public BuiltUpdateInfo BuiltUpdate { get; private set; }

		public List<PublishLocation> FailedLocations { get; private set; }

		public List<BackgroundTask> Tasks { get; private set; }
	}
}
