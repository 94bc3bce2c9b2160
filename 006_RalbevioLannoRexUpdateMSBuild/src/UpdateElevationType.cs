namespace Ralbevio.LannoRex.Update.MSBuild {
    /// <summary>
    /// Specifies the options that are available when the part that launches the updater is initializing the execution of the updater.
    /// </summary>
    public enum UpdateElevationType {
        /// <summary>
        /// The updater is launched without EXE file elevation in a <see cref="System.Diagnostics.Process"/>.
        /// </summary>
        None = 0,
        /// <summary>
        /// The updater is launched using the Windows Service (using a generic, system service).
        /// </summary>
        Service = 1,
        /// <summary>
        /// The updater is launched with elevation. This causes a UAC elevation prompt to pop-up.
        /// </summary>
        Uac = 2
    }
}
