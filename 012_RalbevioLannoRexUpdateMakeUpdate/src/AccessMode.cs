namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Who may download an update from the LannoRex server. Stored by name in Director.Xml; the
	/// editor lists the values in this order and edits access lists for the second.
	/// </summary>
	public enum AccessMode
	{
		/// <summary>The application's access setting applies.</summary>
		AppSetting,
		/// <summary>The access lists chosen for this version apply.</summary>
		VersionSetting,
		/// <summary>Anyone.</summary>
		Unrestricted,
	}
}
