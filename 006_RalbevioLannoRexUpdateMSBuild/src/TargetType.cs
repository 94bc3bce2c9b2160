namespace Ralbevio.LannoRex.Update.MSBuild {
    /// <summary>
    /// Contains possible types of build targets.
    /// </summary>
    internal enum TargetType {
        /// <summary>
        /// The build target is the current update version.
        /// </summary>
        Current,
        /// <summary>
        /// The build target is every update version.
        /// </summary>
        All,
        /// <summary>
        /// The build target is the last update version.
        /// </summary>
        Last,
        /// <summary>
        /// The build target is specified as a custom list.
        /// </summary>
        Custom
    }
}
