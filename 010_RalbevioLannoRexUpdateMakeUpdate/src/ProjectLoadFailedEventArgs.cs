/*
 * Carries the file name and the exception of a project that failed to load, as read-only values
 * that only the constructor sets.
 */
using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	internal class ProjectLoadFailedEventArgs : EventArgs
	{
		public ProjectLoadFailedEventArgs(string fileName, Exception error)
		{
			mFileName = fileName;
			mError = error;
		}

		public string FileName
		{
			get
			{
				return mFileName;
			}
		}

		public Exception Error
		{
			get
			{
				return mError;
			}
		}

		private string mFileName;
		private Exception mError;
	}
}
