using System;
using System.Reflection;

namespace Ralbevio.LannoRex.Update.MakeUpdate.ServerApi
{
	/// <summary>
	/// The update published last (api/builder/GetLatestPublishedUpdateInfo, JSON).
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class PublishedUpdateInfo
	{
		public Version Version { get; set; }

		public DateTime PostedDateUTC { get; set; }
	}
}
