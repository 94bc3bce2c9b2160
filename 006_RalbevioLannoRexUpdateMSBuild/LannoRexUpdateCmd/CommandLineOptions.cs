/*
 * Reads the argument array in one pass into public option fields. Each argument is compared first
 * with the whole-word flags, then with the options that carry a value after their spelling, and
 * only then taken as a positional argument. All spellings come from resources and are trimmed
 * before use, so Usage, matching and the error texts always agree. Options may come in any order
 * and a later flag overrides an earlier one. Publish locations, however, accumulate, and a user
 * name or password attaches to the newest location. After the loop, Parse checks that a project
 * file was given and that a custom target list holds at least one version.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Ralbevio.LannoRex.Update.MakeUpdate;
using Ralbevio.LannoRex.Update.MSBuild;
using Ralbevio.LannoRex.Update.MSBuild.Properties;

namespace Ralbevio.LannoRex.Update.LannoRexUpdateCmd {
    /// <summary>
    /// The command line as the BuildUpdate task writes it: the project file, an optional version, then
    /// the options, spelled as in the task's resources (matched without case).
    /// </summary>
    internal sealed class CommandLineOptions {
        /// <summary>
        /// The first argument that matches no option; Parse rejects a command line without one.
        /// </summary>
        public string ProjectFile;
        /// <summary>
        /// The second such argument, parsed as a version; it stays null when not given.
        /// </summary>
        public Version Version;
        /// <summary>
        /// One entry per publish option, in command-line order, each marked active when added.
        /// </summary>
        public readonly List<PublishLocation> Locations = new List<PublishLocation>();
        public bool Silent;
        /// <summary>
        /// Stays Current unless a target option is given; when several are given, the last one
        /// wins.
        /// </summary>
        public TargetType TargetType = TargetType.Current;
        public readonly List<Version> CustomTargets = new List<Version>();
        public ForceElevationMode Elevation = ForceElevationMode.Default;
        public string SummaryFile;
        public string CustomDataFile;
        /// <summary>
        /// Null when neither availability option appears, so callers can tell that it was not given
        /// apart from false.
        /// </summary>
        public bool? IsTest;
        public string ActionBaseDirectory;

        /// <summary>
        /// Built from the same trimmed spellings that Parse matches, so changing a resource changes
        /// both the help text and the parser.
        /// </summary>
        public static string Usage {
            get {
                return "Usage: LannoRexUpdateCmd.exe <project file> [<version>] [" + option(Resources.Option_Publish) + "<location> [" + option(Resources.Option_UserName)
                    + "<user name>] [" + option(Resources.Option_Password) + "<password>]]... [" + option(Resources.Option_Silent) + "] ["
                    + option(Resources.Option_Target_All) + "|" + option(Resources.Option_Target_Last) + "|" + option(Resources.Option_Target_Custom) + "<version>;<version>...] ["
                    + option(Resources.Option_Elevation_None) + "|" + option(Resources.Option_Elevation_Service) + "|" + option(Resources.Option_Elevation_Uac) + "] ["
                    + option(Resources.Option_SummaryFile) + "<file>] [" + option(Resources.Option_CustomDataFile) + "<file>] ["
                    + option(Resources.Option_Availability_Test) + "|" + option(Resources.Option_Availability_Normal) + "] [" + option(Resources.Option_ActionBase) + "<folder>]";
            }
        }

        /// <summary>
        /// An argument that is no option is the project file, then the version. A user name or a
        /// password belongs to the publish location before it. A wrong command line throws an
        /// ArgumentException.
        /// </summary>
        public static CommandLineOptions Parse(string[] args) {
            CommandLineOptions options = new CommandLineOptions();
            // Exact flags are tested before the value options, so an argument equal to a flag is
            // never read as a value option. A third positional argument throws.
            foreach (string arg in args) {
                string value;
                if (isOption(arg, Resources.Option_Silent)) options.Silent = true;
                else if (isOption(arg, Resources.Option_Target_All)) options.TargetType = TargetType.All;
                else if (isOption(arg, Resources.Option_Target_Last)) options.TargetType = TargetType.Last;
                else if (isOption(arg, Resources.Option_Elevation_None)) options.Elevation = ForceElevationMode.NoElevation;
                else if (isOption(arg, Resources.Option_Elevation_Service)) options.Elevation = ForceElevationMode.Service;
                else if (isOption(arg, Resources.Option_Elevation_Uac)) options.Elevation = ForceElevationMode.Uac;
                else if (isOption(arg, Resources.Option_Availability_Test)) options.IsTest = true;
                else if (isOption(arg, Resources.Option_Availability_Normal)) options.IsTest = false;
                else if (valueOf(arg, Resources.Option_Publish, out value)) options.Locations.Add(new PublishLocation { RawUploadDirectory = value, IsActive = true });
                else if (valueOf(arg, Resources.Option_UserName, out value)) options.lastLocation(arg).SetUserName(value, null);
                else if (valueOf(arg, Resources.Option_Password, out value)) options.lastLocation(arg).SetPassword(value, null);
                else if (valueOf(arg, Resources.Option_Target_Custom, out value)) {
                    // For example, the value "1.2;1.3, 2.0" splits into 1.2, 1.3 and 2.0, because
                    // the empty piece between the comma and the space is dropped. Repeated custom
                    // options add to the same list.
                    options.TargetType = TargetType.Custom;
                    foreach (string version in value.Split(new char[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
                        options.CustomTargets.Add(parseVersion(version));
                    }
                }
                else if (valueOf(arg, Resources.Option_SummaryFile, out value)) options.SummaryFile = value;
                else if (valueOf(arg, Resources.Option_CustomDataFile, out value)) options.CustomDataFile = value;
                else if (valueOf(arg, Resources.Option_ActionBase, out value)) options.ActionBaseDirectory = value;
                else if (options.ProjectFile == null) options.ProjectFile = arg;
                else if (options.Version == null) options.Version = parseVersion(arg);
                else throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Unknown argument: {0}", arg));
            }
            // The project file is the only required argument, and it is checked only after all
            // arguments are read, so options may come before it.
            if (string.IsNullOrEmpty(options.ProjectFile)) {
                throw new ArgumentException("No project file is given.");
            }
            // A custom option whose value is empty or holds only separators adds no version and
            // fails here.
            if (options.TargetType == TargetType.Custom && options.CustomTargets.Count == 0) {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "{0} lists no version.", option(Resources.Option_Target_Custom)));
            }
            return options;
        }

        /// <summary>
        /// Credentials belong to the most recent publish option; the offending argument is quoted
        /// in the error so the user sees which one came too early.
        /// </summary>
        private PublishLocation lastLocation(string arg) {
            if (Locations.Count == 0) {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "{0} comes before any {1}.", arg, option(Resources.Option_Publish)));
            }
            return Locations[Locations.Count - 1];
        }

        /// <summary>
        /// Trimmed so that spaces around a resource spelling do not affect matching or the texts
        /// built from it.
        /// </summary>
        private static string option(string spelling) {
            return spelling.Trim();
        }

        /// <summary>
        /// A whole-argument comparison without regard to case, used for the flags that take no
        /// value.
        /// </summary>
        private static bool isOption(string arg, string spelling) {
            return string.Equals(arg, option(spelling), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A prefix match without regard to case. For a spelling of 9 characters the value is
        /// everything from index 9 on, and an argument equal to the spelling gives an empty value.
        /// </summary>
        private static bool valueOf(string arg, string spelling, out string value) {
            bool matches = arg.StartsWith(option(spelling), StringComparison.OrdinalIgnoreCase);
            value = matches ? arg.Substring(option(spelling).Length) : null;
            return matches;
        }

        /// <summary>
        /// Version.TryParse needs two to four numeric parts, so "3" alone is rejected and the text
        /// is named in the message.
        /// </summary>
        private static Version parseVersion(string text) {
            Version version;
            if (!Version.TryParse(text, out version)) {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Not a version: {0}", text));
            }
            return version;
        }
    }
}
