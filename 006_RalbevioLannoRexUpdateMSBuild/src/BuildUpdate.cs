using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Microsoft.Win32;
using Ralbevio.LannoRex.Update.MSBuild.Properties;

namespace Ralbevio.LannoRex.Update.MSBuild {
    public class BuildUpdate : Task {
        #region Constants

        private const string ExecutableName = "LannoRexUpdateCmd.exe";

        #endregion

        #region Variables

        private string projectFile;
        private Version updateVersion;
        private bool silent;
        private TargetType targetType;
        private string customTargets;
        private string summaryFile;
        private string customDataFile;
        private bool testOnly;
        private string actionBaseDirectory;
        private UpdateElevationType? overrideElevationType;
        private ITaskItem[] publishLocations;
        private string lannoRexUpdateCmdLocation;
        private string updateVersionSource;

        #endregion

        #region Properties

        [Required]
        public string ProjectFile {
            get { return projectFile; }
            set { projectFile = value; }
        }

        /// <summary>
        /// The setter accepts either a path to an assembly, whose version is read from the file, or
        /// a literal version string. Any failure is rethrown as an ArgumentException. The version
        /// is stored before the source, so a failed set leaves the previous source in place.
        /// </summary>
        public string UpdateVersionSource {
            get { return updateVersionSource; }
            set {
                if (File.Exists(value)) {
                    try {
                        updateVersion = AssemblyName.GetAssemblyName(value).Version;
                    }
                    catch (ArgumentException ex) {
                        throw new ArgumentException(Resources.Error_CannotLoadAssemblyName, ex);
                    }
                    catch (System.IO.IOException ex) {
                        throw new ArgumentException(Resources.Error_CannotLoadAssemblyName, ex);
                    }
                    catch (System.Security.SecurityException ex) {
                        throw new ArgumentException(Resources.Error_CannotLoadAssemblyName, ex);
                    }
                    catch (BadImageFormatException ex) {
                        throw new ArgumentException(Resources.Error_CannotLoadAssemblyName, ex);
                    }
                }
                else {
                    try {
                        updateVersion = new Version(value);
                    }
                    catch (ArgumentException ex) {
                        throw new ArgumentException(Resources.Error_CannotParseVersion, ex);
                    }
                    catch (FormatException ex) {
                        throw new ArgumentException(Resources.Error_CannotParseVersion, ex);
                    }
                    catch (OverflowException ex) {
                        throw new ArgumentException(Resources.Error_CannotParseVersion, ex);
                    }
                }
                updateVersionSource = value;
            }
        }

        public bool Silent {
            get { return silent; }
            set { silent = value; }
        }

        public string TargetType {
            get { return targetType.ToString(); }
            // The value is matched case-insensitively. An unknown name makes Enum.Parse throw,
            // which fails the task while MSBuild assigns the parameter.
            set { targetType = (TargetType)Enum.Parse(typeof(TargetType), value, true); }
        }

        public string CustomTargets {
            get { return customTargets; }
            set { customTargets = value; }
        }

        public string SummaryFile {
            get { return summaryFile; }
            set { summaryFile = value; }
        }

        public string CustomDataFile {
            get { return customDataFile; }
            set { customDataFile = value; }
        }

        public bool TestOnly {
            get { return testOnly; }
            set { testOnly = value; }
        }

        public string ActionBaseDirectory {
            get { return actionBaseDirectory; }
            set { actionBaseDirectory = value; }
        }

        /// <summary>
        /// An empty or null value clears the override, and then no elevation option is written. The
        /// getter returns an empty string in that case, which keeps the property round-trippable.
        /// </summary>
        public string OverrideElevationType {
            get {
                if (!overrideElevationType.HasValue) {
                    return string.Empty;
                }
                else {
                    return overrideElevationType.ToString();
                }
            }
            set {
                if (string.IsNullOrEmpty(value)) {
                    overrideElevationType = null;
                }
                else {
                    overrideElevationType = (UpdateElevationType)Enum.Parse(typeof(UpdateElevationType), value, true);
                }
            }
        }

        public ITaskItem[] PublishLocations {
            get { return publishLocations; }
            set { publishLocations = value; }
        }

        public string LannoRexUpdateCmdLocation {
            get { return lannoRexUpdateCmdLocation; }
            set { lannoRexUpdateCmdLocation = value; }
        }
        #endregion

        #region Task Methods

