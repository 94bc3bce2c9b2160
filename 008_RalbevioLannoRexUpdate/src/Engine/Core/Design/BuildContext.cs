namespace Ralbevio.LannoRex.Update.Engine.Core.Design
{
	/// <summary>
	/// What builders get while an update package is built: the directory the package's files are
	/// gathered in and the build log.
	/// </summary>
	public class BuildContext
	{
		private string mBuildDirectory;
		private IUpdateLog mLog;

		public BuildContext(string buildPath, IUpdateLog log)
		{
			mBuildDirectory = buildPath;
			mLog = log;
		}

		public string BuildDirectory
		{
			get { return mBuildDirectory; }
		}

		public IUpdateLog Log
		{
			get { return mLog; }
		}
	}
}
