using System;
using System.IO;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Settings of the application being updated, known before the package is read: the engine keeps
	/// the log of each update of an application in a folder of its own.
	/// </summary>
	public class ApplicationSettings
	{
		private static readonly ApplicationSettings mDefault = new ApplicationSettings(Guid.Empty);
		private readonly string mLogDirectory;

		public ApplicationSettings(Guid applicationId)
		{
			mLogDirectory = Path.Combine(Path.Combine(Path.GetTempPath(), "Ralbevio.LannoRex.Update"), "Logs");
			if (applicationId != Guid.Empty)
				mLogDirectory = Path.Combine(mLogDirectory, applicationId.ToString("N"));
		}

		/// <summary>
		/// The settings used when the application is not known.
		/// </summary>
		public static ApplicationSettings Default
		{
			get { return mDefault; }
		}

		internal string LogDirectory
		{
			get { return mLogDirectory; }
		}
	}
}