        /// <summary>
        /// The tool only runs if it was found and the arguments were built without a logged error.
        /// The task result reflects every error logged along the way, including a nonzero exit code
        /// from the tool.
        /// </summary>
        public override bool Execute() {
            // Get the location of the LannoRexUpdateCmd.exe.
            string builderFileName = getBuilderLocation();

            // If publish locations is null, then create a default task item array.
            if (publishLocations == null) {
                // An empty array lets buildCommandLine and maskPasswords loop over the locations
                // without checking for null.
                publishLocations = new ITaskItem[0];
            }

            // If the previous calls did not result in an error, then we can continue by building the command line and loading the executable.
            if (builderFileName != null) {

                // Create the command line for the LannoRexUpdateCmd.exe tool.
                string commandLine = buildCommandLine(builderFileName);

                // If the previous call to buildCommandLine() did not result in an error, then we can continue.
                if (!Log.HasLoggedErrors) {

                    // Create the settings for the process that will execute the tool.
                    ProcessStartInfo info = new ProcessStartInfo(builderFileName, commandLine);
                    info.CreateNoWindow = true; // No UI (console or window) is desired.
                    info.RedirectStandardOutput = true; // Redirect the console output to this task.
                    info.RedirectStandardError = true; // Redirect the console error output to this task.
                    // Redirecting standard output and error requires UseShellExecute to be false.
                    info.UseShellExecute = false; // Do not use the shell to start the process.

                    // Tell the user which tool we are loading.
                    string loggedCommandLine = maskPasswords(commandLine);
                    Log.LogCommandLine(MessageImportance.High, string.Format(CultureInfo.InvariantCulture, "{0} {1}", builderFileName, loggedCommandLine));
                    Log.LogMessage(MessageImportance.High, string.Format(CultureInfo.InvariantCulture, Resources.Log_CommandLineFormat, loggedCommandLine));

                    // Start the process.
                    Process proc = Process.Start(info);

                    // Collect standard error asynchronously so the tool never blocks on that pipe.
                    StringBuilder errorOutput = new StringBuilder();
                    proc.ErrorDataReceived += delegate(object sender, DataReceivedEventArgs e) {
                        if (e.Data != null) {
                            lock (errorOutput) {
                                errorOutput.AppendLine(e.Data);
                            }
                        }
                    };
                    proc.BeginErrorReadLine();

                    // Give the data from the console to this task.
                    StreamReader reader = proc.StandardOutput;
                    // Standard output is read to the end before WaitForExit. Waiting first could
                    // deadlock once the tool fills the output pipe. Standard error is read
                    // asynchronously and logged after the process exits.
                    string line;
                    while ((line = reader.ReadLine()) != null) {
                        Log.LogMessage(MessageImportance.High, line);
                    }

                    // Wait for the process to finish.
                    proc.WaitForExit();
                    lock (errorOutput) {
                        if (errorOutput.Length > 0) {
                            Log.LogMessage(MessageImportance.High, errorOutput.ToString());
                        }
                    }
                    if (proc.ExitCode != 0) {
                        Log.LogError(Resources.Error_ExitCode, proc.ExitCode);
                    }
                }
            }

            // Return whether this task execution was a success.
            return !Log.HasLoggedErrors;
        }
        #endregion

        #region Utility Methods

