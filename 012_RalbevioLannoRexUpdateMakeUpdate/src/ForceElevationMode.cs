namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// How an update is started on the client. Stored by name in Director.Xml.
	/// </summary>
	internal enum ForceElevationMode
	{
		/// <summary>As the client's controller is set.</summary>
		Default,
		/// <summary>Without elevation.</summary>
		NoElevation,
		/// <summary>Elevated through UAC.</summary>
		Uac,
		/// <summary>Elevated through the update service.</summary>
		Service,
	}
}
