using System;
using System.Reflection;

namespace Ralbevio.LannoRex.Update.MakeUpdate.ServerApi
{
	/// <summary>
	/// How the LannoRex Manager finds and checks an application (api/manager/getmanagersettings, JSON).
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class ManagerSettingsPayload
	{
		public Guid ApplicationId { get; set; }

		/// <summary>The public key that update packages are checked with.</summary>
		public string PublicKey { get; set; }

		/// <summary>The process name, lower case without ".exe".</summary>
		public string ProcessName { get; set; }

		/// <summary>The executable's file name, lower case.</summary>
		public string PrimaryExecutable { get; set; }
	}
}
