/*
 * Calls ResetLinkedVersion before reading PublishVersion, then logs that version and stores it in
 * the shared properties dictionary under "UpdateVersion", where later tasks given the same
 * dictionary can read it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.Tasks {
    /// <summary>
    /// Reads the update's version from the project's linked assembly or file into "UpdateVersion".
    /// </summary>
    internal class SetUpdateVersionTask : BackgroundTask {
        public SetUpdateVersionTask()
        : base(Resources.SetUpdateVersionTask_Name, true) {
        }

        protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log) {
            this.ReportProgress(-1);

            project.ResetLinkedVersion();
            Version version = project.PublishVersion;
            if (version == null) {
                // Validate runs before the IDataErrorInfo indexer is read, and the exception
                // carries that indexer's text for PublishVersion. Nothing is stored in properties
                // on this path.
                project.Validate();
                throw new InvalidOperationException(((IDataErrorInfo)project)["PublishVersion"]);
            }

            log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.SetUpdateVersionTask_Log_RetrievedVersion, version));
            properties["UpdateVersion"] = version;
            return true;
        }
    }
}
