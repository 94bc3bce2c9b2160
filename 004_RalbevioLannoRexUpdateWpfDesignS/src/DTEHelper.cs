/*
 * Finds the Visual Studio automation object for the current process by reading the COM running
 * object table. It uses that object, when present, to build an update project from wizard settings
 * and configure an UpdateController. Outside an IDE it asks for a save location instead.
 * GetRunningObjectTable feeds GetRunningVSIDETable, which feeds GetDTE. CreateNewProject and
 * CheckControllerReference both branch on whether GetDTE finds an IDE. getMakeUpdateDirectory
 * reads the install folder from the registry, and every tool launcher and the controller reference
 * fallback build their paths from it.
 */
namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared {

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Windows;
    using Ralbevio.LannoRex.Update.Controller;
    using EnvDTE;
    using VSLangProj;
    using System.Diagnostics;
    using Microsoft.Win32;
    using System.ComponentModel;
    using Ralbevio.LannoRex.Update.Wpf.Design.Shared.Properties;

    internal static class DTEHelper {
        /// <summary>
        /// IEnumMoniker.Next returns this value only when it fetched the requested moniker, so any
        /// other value ends the enumeration loop.
        /// </summary>
        private const uint S_OK = 0;

        /// <summary>
        /// Maps each running moniker's display name to its registered object. When two entries
        /// share a display name, the first one enumerated is kept and the later ones are skipped.
        /// </summary>
        private static IDictionary<string, object> GetRunningObjectTable() {
            IDictionary<string, object> dictionary = new Dictionary<string, object>();
            NativeMethods.GetRunningObjectTable(0, out IRunningObjectTable ot);
            ot.EnumRunning(out IEnumMoniker enumMoniker);
            enumMoniker.Reset();
            // Passing IntPtr.Zero means Next does not report a fetched count, so the loop relies
            // only on the return code.
            IntPtr pceltFetched = IntPtr.Zero;
            // A one-element buffer, so each Next call fetches a single moniker into rgelt[0].
            IMoniker[] rgelt = new IMoniker[1];
            while (enumMoniker.Next(1, rgelt, pceltFetched) == S_OK) {
                // GetDisplayName needs a bind context, so a new one is created for each moniker
                // and released right after the name is read.
                NativeMethods.CreateBindCtx(0, out IBindCtx bindCtx);
                rgelt[0].GetDisplayName(bindCtx, null, out string displayName);
                Marshal.ReleaseComObject(bindCtx);
                ot.GetObject(rgelt[0], out object runningObjectVal);
                if(!dictionary.ContainsKey(displayName)) {
                    dictionary.Add(displayName, runningObjectVal);
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Keeps only entries whose display name starts with the given prefix and whose object
        /// implements _DTE. The full key is kept because GetDTE matches on its trailing process ID.
        /// </summary>
        internal static IDictionary<string, _DTE> GetRunningVSIDETable() {
            IDictionary<string, object> dictionary = GetRunningObjectTable();
            IDictionary<string, _DTE> vsRot = new Dictionary<string, _DTE>();
            foreach(string key in dictionary.Keys) {
                if(key.StartsWith("!VisualStudio.DTE", StringComparison.Ordinal)) {
                    if(dictionary[key] is _DTE dte)
                        vsRot.Add(key, dte);
                }
            }
            return vsRot;
        }

        /// <summary>
        /// Expects settings to hold ApplicationId (Guid), PublicPath, PublishLocation,
        /// ApplicationName, ElevationType (int), UpdateLocationUserName, Password, Domain, and
        /// UseHostAssemblyVersion (bool). A missing key makes the dictionary indexer throw. Returns
        /// the configured controller, or null when the save dialog is cancelled or saving fails.
        /// </summary>
        internal static UpdateController CreateNewProject(IDictionary<string, object> settings) {
            UpdateController controller = new UpdateController();
            Design.Shared.UpdateProject updateProject = new Design.Shared.UpdateProject((Guid)settings["ApplicationId"]);
            // Set to true only after every step finishes. The finally block disposes the
            // controller on exceptions and on both null returns.
            bool succeeded = false;
            try {
                // Set up the controller
                updateProject.UpdateLocation = settings["PublicPath"].ToString();
                updateProject.PublishLocation = settings["PublishLocation"].ToString();
                updateProject.UpdateTitleText = settings["ApplicationName"].ToString();

                // The controller's ID is parsed from the project's ApplicationID rather than read
                // from settings, so the two stay the same.
                controller.ApplicationId = new Guid(updateProject.ApplicationID);
                controller.PublicKeyToken = updateProject.PublicKey;
                controller.ElevationType = getUpdateElevationType((int)settings["ElevationType"]);
                controller.UpdateLocation = settings["PublicPath"].ToString();
                // Credentials are copied only when a user name is given; otherwise the password
                // and domain are left unset on the controller.
                if(!string.IsNullOrEmpty(settings["UpdateLocationUserName"].ToString())) {
                    controller.UpdateLocationUserName = settings["UpdateLocationUserName"].ToString();
                    controller.UpdateLocationPassword = settings["UpdateLocationPassword"].ToString();
                    controller.UpdateLocationDomain = settings["UpdateLocationDomain"].ToString();
                }
                controller.UseHostAssemblyVersion = (bool)settings["UseHostAssemblyVersion"];

                string aupPath = string.Empty;
                // GetDTE returns null when no Visual Studio instance owns this process, and that
                // chooses the branch below.
                _DTE applicationObject = GetDTE();

                // If we're not running in VS, then prompt for save to determine the
                // update project's path and file name and execute it.
                if(applicationObject == null) {
                    Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();

                    saveFileDialog.CheckPathExists = true;
                    saveFileDialog.Filter = "LannoRex Update Project|*.aup";
                    saveFileDialog.OverwritePrompt = true;
                    saveFileDialog.Title = "Save LannoRex Update Project";

                    // Defaults to a subfolder of the Personal folder. If creating that folder
                    // throws, it falls back to the Personal folder itself.
                    string defaultDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "LannoRex Update Projects");
                    if(!Directory.Exists(defaultDir)) {
                        try {
                            Directory.CreateDirectory(defaultDir);
                        }
                        catch(Exception) {
                            defaultDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        }
                    }

                    // Set the default directory on the save dialog, and also add in an
                    // incrementer in case we've already gone through this and have
                    // projects in our folder.
                    saveFileDialog.InitialDirectory = defaultDir;
                    // MakeUnique is seeded with 0 so repeated runs suggest a file name that is not
                    // yet taken in the folder.
                    saveFileDialog.FileName = Path.GetFileName(UpdateProject.MakeUnique(Path.Combine(defaultDir, "Project.aup"), 0));

                    // ShowDialog returns bool?, and a null result is treated the same as Cancel.
                    // Either way the method returns null and the finally block disposes the
                    // controller.
                    if(saveFileDialog.ShowDialog() ?? false) {
                        try {
                            // The project name comes from the chosen file name, e.g. Project1.aup
                            // gives Project1.
                            updateProject.ProjectName = Path.GetFileNameWithoutExtension(saveFileDialog.FileName);
                            aupPath = updateProject.Save(saveFileDialog.FileName, false);
                        }
                        catch(Exception ex) {
                            MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.NewSetup_Error, ex.Message), Resources.NewSetup_SaveErrorCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                            return null;
                        }
                    } else {
                        return null;
                    }
                }
                // Retrieve information about the project from the DTE if we don't.
                else {
                    // Uses the project that owns the active document, so this branch needs an open
                    // document in the IDE.
                    Project p = applicationObject.ActiveDocument.ProjectItem.ContainingProject;
                    string aup = p.FileName;
                    string projectName = p.Name;
                    string mainAssemblyPath = getVsProjOutputPath(p);

                    List<string> projectLocations = new List<string>();
                    VSProject vsProj = (VSProject)p.Object;
                    // Only project-to-project references (non-null SourceProject) add an output
                    // path. Plain assembly references are skipped.
                    foreach(VSLangProj.Reference reference in vsProj.References) {
                        if(reference.SourceProject != null)
                            projectLocations.Add(getVsProjOutputPath(reference.SourceProject));
                    }

                    if((bool)settings["UseHostAssemblyVersion"]==true) {
                        updateProject.AddAssemblyInfoLink(mainAssemblyPath);
                    }
                    updateProject.ProjectName = projectName;
                    // The host's output is mapped first, followed by each referenced project's
                    // output.
                    updateProject.FileMappings.Add(mainAssemblyPath);
                    foreach(string loc in projectLocations) {
                        updateProject.FileMappings.Add(loc);
                    }

                    // Save the project.
                    aupPath = updateProject.Save(Path.Combine(Path.GetDirectoryName(aup), string.Format(CultureInfo.InvariantCulture, "{0}.aup", Path.GetFileNameWithoutExtension(aup))));

                    // Register application if needed.
                    if(controller.ElevationType == UpdateElevationType.LannoRexUpdateService && (bool)settings["RegisterApplication"]) {
                        // Registration runs only for service elevation with RegisterApplication
                        // set. RegisterApplication is not read at all for other elevation types
                        // because && stops early.
                        string regUtility = Path.Combine(getMakeUpdateDirectory(), "ServiceRegistrationUtility.exe");
                        if(File.Exists(regUtility)) {
                            // Build the registration arguments.
                            string regUtilityArgs = string.Format(CultureInfo.InvariantCulture, @"/add ""{0}"" ""{1}""", mainAssemblyPath, updateProject.PublicKey);

                            try {
                                using(System.Diagnostics.Process regUtilityProcess = new System.Diagnostics.Process()) {
                                    // The arguments are /add followed by the quoted main assembly
                                    // path and the quoted public key.
                                    regUtilityProcess.StartInfo = new ProcessStartInfo(regUtility, regUtilityArgs);
                                    regUtilityProcess.Start();
                                    // Blocks until the utility exits so that ExitCode can be read.
                                    regUtilityProcess.WaitForExit();

                                    // Exit code 0 shows nothing, 2 reports the application as
                                    // already registered, and any other code, or a failed launch,
                                    // shows the unknown-error message. None of these stop project
                                    // creation.
                                    if(regUtilityProcess.ExitCode != 0) {
                                        if(regUtilityProcess.ExitCode == 2) {
                                            MessageBox.Show(Resources.RegUtility_AlreadyRegisteredError, Resources.RegUtility_Title, MessageBoxButton.OK);
                                        }
                                        else {
                                            MessageBox.Show(Resources.RegUtility_UnknownError, Resources.RegUtility_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                }
                            }
                            catch(Exception) {
                                MessageBox.Show(Resources.RegUtility_UnknownError, Resources.RegUtility_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else {
                            MessageBox.Show(Resources.RegUtility_NotFound, Resources.RegUtility_Title, MessageBoxButton.OK);
                        }
                    }
                }

                // Open the project file.
                try {
                    // Starting the .aup path hands it to the shell's associated handler.
                    // Missing-association and missing-file errors are swallowed, so the method
                    // still succeeds.
                    System.Diagnostics.Process.Start(aupPath);
                }
                catch(Win32Exception) {
                    // Swallow it, if the project exists and not open the project folder, fine.
                }
                catch(FileNotFoundException) {
                    // Swallow it, if the project exists and not open the project folder, fine.
                }
                succeeded = true;
            }
            finally {
                if(!succeeded) {
                    // Shut down the controller if we're not returing it.  Returning it
                    // will cause it to copy on calling Save to destionation location.
                    controller.Dispose();
                }
            }
            // On success the controller is not disposed here, and disposing it becomes the
            // caller's job.
            return controller;
        }

        /// <summary>
        /// Selects the table entry whose key ends with this process's ID written in invariant
        /// digits, e.g. ID 4120 matches a key ending in 4120. If several keys match, the last one
        /// enumerated wins, and the result is null when none match.
        /// </summary>
        internal static _DTE GetDTE() {
            _DTE dte = null;
            IDictionary<string, _DTE> table = GetRunningVSIDETable();
            int currentProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
            foreach(string key in table.Keys) {
                if(key.EndsWith(currentProcessId.ToString(CultureInfo.InvariantCulture), StringComparison.Ordinal)) {
                    dte = (_DTE)table[key];
                }
            }
            return dte;
        }

        /// <summary>
        /// Joins the project's FullPath, the active configuration's OutputPath and the
        /// OutputFileName, e.g. C:\Proj\ + bin\Debug\ + App.exe gives C:\Proj\bin\Debug\App.exe.
        /// </summary>
        private static string getVsProjOutputPath(Project project) {
            string path = project.Properties.Item("FullPath").Value.ToString();
            path = Path.Combine(path, project.ConfigurationManager.ActiveConfiguration.Properties.Item("OutputPath").Value.ToString());
            path = Path.Combine(path, project.Properties.Item("OutputFileName").Value.ToString());
            return path;
        }

        /// <summary>
        /// Maps the wizard's numeric choice to an elevation type: 1 is UAC, 2 is
        /// LannoRexUpdateService, and any other value is None.
        /// </summary>
        private static UpdateElevationType getUpdateElevationType(int elevationNum) {
            // Starts at None so that the default branch needs no assignment.
            UpdateElevationType elevationType = UpdateElevationType.None;
            switch(elevationNum) {
                case 1:
                    elevationType = UpdateElevationType.UAC;
                    break;
                case 2:
                    elevationType = UpdateElevationType.LannoRexUpdateService;
                    break;
                default:
                    break;
            }
            return elevationType;
        }

        private static string getMakeUpdateDirectory() {
            // Reads the key's default value, and an empty string is used when that value is
            // absent.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\.NETFramework\v2.0.50727\AssemblyFoldersEx\Ralbevio.LannoRex.Update",false);
            string path = (string)key.GetValue("", string.Empty);
            // Goes up one level to a sibling MakeUpdate folder, e.g. C:\X\Asm becomes
            // C:\X\Asm\..\MakeUpdate, which resolves to C:\X\MakeUpdate.
            path = Path.Combine(path, @"..\MakeUpdate");
            return path;
        }

        /// <summary>
        /// Checks that the executable exists before starting it: a missing file shows a warning and
        /// a failed start shows an error. The call does not wait for the process.
        /// </summary>
        internal static void LaunchMakeUpdate() {
            string makeUpdate = Path.Combine(getMakeUpdateDirectory(), @"Ralbevio.LannoRex.Update.MakeUpdate.UI.exe");
            if(File.Exists(makeUpdate)) {
                try {
                    System.Diagnostics.Process.Start(makeUpdate);
                }
                catch(Exception) {
                    MessageBox.Show(Resources.LaunchMakeUpdate_UnknownError, Resources.LaunchMakeUpdate_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else {
                MessageBox.Show(Resources.LaunchMakeUpdate_NotFound, Resources.LaunchMakeUpdate_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Does nothing outside an IDE or when the active project is not a VSProject. Otherwise it
        /// adds the controller assembly from the PublicAssemblies folder next to MakeUpdate if no
        /// reference has that name, and any error while adding is ignored.
        /// </summary>
        internal static void CheckControllerReference() {
            _DTE dte = GetDTE();
            if(dte != null) {
                // Get the project.
                Project p = dte.ActiveDocument.ProjectItem.ContainingProject;
                if(p.Object is VSProject) {
                    VSProject vsProj = (VSProject)p.Object;
                    bool found = false;
                    foreach(VSLangProj.Reference reference in vsProj.References) {
                        // The ordinal comparison is case-sensitive, so only this exact name counts
                        // as present.
                        if(string.CompareOrdinal(reference.Name, "Ralbevio.LannoRex.Update.Controller")==0) {
                            found = true;
                            break;
                        }
                    }
                    if(!found) {
                        try {
                            // If the controller was not added for some reason, we'll just grab it from the directory we've installed into.
                            vsProj.References.Add(Path.Combine(getMakeUpdateDirectory(), @"..\PublicAssemblies\Ralbevio.LannoRex.Update.Controller.dll"));
                        }
                        catch(Exception) { }
                    }
                }
            }
        }

        /// <summary>
        /// Starts the registration utility with no arguments, unlike the /add call in
        /// CreateNewProject, and uses the same missing-file and launch-error messages.
        /// </summary>
        internal static void LaunchRegUtility() {
            string regUtility = Path.Combine(getMakeUpdateDirectory(), @"ServiceRegistrationUtility.exe");
            if(File.Exists(regUtility)) {
                try {
                    System.Diagnostics.Process.Start(regUtility);
                }
                catch(Exception) {
                    MessageBox.Show(Resources.RegUtility_UnknownError, Resources.RegUtility_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else {
                MessageBox.Show(Resources.RegUtility_NotFound, Resources.RegUtility_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// appIdArg is passed unchanged as the viewer's whole command line.
        /// </summary>
        internal static void LaunchLogViewer(string appIdArg) {
            string logViewer = Path.Combine(getMakeUpdateDirectory(), @"UpdateLogViewer.exe");
            if(File.Exists(logViewer)) {
                try {
                    System.Diagnostics.Process.Start(new ProcessStartInfo(logViewer, appIdArg));
                }
                catch(Exception) {
                    MessageBox.Show(Resources.LaunchLogViewer_UnknownError, Resources.LaunchLogViewer_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else {
                MessageBox.Show(Resources.LaunchLogViewer_NotFound, Resources.LaunchLogViewer_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
