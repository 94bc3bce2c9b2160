namespace Ralbevio.LannoRex.Update.Engine.UI
{
    /// <summary>
    /// How this process takes part in an update, from the first command-line argument: Simple,
    /// Service, UI or UAC.
    /// </summary>
    internal enum OperatingState
    {
        /// <summary>One process extracts, updates and shows the window (Simple).</summary>
        Normal,
        /// <summary>The elevated half of a split update: it updates and reports to the UI process (Service).</summary>
        ProcessOnly,
        /// <summary>The window half of a split update (UI).</summary>
        UIOnly,
        /// <summary>One elevated process started through UAC, updating for the user's process (UAC).</summary>
        Uac
    }
}
