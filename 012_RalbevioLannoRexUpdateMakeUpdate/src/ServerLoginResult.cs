namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// The outcome of signing in to the LannoRex server.
	/// </summary>
	internal enum ServerLoginResult
	{
		Unauthorized,
		Success,
		LockedOut,
		UnConfirmed,
		VerificationRequired,
		UnknownError,
		ServerNotFound,
	}
}
