using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// A line written to a build or task log.
	/// </summary>
	internal class WriteOutputTextEventArgs : EventArgs
	{
		public WriteOutputTextEventArgs(string message)
		{
			Message = message;
		}

		public string Message { get; private set; }
	}
}
