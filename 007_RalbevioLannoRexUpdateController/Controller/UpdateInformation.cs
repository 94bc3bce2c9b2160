using System;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Update.Controller
{
    /// <summary>
    /// One version of the application that Director.Xml offers.
    /// </summary>
    public class UpdateInformation
    {
        internal UpdateInformation(Version version)
        {
            Version = version;
            Targets = new List<KeyValuePair<Version, bool>>();
        }

        public Version Version { get; private set; }

        /// <summary>The package is downloaded and checked.</summary>
        public bool IsDownloaded
        {
            get { return DownloadedFile != null; }
        }

        public string CustomData { get; internal set; }

        /// <summary>Target versions, each with its includeAllGreater flag.</summary>
        internal List<KeyValuePair<Version, bool>> Targets { get; private set; }

        internal bool IsTest { get; set; }

        internal bool AllowChaining { get; set; }

        internal string Signature { get; set; }

        internal long FileSize { get; set; }

        internal string DownloadedFile { get; set; }

        /// <summary>The SHA-1 of the package as it was checked, which the launcher checks again.</summary>
        internal string DownloadedFileHash { get; set; }

        /// <summary>
        /// A target matches the version itself, or any version from it up when includeAllGreater is set.
        /// </summary>
        internal bool TargetsMatch(Version version)
        {
            foreach (KeyValuePair<Version, bool> target in Targets)
            {
                if (target.Key == version || (target.Value && version >= target.Key))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
