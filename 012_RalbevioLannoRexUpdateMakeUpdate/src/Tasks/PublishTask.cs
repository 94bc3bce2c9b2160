using System.Globalization;

namespace Ralbevio.LannoRex.Update.MakeUpdate.Tasks {
    /// <summary>
    /// A task that works on one publish location; a publish run that fails records the locations
    /// of its failed publish tasks, to publish to them again.
    /// </summary>
    internal abstract class PublishTask : BackgroundTask {
        private readonly PublishLocation mLocation;

        /// <param name="nameFormat">The task's name, with {0} for the location's display text.</param>
        protected PublishTask(string nameFormat, PublishLocation location, bool isCritical)
        : base(string.Format(CultureInfo.CurrentCulture, nameFormat, location.GetDisplayText()), isCritical) {
            this.mLocation = location;
        }

        public PublishLocation Location {
            get {
                return this.mLocation;
            }
        }
    }
}
