namespace Ralbevio.LannoRex.Update.MakeUpdate.ServerApi
{
	/// <summary>
	/// The result of a call to the LannoRex server, with the server's reason when it failed.
	/// </summary>
	internal class ServerApiResponse<T>
	{
		public T Result { get; set; }

		public string Message { get; set; }
	}
}
