using System;

namespace Ralbevio.LannoRex.Update.Engine.UI
{
    /// <summary>
    /// The exit code of the engine program, read by whoever started it; the values are a contract
    /// with the launcher and the controller.
    /// </summary>
    [Flags]
    internal enum UIExitCodes
    {
        None = 0,
        /// <summary>The update failed.</summary>
        Error = 1,
        /// <summary>An action asked that the application is not restarted.</summary>
        SuppressRestart = 2
    }
}
