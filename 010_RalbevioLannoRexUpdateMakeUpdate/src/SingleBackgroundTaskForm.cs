using Ralbevio.LannoRex.Update.MakeUpdate.Tasks;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// The background-tasks window running one task.
	/// </summary>
	internal class SingleBackgroundTaskForm : BackgroundTasksForm
	{
		public SingleBackgroundTaskForm(UpdateProject project, string title, bool autoClose, BackgroundTask task)
			: base(project, title, null, new BackgroundTask[] { task }, autoClose)
		{
		}
	}
}