        /// <summary>
        /// Errors are reported through Log rather than thrown. Execute checks Log.HasLoggedErrors
        /// afterwards to decide whether the tool may run. The project file and the optional version
        /// share one quoted pair, closed by the quote appended after the version.
        /// </summary>
        private string buildCommandLine(string builderFileName) {
            StringBuilder sb = new StringBuilder();

            // Build the command line part for the project file.
            sb.Append('\"');
            sb.Append(escapeArgument(projectFile));

            // Build the command line part for the version number.
            if (!string.IsNullOrEmpty(updateVersionSource)) {
                // The closing quote of the project file and the opening quote of the version are
                // written together. The final quote appended below closes whichever argument came
                // last.
                sb.Append("\" \"");
                // Version.ToString prints only the components that were given, so a source of
                // "1.2" produces "1.2".
                sb.Append(updateVersion);
            }
            sb.Append('\"');

            // Build the command line part for all publish locations.
            for (int i = 0; i < publishLocations.Length; i++) {
                // Get the values of the item.
                string publishLocation = publishLocations[i].ItemSpec;
                string userName = publishLocations[i].GetMetadata("UserName");
                string password = publishLocations[i].GetMetadata("Password");

                // If the location is empty, report an error and do not build the command line any further.
                if (string.IsNullOrEmpty(publishLocation)) {
                    // The loop stops at the first item whose location is empty. Later locations
                    // are not added, and the logged error stops Execute before the process starts.
                    Log.LogError(Resources.Error_MissingPublishLocation, i);
                    break;
                }

                // Build the actual command line part for the publish locations.
                sb.Append(Resources.Option_Publish);
                sb.Append('\"');
                sb.Append(escapeArgument(publishLocation));
                sb.Append('\"');

                // If the user name is not null, append it to the command line string.
                if (!string.IsNullOrEmpty(userName)) {
                    sb.Append(Resources.Option_UserName);
                    sb.Append('\"');
                    sb.Append(escapeArgument(userName));
                    sb.Append('\"');
                }

                // If the password is not null, append it to the command line string.
                if (!string.IsNullOrEmpty(password)) {
                    sb.Append(Resources.Option_Password);
                    sb.Append('\"');
                    sb.Append(escapeArgument(password));
                    sb.Append('\"');
                }
            }

            // Build the section that relates to silence.
            if (silent) {
                sb.Append(Resources.Option_Silent);
            }

            // Determine the target part of the command line based on the target type and the specified custom target list.
            switch (targetType) {
                case MSBuild.TargetType.All: {
                        sb.Append(Resources.Option_Target_All);
                        break;
                    }
                case MSBuild.TargetType.Last: {
                        sb.Append(Resources.Option_Target_Last);
                        break;
                    }
                case MSBuild.TargetType.Custom: {
                        // If the custom targets list has at least one entry, then append the option.
                        if (customTargets != null && customTargets.Length > 0) {
                            sb.Append(Resources.Option_Target_Custom);
                            sb.Append('\"');
                            sb.Append(escapeArgument(customTargets));
                            sb.Append('\"');
                        }
                        // Otherwise tell the user that they need to specify the list. 
                        else {
                            Log.LogError(Resources.Error_NoCustomTargets);
                        }
                        break;
                    }
            }

            // If the current target is not custom and a custom target list is present, then show a warning.
            if (targetType != MSBuild.TargetType.Custom && !string.IsNullOrEmpty(customTargets)) {
                Log.LogWarning(Resources.Warning_ExtraCustomTargets);
            }

            // Determine the elevation part of the command line, based on the user's specification.
            if (overrideElevationType.HasValue) {
                switch (overrideElevationType.Value) {
                    case UpdateElevationType.None: {
                            sb.Append(Resources.Option_Elevation_None);
                            break;
                        }
                    case UpdateElevationType.Service: {
                            sb.Append(Resources.Option_Elevation_Service);
                            break;
                        }
                    case UpdateElevationType.Uac: {
                            sb.Append(Resources.Option_Elevation_Uac);
                            break;
                        }
                }
            }

            // If the summary file is not null, append it to the command line.
            if (!string.IsNullOrEmpty(summaryFile)) {
                sb.Append(Resources.Option_SummaryFile);
                sb.Append('\"');
                sb.Append(escapeArgument(summaryFile));
                sb.Append('\"');
            }

            // If the custom data file is not null, append it to the command line.
            if (!string.IsNullOrEmpty(customDataFile)) {
                sb.Append(Resources.Option_CustomDataFile);
                sb.Append('\"');
                sb.Append(escapeArgument(customDataFile));
                sb.Append('\"');
            }

            // Determine the test part of the command line, based on the user's specification.
            if (testOnly) {
                sb.Append(Resources.Option_Availability_Test);
            }
            else {
                sb.Append(Resources.Option_Availability_Normal);
            }

            // If the action base is not null, append it to the command line.
            if (!string.IsNullOrEmpty(actionBaseDirectory)) {
                sb.Append(Resources.Option_ActionBase);
                sb.Append('\"');
                sb.Append(escapeArgument(actionBaseDirectory));
                sb.Append('\"');
            }

            return sb.ToString();
        }

