namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// What a check found for the package of a listed update.
	/// </summary>
	internal enum PublishedUpdateState
	{
		/// <summary>Not checked yet.</summary>
		Unknown,
		/// <summary>The package is not there.</summary>
		Missing,
		/// <summary>The package is there with the listed size.</summary>
		Good,
		/// <summary>The package is there with another size.</summary>
		Invalid,
		/// <summary>The check failed.</summary>
		Error,
	}
}
