/*
 * Event data that carries the UpdateProject that was opened.
 */
using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	class ProjectOpenedEventArgs : EventArgs
	{
		private UpdateProject mProject;

		public ProjectOpenedEventArgs(UpdateProject project)
		{
			mProject = project;
		}

		public UpdateProject Project
		{
			get { return mProject; }
		}
	}
}