        /// <summary>
        /// Quoting follows the Windows command-line rule: backslashes are literal unless they
        /// precede a quote. Before a quote, 2n+1 backslashes are written for n, and trailing
        /// backslashes are doubled because the caller adds a closing quote. For example, a\"b
        /// becomes a\\\"b, and C:\dir\ becomes C:\dir\\.
        /// </summary>
        private static string escapeArgument(string value) {
            // Escape quotes and the backslashes that precede them or end the value, so the argument stays within its quotes.
            StringBuilder sb = new StringBuilder();
            int backslashes = 0;
            foreach (char c in value) {
                if (c == '\\') {
                    backslashes++;
                    continue;
                }
                if (c == '\"') {
                    // The n backslashes before the quote each become two, and one more escapes the
                    // quote itself.
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else {
                    sb.Append('\\', backslashes);
                }
                backslashes = 0;
                sb.Append(c);
            }
            // Trailing backslashes are doubled so that the closing quote appended by the caller is
            // not escaped. Every caller wraps the result in quotes, so this rule depends on that
            // wrapping.
            sb.Append('\\', backslashes * 2);
            return sb.ToString();
        }

        /// <summary>
        /// The replacement matches the exact text written by buildCommandLine: the password option,
        /// a quote, the escaped password, a quote. If that format changes in one place but not the
        /// other, passwords reach the log in clear text.
        /// </summary>
        private string maskPasswords(string commandLine) {
            // Hide the passwords of the publish locations before the command line is written to the log.
            string masked = commandLine;
            foreach (ITaskItem item in publishLocations) {
                string password = item.GetMetadata("Password");
                if (!string.IsNullOrEmpty(password)) {
                    // This is a plain text replace, so any other argument that happens to contain
                    // the same option-and-password text is masked too.
                    masked = masked.Replace(Resources.Option_Password + "\"" + escapeArgument(password) + "\"", Resources.Option_Password + "\"****\"");
                }
            }
            return masked;
        }

        /// <summary>
        /// The search order is: the explicit location, given as either a file or a directory; then
        /// the directory from the registry; then the current directory; then each entry of PATH.
        /// Only the last failure logs an error. null means the tool was not found.
        /// </summary>
        private string getBuilderLocation() {
            string builderFileName;

            if (!string.IsNullOrEmpty(lannoRexUpdateCmdLocation)) {
                // An explicit location may name the executable itself, or the directory that
                // contains it.
                if (File.Exists(lannoRexUpdateCmdLocation)) {
                    builderFileName = lannoRexUpdateCmdLocation;
                }
                else {
                    builderFileName = Path.Combine(lannoRexUpdateCmdLocation, ExecutableName);
                    if (!File.Exists(builderFileName)) {
                        builderFileName = null;
                    }
                }
            }
            else {
                string updateMakeDirectory = getMakeUpdateDirectory();
                if (updateMakeDirectory != null) {
                    builderFileName = Path.Combine(updateMakeDirectory, ExecutableName);
                    if (!File.Exists(builderFileName)) {
                        builderFileName = null;
                    }
                }
                else {
                    builderFileName = null;
                }
            }

            // If the executable has not been found yet, continue...
            if (builderFileName == null) {
                // Test using current directory.
                builderFileName = Path.Combine(Environment.CurrentDirectory, ExecutableName);

                // If the file could not be found, then...
                if (!File.Exists(builderFileName)) {

                    // Test using PATH.
                    string[] pathList;
                    // An empty PATH entry combines to a bare file name, which File.Exists resolves
                    // against the current directory.
                    pathList = Environment.GetEnvironmentVariable("PATH").Split(new char[] { Path.PathSeparator });
                    bool found = false;
                    foreach (string path in pathList) {

                        // Build the complete path and see whether the file exists.
                        builderFileName = Path.Combine(path, ExecutableName);
                        if (File.Exists(builderFileName)) {
                            found = true;
                            break;
                        }
                    }
                    // If the file could not be found, then...
                    if (!found) {
                        builderFileName = null;
                        Log.LogError(Resources.Error_CannotFindBuilder, ExecutableName);
                    }
                }
            }
            return builderFileName;
        }

        /// <summary>
        /// The tool is expected in a sibling MakeUpdate folder next to the library directory
        /// registered under the .NET 2.0 AssemblyFoldersEx key. Every registry failure yields null,
        /// so the caller moves on to the next search step.
        /// </summary>
        private static string getMakeUpdateDirectory() {
            try {
                // Open the key where the installation directory of the Update Library is stored.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\.NETFramework\\v2.0.50727\\AssemblyFoldersEx\\Ralbevio.LannoRex.Update", false)) {
                    // If the key exists, ...
                    if (key != null) {
                        // Try to get the value of the key. Exceptions related to security, ACL, IO, IOexceptions etc. are covered by the try-catch clause around the using block.
                        string dir = key.GetValue(null, string.Empty) as string;
                        // If the value exists and its string version is not null, ...
                        if (dir != null) {
                            // Return the combined path to the directory of the tool.
                            return Path.Combine(dir, "..", "MakeUpdate");
                        }
                    }
                }
            }
            // All exceptions that might occur here are only related to the key and do not indicate a serious error, so, the null reference return statement is used for all exceptions.
            catch (ArgumentException) { }
            catch (ObjectDisposedException) { }
            catch (System.Security.SecurityException) { }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }

            // The key could not be opened or the value of the key was not found or the combined path was invalid.
            return null;
        }
        #endregion
    }
}
