/*
 * Static helpers behind the designer action-list items for an UpdateController. They find an
 * install folder through the registry, start external tools from it, paste project settings from
 * the clipboard, and run a new-setup wizard. The wizard starts in ShowNewSetupDialog, resolves the
 * host project through the EnvDTE automation object, builds and saves an UpdateProject via
 * createNewProjectWithDte or createNewProjectNoDte, and then writes the resulting settings into
 * the controller. Paste and wizard both end in updateProjectProperties, which applies a string
 * dictionary inside a designer transaction through the reflected ClipboardPropertiesHelper. All
 * user messages go through DesignerUIHelper, so callers must pass an IServiceProvider that can
 * supply IUIService.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel.Design;
using System.IO;
using VSLangProj;
using EnvDTE;
using Ralbevio.LannoRex.Update.Wpf.Design.Shared;
using Process = System.Diagnostics.Process;

namespace Ralbevio.LannoRex.Update.Controller.Design
{
    /// <summary>
    /// Holds no state of its own apart from the reflection cache in the nested
    /// ClipboardPropertiesHelper; every launch, paste and wizard method reports to the user only
    /// through the service provider it is given.
    /// </summary>
    static class ActionListHelper
    {
        #region Helper methods used by the action list items

        /// <summary>
        /// Reads the default value of a read-only HKLM key and returns the sibling folder
        /// "..\MakeUpdate" next to it. Path.Combine does not resolve "..", so an install path of
        /// C:\X\Bin yields C:\X\Bin\..\MakeUpdate. The result is null when the key is missing, when
        /// the value is not a string, or when any of the caught registry or IO exceptions occurs.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GetMakeUpdateDirectory()
        {
            try
            {
                using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\.NETFramework\v2.0.50727\AssemblyFoldersEx\Ralbevio.LannoRex.Update", false))
                {
                    if (subKey != null)
                    {
                        // GetValue(null, ...) reads the key's unnamed default value, and a missing
                        // default returns string.Empty rather than null. The null check therefore
                        // filters only non-string values, and an empty value produces the relative
                        // path ..\MakeUpdate.
                        string installPath = subKey.GetValue(null, string.Empty) as string;
                        if (installPath != null)
                            return Path.Combine(installPath, @"..\MakeUpdate"); //Not Localizable
                    }
                }
            }
            catch (ArgumentException) { }
            catch (System.Security.SecurityException) { }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            catch (ObjectDisposedException) { }

            // Every failure above ends here, and callers read null as "tools folder not
            // available".
            return null;
        }

        /// <summary>
        /// Only checks that the registry lookup resolves to a path; whether any executable exists
        /// there is checked later, at launch time.
        /// </summary>
        public static bool CanLaunchApplications()
        {
            return GetMakeUpdateDirectory() != null;
        }

        #region Methods to launching the various applications

        /// <summary>
        /// Starts ServiceRegistrationUtility.exe from the tools folder with no arguments. A
        /// successful start returns at once; every other path ends at the not-found message. When
        /// Process.Start throws, the error is shown first and control then falls through, so the
        /// not-found message follows it.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static void LaunchServiceRegistrationUtility(IServiceProvider uiServiceProvider)
        {
            // Checked before any work, because every outcome of this method, success aside, needs
            // the provider to show a message.
            if (uiServiceProvider == null)
                throw new ArgumentNullException("uiServiceProvider");

            string makeUpdateDir = GetMakeUpdateDirectory();
            if (makeUpdateDir != null)
            {
                string fullPath = Path.Combine(makeUpdateDir, "ServiceRegistrationUtility.exe");
                if (File.Exists(fullPath))
                {
                    try
                    {
                        Process.Start(fullPath);
                        // Returning here is the only way to skip the not-found message below.
                        return;
                    }
                    catch (InvalidOperationException ex)
                    { DesignerUIHelper.ShowUIErrorMessage(uiServiceProvider, Properties.Resources.RegUtility_UnknownError, ex); }
                    catch (System.Runtime.InteropServices.ExternalException ex)
                    { DesignerUIHelper.ShowUIErrorMessage(uiServiceProvider, Properties.Resources.RegUtility_UnknownError, ex); }
                }
            }

            DesignerUIHelper.ShowUIMessage(uiServiceProvider, Properties.Resources.RegUtility_NotFound, Properties.Resources.RegUtility_Title, MessageBoxButtons.OK);
        }

        /// <summary>
        /// Starts UpdateLogViewer.exe, passing the application id as its single command-line
        /// argument. The rest of the flow matches LaunchServiceRegistrationUtility: return on
        /// success, and the error message then the not-found message on a start failure.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static void LaunchLogViewer(IServiceProvider uiServiceProvider, Guid? applicationId)
        {
            if (uiServiceProvider == null)
                throw new ArgumentNullException("uiServiceProvider");

            string applicationIdString;
            // The "N" format gives 32 hex digits with no hyphens or braces. A null id or
            // Guid.Empty gives an empty argument string, so the viewer is started with no argument
            // at all.
            if (applicationId.HasValue && applicationId.Value != Guid.Empty)
                applicationIdString = applicationId.Value.ToString("N");
            else
                applicationIdString = string.Empty;

            string makeUpdateDir = GetMakeUpdateDirectory();
            if (makeUpdateDir != null)
            {
                string fullPath = Path.Combine(makeUpdateDir, "UpdateLogViewer.exe");
                if (File.Exists(fullPath))
                {
                    try
                    {
                        Process.Start(new ProcessStartInfo(fullPath, applicationIdString));
                        return;
                    }
                    catch (InvalidOperationException ex)
                    { DesignerUIHelper.ShowUIErrorMessage(uiServiceProvider, Properties.Resources.LaunchLogViewer_UnknownError, ex); }
                    catch (System.Runtime.InteropServices.ExternalException ex)
                    { DesignerUIHelper.ShowUIErrorMessage(uiServiceProvider, Properties.Resources.LaunchLogViewer_UnknownError, ex); }
                }
            }

            DesignerUIHelper.ShowUIMessage(uiServiceProvider, Properties.Resources.LaunchLogViewer_NotFound, Properties.Resources.LaunchLogViewer_Title, MessageBoxButtons.OK);
        }

        /// <summary>
        /// Starts the MakeUpdate UI executable with no arguments, using the same lookup,
        /// return-on-success and fall-through messaging as the other two launchers.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static void LaunchMakeUpdate(IServiceProvider uiServiceProvider)
        {
            if (uiServiceProvider == null)
                throw new ArgumentNullException("uiServiceProvider");

            string makeUpdateDir = GetMakeUpdateDirectory();
            if (makeUpdateDir != null)
            {
                string fullPath = Path.Combine(makeUpdateDir, "Ralbevio.LannoRex.Update.MakeUpdate.UI.exe");
                if (File.Exists(fullPath))
                {
                    try
                    {

                        Process.Start(new ProcessStartInfo(fullPath));
                        return;
                    }
                    catch (InvalidOperationException ex)
                    { DesignerUIHelper.ShowUIErrorMessage(uiServiceProvider, Properties.Resources.LaunchMakeUpdate_UnknownError, ex); }
                    catch (System.Runtime.InteropServices.ExternalException ex)
                    { DesignerUIHelper.ShowUIErrorMessage(uiServiceProvider, Properties.Resources.LaunchMakeUpdate_UnknownError, ex); }
                }
            }

            DesignerUIHelper.ShowUIMessage(uiServiceProvider, Properties.Resources.LaunchMakeUpdate_NotFound, Properties.Resources.LaunchMakeUpdate_Title, MessageBoxButtons.OK);
        }

        #endregion

        #region Methods to handle pasting project settings between controls

        /// <summary>
        /// Reads the clipboard on an STA thread, turns its contents into a name/value table through
        /// the reflected GetProperties, and applies the table to the controller with a success
        /// prompt. If reading the clipboard failed, tryGetClipboardData has already reported the
        /// error and returned null, and that null is still handed to GetProperties.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static void PasteProjectProperties(IServiceProvider serviceProvider, UpdateController controller)
        {
            IDataObject clipboardObject = tryGetClipboardData(serviceProvider);
            Dictionary<string, string> propertyTable = ClipboardPropertiesHelper.GetProperties(clipboardObject);
            // A null table means the clipboard held no recognised settings. Nothing is applied in
            // that case, and only the error message is shown.
            if (propertyTable != null)
            {
                updateProjectProperties(serviceProvider, controller, propertyTable, Properties.Resources.PasteProjectSettings_TransactionDescription, true);
            }
            else
            {
                DesignerUIHelper.ShowUIErrorMessage(serviceProvider,
                    Properties.Resources.PasteProjectSettings_Error_NoSettingsOnClipboard);
            }
        }

        /// <summary>
        /// Applies propertyTable to the controller through the reflected ApplyProperties, inside a
        /// designer transaction so that the change can be undone as one step. When the host has no
        /// IDesignerHost, nothing is applied and only an error is shown. The transaction is
        /// committed after the optional prompt, so it stays open while the message box is up.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        static void updateProjectProperties(IServiceProvider serviceProvider, UpdateController controller, Dictionary<string, string> propertyTable, string transactionDescription, bool showCompletionPrompt)
        {
            IDesignerHost designerHost = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (designerHost != null)
            {
                DesignerTransaction transaction = null;
                try
                {
                    // When the host is already inside a transaction, transaction stays null and
                    // these changes join the outer one, leaving commit and cancel to its owner.
                    if (!designerHost.InTransaction)
                        transaction = designerHost.CreateTransaction(transactionDescription);

                    ClipboardPropertiesHelper.ApplyProperties(controller, propertyTable);

                    if (showCompletionPrompt)
                    {
                        DesignerUIHelper.ShowUIMessage(serviceProvider,
                                                       Properties.Resources.PasteProjectSettings_Success,
                                                       Properties.Resources.PasteProjectSettings_Title,
                                                       MessageBoxButtons.OK);
                    }
                    // Commit is reached only when ApplyProperties and the prompt both complete
                    // without throwing.
                    if (transaction != null)
                        transaction.Commit();
                }
                catch (Exception)
                {
                    // Any exception rolls back a transaction this method opened. The bare throw
                    // then rethrows the exception with its original stack.
                    if (transaction != null)
                        transaction.Cancel();
                    throw;
                }
            }
            else
            {
                DesignerUIHelper.ShowUIErrorMessage(serviceProvider,
                    Properties.Resources.PasteProjectSettings_Error_CannotAccessDesigner);
            }
        }

        /// <summary>
        /// Clipboard access requires an STA thread. On an STA caller the read runs inline;
        /// otherwise a temporary STA thread runs it, and the caller blocks until that thread ends.
        /// Returns the data object, or null after showing an error when every retry failed.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        static IDataObject tryGetClipboardData(IServiceProvider uiServiceProvider)
        {
            ClipboardDataRetriever State = new ClipboardDataRetriever();
            if (System.Threading.Thread.CurrentThread.GetApartmentState() == System.Threading.ApartmentState.STA)
            {
                State.GetData();
            }
            else
            {
                System.Threading.Thread StaThread = new System.Threading.Thread(State.GetData);
                StaThread.SetApartmentState(System.Threading.ApartmentState.STA);
                StaThread.Start();
                // Join makes the read synchronous, so the State fields below are read only after
                // the worker thread has finished writing them.
                StaThread.Join();
            }
            if (State.Error != null)
            {
                string errorMessage = Properties.Resources.PasteProjectSettings_Error_ClipboardFailed;
                DesignerUIHelper.ShowUIErrorMessage(uiServiceProvider, errorMessage, State.Error);
                return null;
            }
            else
                return State.Data;
        }

        /// <summary>
        /// Carries the clipboard result across threads: GetData writes Data and Error, and
        /// tryGetClipboardData reads them once GetData or Join has returned.
        /// </summary>
        private class ClipboardDataRetriever
        {
            public IDataObject Data;
            public Exception Error;

            public ClipboardDataRetriever()
            {
            }

            /// <summary>
            /// Makes up to five attempts and breaks on the first attempt that does not throw
            /// ExternalException. Five failures in a row cost four to five 50 ms sleeps, about 250
            /// ms, and leave Data null with Error set to the last exception. Exceptions of any
            /// other type are not caught here.
            /// </summary>
            public void GetData()
            {
                Exception lastError = null;
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        Data = Clipboard.GetDataObject();
                    }
                    catch (System.Runtime.InteropServices.ExternalException ex)
                    {
                        lastError = ex;
                        // Waits 50 ms before the next attempt; only the most recent exception is
                        // kept for reporting.
                        System.Threading.Thread.Sleep(50);
                        continue;
                    }
                    break;
                }
                // Error is set only when Data is still null. If an attempt succeeds but returns
                // null, Error gets the exception from an earlier failed attempt, or stays null
                // when there was none.
                if (Data == null)
                    Error = lastError;
            }
        }

        //The ClipboardPropertiesHelper type is provided in the runtime assembly, rather than the
        //designer because the system file dialog used to select a project doesn't load nicely in
        //the Visual Studio IDE.
        static class ClipboardPropertiesHelper
        {
            /// <summary>
            /// Cached reflected methods of the internal helper in UpdateController's assembly. Both
            /// fields are assigned together, and only when both methods are found.
            /// </summary>
            static System.Reflection.MethodInfo mGetPropertiesMethod;
            static System.Reflection.MethodInfo mApplyPropertiesMethod;

            /// <summary>
            /// Scans every type in UpdateController's assembly for the helper's full name, then
            /// looks up both methods as static, public or non-public. GetMethod by name alone
            /// requires that name to be unique on the type. If the type or either method is
            /// missing, both fields stay null.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            private static void ensureInitialized()
            {
                // mGetPropertiesMethod serves as the "initialised" flag. Because a failed lookup
                // leaves it null, the whole scan is repeated on the next call.
                if (mGetPropertiesMethod == null)
                {
                    Type propertyHelperType = null;
                    System.Reflection.MethodInfo getMethod = null;
                    System.Reflection.MethodInfo applyMethod = null;
                    foreach (Type type in typeof(UpdateController).Assembly.GetTypes())
                    {
                        if (type.FullName == "Ralbevio.LannoRex.Update.Controller.Internal.ClipboardPropertiesHelper") //Not Localizable
                        {
                            propertyHelperType = type;
                            break;
                        }
                    }

                    if (propertyHelperType != null)
                    {
                        getMethod = propertyHelperType.GetMethod("GetProperties", //Not Localizable
                            System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                        applyMethod = propertyHelperType.GetMethod("ApplyProperties", //Not Localizable
                            System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                        if (getMethod != null && applyMethod != null)
                        {
                            // The apply method is stored before the field used as the flag, so a
                            // non-null mGetPropertiesMethod always comes with
                            // mApplyPropertiesMethod already set.
                            mApplyPropertiesMethod = applyMethod;
                            mGetPropertiesMethod = getMethod;
                        }
                    }
                }
            }

            /// <summary>
            /// Forwards the data object to the reflected method and casts its result, which must be
            /// a Dictionary&lt;string, string&gt; or null. Exceptions thrown inside the reflected
            /// method arrive wrapped in TargetInvocationException.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public static Dictionary<string, string> GetProperties(IDataObject dataObject)
            {
                ensureInitialized();
                return (Dictionary<string, string>)mGetPropertiesMethod.Invoke(null, new object[] { dataObject });
            }

            /// <summary>
            /// Invokes the reflected method with the controller and the table, in that order, which
            /// must match the reflected method's parameter list.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public static void ApplyProperties(UpdateController controller, Dictionary<string, string> propertyTable)
            {
                ensureInitialized();
                mApplyPropertiesMethod.Invoke(null, new object[] { controller, propertyTable });
            }
        }

        #endregion

        #region Methods to handle the new project wizard integration

        /// <summary>
        /// Runs the new-setup wizard. It first asks for confirmation when the controller already
        /// has an ApplicationId, then shows NewSetupDialog. On OK it creates and saves the project
        /// file, writes the new settings into the controller without a success prompt, renames the
        /// target display, and opens the saved file. A cancel at any step, or a null project path,
        /// ends the method before the controller is changed.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static void ShowNewSetupDialog(IServiceProvider serviceProvider, UpdateController controller, object targetControl)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("uiServiceProvider");
            if (controller == null)
                throw new ArgumentNullException("controller");

            // Only an explicit No stops the wizard. When no IUIService is available, ShowUIMessage
            // returns Cancel, and the wizard goes on as if Yes were chosen.
            if (controller.ApplicationId != Guid.Empty)
            {
                if (DialogResult.No == DesignerUIHelper.ShowUIMessage(serviceProvider,
                                                                      Properties.Resources.NewSetup_AlreadySetup,
                                                                      Properties.Resources.NewSetup_AlreadySetup_Title,
                                                                      MessageBoxButtons.YesNo))
                    return;
            }

            // Built before the dialog is shown and simply dropped if the dialog is not confirmed
            // with OK.
            UpdateProject newProject = new UpdateProject();
            using (NewSetupDialog dialog = new NewSetupDialog())
            {
                if (DesignerUIHelper.ShowUIDialog(serviceProvider, dialog) == DialogResult.OK)
                {
                    newProject.ApplicationID = dialog.ApplicationId.ToString();
#pragma warning disable 0618 //Call to obsolete UpdateLocation setter
                    newProject.UpdateLocation = dialog.UpdateLocation;
#pragma warning restore
                    newProject.PublishLocation = dialog.PublishLocation;
                    newProject.UpdateTitleText = dialog.ApplicationName;

                    //Try to get the host project
                    _DTE dte = (_DTE)serviceProvider.GetService(typeof(_DTE));
                    // The host project is resolved in two steps: first the project that contains
                    // the active document, then a single selected project. With no automation
                    // object, or with zero or several selected projects, it stays null.
                    EnvDTE.Project parentProject = null;
                    if (dte != null)
                    {
                        //Try to infer the host project from the active document first
                        Document activeDocument = dte.ActiveDocument;
                        if (activeDocument != null)
                        {
                            ProjectItem activeProjectItem = activeDocument.ProjectItem;
                            if (activeProjectItem != null)
                            {
                                parentProject = activeProjectItem.ContainingProject;
                            }
                        }

                        //If the active document was from a non-project file (e.g. MyConfigFile.config), 
                        //try to infer the project from the selected project
                        if (parentProject == null)
                        {
                            System.Array selectedProjectsArray = dte.ActiveSolutionProjects as System.Array;
                            // Exactly one selected project is required, so a multi-project
                            // selection gives no host rather than a guessed one.
                            if (selectedProjectsArray != null && selectedProjectsArray.Length == 1)
                            {
                                parentProject = selectedProjectsArray.GetValue(0) as EnvDTE.Project;
                            }
                        }
                    }

                    string newProjectPath;
                    // Without a host project the file location comes from a save dialog; with a
                    // host it is derived from the host project's file.
                    if (parentProject == null)
                        newProjectPath = createNewProjectNoDte(serviceProvider, newProject);
                    else
                        newProjectPath = createNewProjectWithDte(serviceProvider, parentProject, dialog, newProject);

                    // Null means the user cancelled a save dialog or createNewProjectNoDte failed
                    // to save, and the controller is then left unchanged.
                    if (newProjectPath == null)
                        return;

                    //Update the local project properties
                    Dictionary<string, string> propertyTable = new Dictionary<string, string>();
                    // These keys reach the controller through the same reflected ApplyProperties
                    // call that a paste uses. Dictionary.Add throws on a duplicate key, so each
                    // key may be added only once.
                    propertyTable.Add("AppId", newProject.ApplicationID);
                    propertyTable.Add("UpdateLocation", newProject.UpdateLocation);
                    propertyTable.Add("PublicKeyToken", newProject.PublicKey);
                    propertyTable.Add("ElevationType", getUpdateElevationType(dialog.ElevationType));
                    propertyTable.Add("UpdateLocationUserName", dialog.UpdateLocationUsername);
                    propertyTable.Add("UpdateLocationPassword", dialog.UpdateLocationPassword);
                    propertyTable.Add("UpdateLocationDomain", dialog.UpdateLocationDomain);
                    // bool.ToString yields "True" or "False".
                    propertyTable.Add("UseHostAssemblyVersion", dialog.UseHostAssemblyVersion.ToString());
                    // False suppresses the paste success prompt, while the transaction still makes
                    // the change undoable.
                    updateProjectProperties(serviceProvider, controller, propertyTable, Properties.Resources.NewSetup_TransactionDescription, false);

                    //Set control title bar text to new application name
                    trySetApplicationName(targetControl, dialog.ApplicationName);

                    //Open the new project
                    try
                    {
                        // Starting a file path opens it with the shell association for its
                        // extension. Failures to open are ignored, because the project is already
                        // saved and the controller already updated.
                        Process.Start(newProjectPath);
                    }
                    catch (System.ComponentModel.Win32Exception) { }
                    catch (InvalidOperationException) { }
                    catch (FileNotFoundException) { }
                }
            }
        }

        /// <summary>
        /// Tries the four display types in a fixed order and sets ApplicationName on the first one
        /// that matches. A null target, or one of any other type, is left untouched.
        /// </summary>
        static void trySetApplicationName(object targetControl, string name)
        {
            UpdateDisplay display = targetControl as UpdateDisplay;
            if (display != null)
            {
                display.ApplicationName = name;
                return;
            }

            UpdateDetailsDisplay detailsDisplay = targetControl as UpdateDetailsDisplay;
            if (detailsDisplay != null)
            {
                detailsDisplay.ApplicationName = name;
                return;
            }

            UpdateNotifyIconDisplay notifyIconDisplay = targetControl as UpdateNotifyIconDisplay;
            if (notifyIconDisplay != null)
            {
                notifyIconDisplay.ApplicationName = name;
                return;
            }

            StatusStripUpdateDisplay statusStripDisplay = targetControl as StatusStripUpdateDisplay;
            if (statusStripDisplay != null)
            {
                statusStripDisplay.ApplicationName = name;
                return;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        static string getUpdateElevationType(LannoRexElevationType elevation)
        {
            // UACExpected maps to UAC and ServiceHostApp to the service. Any other choice keeps
            // the enum's default, whose name is returned as a string. Enum.GetName returns null
            // if the default has no named member.
            UpdateElevationType elevationType = default(UpdateElevationType);
            switch (elevation)
            {
                case LannoRexElevationType.UACExpected:
                    elevationType = UpdateElevationType.UAC;
                    break;
                case LannoRexElevationType.ServiceHostApp:
                    elevationType = UpdateElevationType.LannoRexUpdateService;
                    break;
                default:
                    break;
            }

            return Enum.GetName(typeof(UpdateElevationType), elevationType);
        }

        /// <summary>
        /// Collects the host project's output file and the output files of referenced projects, and
        /// adds them to the new project's file mappings, host output first. It saves the project
        /// beside the host project file, or at a user-chosen path when the host has no file name.
        /// Exceptions from Save propagate to the caller here, unlike in createNewProjectNoDte.
        /// </summary>
        static string createNewProjectWithDte(IServiceProvider serviceProvider, EnvDTE.Project dteProject, NewSetupDialog setupDialog, UpdateProject newProject)
        {
            string parentProjectPath = dteProject.FileName;
            string parentProjectName = dteProject.Name;
            string actualOutputFilePath = getVsProjOutputPath(dteProject);

            List<string> referenceFiles = new List<string>();
            VSProject vsproject = dteProject.Object as VSProject;
            if (vsproject != null)
            {
                // Only references backed by a project in the solution have a SourceProject; plain
                // assembly references, and references whose output path cannot be resolved, are
                // skipped.
                foreach (Reference projectReference in vsproject.References)
                {
                    if (projectReference.SourceProject != null)
                    {
                        string referenceProjectPath = getVsProjOutputPath(projectReference.SourceProject);
                        if (referenceProjectPath != null)
                            referenceFiles.Add(referenceProjectPath);
                    }
                }
            }

            // The assembly-info link needs both the dialog option and a resolvable host output
            // path.
            if (setupDialog.UseHostAssemblyVersion && (actualOutputFilePath != null))
            {
                newProject.AddAssemblyInfoLink(actualOutputFilePath);
            }

            newProject.ProjectName = parentProjectName;
            if (actualOutputFilePath != null)
                newProject.FileMappings.Add(actualOutputFilePath);
            foreach (string reference in referenceFiles)
            {
                newProject.FileMappings.Add(reference);
            }

            string newProjectPath;
            if (parentProjectPath != null)
            {
                // For a host file C:\Src\App\App.csproj, the candidate path is C:\Src\App\App.aup,
                // which is then passed through UpdateProject.MakeUnique.
                newProjectPath = UpdateProject.MakeUnique(Path.Combine(
                        Path.GetDirectoryName(parentProjectPath),
                        string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.aup",
                                      Path.GetFileNameWithoutExtension(parentProjectPath))), 0);
            }
            else
                newProjectPath = getNewProjectPath(serviceProvider);

            if (newProjectPath == null)
                return null;

            // Save returns the path actually used, and that path replaces the computed one for the
            // rest of the method.
            newProjectPath = newProject.Save(newProjectPath, false);
            // Registration happens only for elevation type 2 (the service), when the user opted in
            // and the output path is known.
            if (setupDialog.ElevationType == LannoRexElevationType.ServiceHostApp && setupDialog.RegisterApplication)
            {
                //Automatic elevation is set, so register this application with the service
                if (actualOutputFilePath != null)
                    registerApplicationWithService(serviceProvider, actualOutputFilePath, newProject.PublicKey);
            }

            return newProjectPath;
        }

        /// <summary>
        /// Runs the registration tool with arguments such as /add "C:\Out\App.exe" "k" for public
        /// key k and waits for it to exit. Exit code 0 gives no message, exit code 2 gives the
        /// already-registered message, and any other code gives the unknown-error message. A
        /// failure to start shows the error, then falls through to the not-found message.
        /// </summary>
        static void registerApplicationWithService(IServiceProvider uiServiceProvider, string executablePath, string publicKey)
        {
            string makeUpdateDir = GetMakeUpdateDirectory();
            if (makeUpdateDir != null)
            {
                string fullPath = Path.Combine(makeUpdateDir, "ServiceRegistrationUtility.exe");
                if (File.Exists(fullPath))
                {
                    string arguments = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                     "/add \"{0}\" \"{1}\"", executablePath, publicKey); //Not Localizable
                    try
                    {
                        using (Process registerProcess = new Process())
                        {
                            registerProcess.StartInfo = new ProcessStartInfo(fullPath, arguments);
                            registerProcess.Start();
                            // The wait blocks the calling thread until the tool ends, which is
                            // required before ExitCode can be read.
                            registerProcess.WaitForExit();
                            if (registerProcess.ExitCode != 0)
                            {
                                if (registerProcess.ExitCode == 2)
                                {
                                    DesignerUIHelper.ShowUIMessage(uiServiceProvider, Properties.Resources.RegUtility_AlreadyRegisteredError, Properties.Resources.RegUtility_Title, MessageBoxButtons.OK);
                                }
                                else
                                {
                                    DesignerUIHelper.ShowUIErrorMessage(uiServiceProvider, Properties.Resources.RegUtility_UnknownError);
                                }
                            }
                            // Returning inside the using block still disposes the Process.
                            return;
                        }
                    }
                    catch (InvalidOperationException ex)
                    { DesignerUIHelper.ShowUIErrorMessage(uiServiceProvider, Properties.Resources.RegUtility_UnknownError, ex); }
                    catch (System.Runtime.InteropServices.ExternalException ex)
                    { DesignerUIHelper.ShowUIErrorMessage(uiServiceProvider, Properties.Resources.RegUtility_UnknownError, ex); }
                }
            }

            DesignerUIHelper.ShowUIMessage(uiServiceProvider, Properties.Resources.RegUtility_NotFound, Properties.Resources.RegUtility_Title, MessageBoxButtons.OK);
        }

        /// <summary>
        /// Shows a save dialog with the .aup filter from resources and an overwrite prompt,
        /// starting in a default projects folder. Returns the chosen path, or null when the user
        /// cancels or no IUIService is available, because ShowUICommonDialog then returns Cancel.
        /// </summary>
        static string getNewProjectPath(IServiceProvider serviceProvider)
        {
            using (SaveFileDialog saveDialog = new SaveFileDialog())
            {
                saveDialog.CheckPathExists = true;
                saveDialog.Filter = Properties.Resources.NewSetup_SaveDialogFilter;
                saveDialog.OverwritePrompt = true;
                saveDialog.Title = Properties.Resources.NewSetup_SaveDialogTitle;
                {
                    // The default folder is "LannoRex Update Projects" under My Documents. If it
                    // cannot be created, the dialog falls back to My Documents itself.
                    string defaultDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "LannoRex Update Projects");
                    if (!Directory.Exists(defaultDirectory))
                    {
                        // Stays false when any of the five caught exceptions stops the directory
                        // from being created.
                        bool directoryExists = false;
                        try
                        {
                            Directory.CreateDirectory(defaultDirectory);
                            directoryExists = true;
                        }
                        catch (IOException) { }
                        catch (UnauthorizedAccessException) { }
                        catch (System.Security.SecurityException) { }
                        catch (ArgumentException) { }
                        catch (NotSupportedException) { }

                        if (!directoryExists)
                        {
                            defaultDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        }
                    }
                    saveDialog.InitialDirectory = defaultDirectory;
                    // Only the file name part of the unique path is kept, because InitialDirectory
                    // already supplies the folder.
                    saveDialog.FileName = Path.GetFileName(UpdateProject.MakeUnique(Path.Combine(defaultDirectory, "Project.aup"), 0));
                }
                if (DesignerUIHelper.ShowUICommonDialog(serviceProvider, saveDialog) == DialogResult.OK)
                {
                    return saveDialog.FileName;
                }
            }
            return null;
        }

        /// <summary>
        /// Names the project after the chosen file, so C:\Docs\Shop.aup gives the name "Shop". An
        /// exception of any type from Save is shown with its message formatted into the resource
        /// text, and null is returned so the wizard stops.
        /// </summary>
        static string createNewProjectNoDte(IServiceProvider serviceProvider, UpdateProject newProject)
        {
            //We don't know the host project, so just get the user to enter a new project name
            string projectPath = getNewProjectPath(serviceProvider);
            if (projectPath != null)
            {
                newProject.ProjectName = Path.GetFileNameWithoutExtension(projectPath);
                try
                {
                    return newProject.Save(projectPath, false);
                }
                catch (Exception ex)
                {
                    DesignerUIHelper.ShowUIErrorMessage(serviceProvider,
                                                        string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                                      Properties.Resources.NewSetup_Error,
                                                                      ex.Message),
                                                        ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the output file path from three properties: FullPath, the active configuration's
        /// OutputPath and OutputFileName. For example "C:\Src\App\", "bin\Debug\" and "App.exe"
        /// give C:\Src\App\bin\Debug\App.exe. A missing property gives null, and a rooted
        /// OutputPath replaces FullPath, because Path.Combine returns its second argument when that
        /// argument is rooted.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        static string getVsProjOutputPath(EnvDTE.Project project)
        {
            if (project != null)
            {
                string projectPath = getPropertyText(project.Properties, "FullPath"); //Not Localizable
                if (projectPath != null)
                {
                    string outputDir = getPropertyText(project.ConfigurationManager.ActiveConfiguration.Properties, "OutputPath"); //Not Localizable
                    if (outputDir != null)
                    {
                        string outputFile = getPropertyText(project.Properties, "OutputFileName"); //Not Localizable
                        if (outputFile != null)
                            return Path.Combine(Path.Combine(projectPath, outputDir), outputFile);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Properties.Item throws ArgumentException for an unknown name; that case and a null Value
        /// both give null. Any other value is returned as its ToString text.
        /// </summary>
        static string getPropertyText(EnvDTE.Properties properties, string itemName)
        {
            EnvDTE.Property property = null;
            //Currently, the only exceptions we know about from this call are ArgumentExceptions
            try
            {
                property = properties.Item(itemName);
            }
            catch (ArgumentException) { }

            if (property != null)
            {
                object value = property.Value;
                if (value != null)
                    return value.ToString();
            }

            return null;
        }

        #endregion

        #endregion


    }
}
