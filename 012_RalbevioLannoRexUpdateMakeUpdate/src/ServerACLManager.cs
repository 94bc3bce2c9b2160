using System.Collections.Generic;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Who may download the updates published to a LannoRex server location.
	/// </summary>
	internal class ServerACLManager
	{
		/// <param name="location">The location this belongs to.</param>
		public ServerACLManager(PublishLocation location)
		{
			Lists = new List<ServerAccessList>();
		}

		public AccessMode Mode { get; set; }

		/// <summary>
		/// The access lists chosen when <see cref="Mode"/> is <see cref="AccessMode.VersionSetting"/>.
		/// </summary>
		public List<ServerAccessList> Lists { get; private set; }
	}
}
