using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate.Tasks
{
	/// <summary>
	/// A task that another task runs as one of its steps.
	/// </summary>
	internal class SubTaskEventArgs : EventArgs
	{
		public SubTaskEventArgs(BackgroundTask parentTask, BackgroundTask subTask)
		{
			ParentTask = parentTask;
			SubTask = subTask;
		}

		public BackgroundTask ParentTask { get; private set; }

		public BackgroundTask SubTask { get; private set; }
	}
}
