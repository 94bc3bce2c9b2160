using System;
using System.Reflection;

namespace Ralbevio.LannoRex.Update.MakeUpdate.ServerApi
{
	/// <summary>
	/// An application's settings on the LannoRex server (api/builder/getapplicationinfo, JSON).
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class ApplicationSettingsPayload
	{
		public Guid Id { get; set; }

		public string Name { get; set; }
	}
}
