using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Names a published update in the project's log file. Equal when all three parts are equal.
	/// </summary>
	internal struct ProjectLogEntryId
	{
		public ProjectLogEntryId(Version version, DateTime postedDateUtc, string signature)
			: this()
		{
			Version = version;
			PostedDateUtc = postedDateUtc;
			Signature = signature;
		}

		public Version Version { get; private set; }

		public DateTime PostedDateUtc { get; private set; }

		public string Signature { get; private set; }

		public static bool operator ==(ProjectLogEntryId x, ProjectLogEntryId y)
		{
			return x.Equals(y);
		}

		public static bool operator !=(ProjectLogEntryId x, ProjectLogEntryId y)
		{
			return !x.Equals(y);
		}
	}
}
