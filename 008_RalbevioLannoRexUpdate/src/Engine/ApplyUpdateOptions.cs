using System;

namespace Ralbevio.LannoRex.Update.Engine.UI
{
	/// <summary>
	/// Options given to the engine program on its command line, as a number. The values are those of
	/// the same options of the controller's ApplyUpdateOptions. It sits in the namespace of the
	/// engine program that reads it, so that files using both Engine and Controller see one ApplyUpdateOptions.
	/// </summary>
	[Flags]
	public enum ApplyUpdateOptions
	{
		Default = 0,
		/// <summary>Close the update window when the update has finished.</summary>
		AutoClose = 1,
		/// <summary>Apply the update without a window.</summary>
		NoUpdateWindow = 2
	}
}
