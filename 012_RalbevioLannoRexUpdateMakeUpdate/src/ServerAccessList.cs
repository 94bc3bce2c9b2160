using System.Reflection;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// An access list of the LannoRex server (JSON), and whether it is chosen for an update.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class ServerAccessList
	{
		public long Id { get; set; }

		public string Name { get; set; }

		public bool IsSelected { get; set; }

		/// <summary>
		/// The text the editor's check list shows.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
