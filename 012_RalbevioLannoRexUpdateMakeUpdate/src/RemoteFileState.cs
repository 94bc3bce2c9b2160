namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// What a check of a published file found.
	/// </summary>
	internal enum RemoteFileState
	{
		NotFound,
		/// <summary>The file is there with the expected size.</summary>
		Found,
		/// <summary>The file is there with another size.</summary>
		SizeMismatch,
	}
}
