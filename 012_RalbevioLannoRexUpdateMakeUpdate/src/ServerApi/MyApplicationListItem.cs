using System;
using System.Reflection;

namespace Ralbevio.LannoRex.Update.MakeUpdate.ServerApi
{
	/// <summary>
	/// One of the signed-in user's applications (api/builder/GetMyApplicationsList, JSON).
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class MyApplicationListItem
	{
		public Guid ApplicationId { get; set; }

		public string Name { get; set; }

		/// <summary>The version published last, or null.</summary>
		public Version Version { get; set; }

		/// <summary>DateTime.MinValue when nothing was published yet.</summary>
		public DateTime LastPublishedDateUTC { get; set; }

		/// <summary>Whether the server holds a project file (.aup) for the application.</summary>
		public bool HasAup { get; set; }
	}
}
