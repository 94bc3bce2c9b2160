/*
 * Prepares and edits an action that runs runtime installers, following the same flow as the other
 * framework builder but with its own download addresses, cache folder and display text.
 * PrepareForBuild logs the supplied installer names, or fills a per-user cache from the fixed
 * addresses and copies the hosting installer (or the x64 and x86 desktop installers) into the
 * build directory under GUID names. It saves the action's three file names first and
 * CleanupAfterBuild restores them, including when PrepareForBuild throws. A failed download
 * deletes its partial file in a way that cannot replace the original error.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    /// <summary>
    /// Builder tied to InstallFramework7Action; the Action property casts to that type.
    /// </summary>
    [Serializable]
    [PreserveVisibleNames]
    class InstallFramework7ActionBuilder : ActionBuilder
    {
        #region Constants

        /// <summary>
        /// Used only by ensureInstaller, and only when the matching cache file is missing.
        /// </summary>
        private const string X64DesktopInstallerUri = "https://download.visualstudio.microsoft.com/download/pr/8d4ae76c-10d6-450c-b1c2-76b7b2156dc3/9207c5d5d0b608d8ec0622efa4419ed6/windowsdesktop-runtime-7.0.2-win-x64.exe";
        private const string X86DesktopInstallerUri = "https://download.visualstudio.microsoft.com/download/pr/f63a565f-28cc-4cb0-94f4-e78bc2412801/f4e19159c0a2980b880ee6f1a73a1199/windowsdesktop-runtime-7.0.2-win-x86.exe";
        private const string AspNetInstallerUri = "https://download.visualstudio.microsoft.com/download/pr/c8b4d4c4-1f74-4533-80a1-c5813500c7a1/e6d2d78c0fba3744390952fd2ccad7d8/dotnet-hosting-7.0.2-win.exe";
        #endregion Constants

        #region Private member variables

        /// <summary>
        /// Saved by PrepareForBuild and written back by CleanupAfterBuild; they are null until
        /// PrepareForBuild has run once.
        /// </summary>
        private string mOriginalx64DesktopInstallerFileName;
        private string mOriginalx86DesktopInstallerFileName;
        private string mOriginalAspNetInstallerFileName;
        #endregion Private member variables

        #region Constructors

        public InstallFramework7ActionBuilder()
            : base()
        {

        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Throws InvalidCastException if the base action is of another type.
        /// </summary>
        public new InstallFramework7Action Action
        {
            get
            {
                return (InstallFramework7Action)base.Action;
            }
        }
        #endregion Properties

        #region Property Initializers

        /// <summary>
        /// Both the new and the existing initializer reset the display text, so a loaded action
        /// never keeps a stored custom text.
        /// </summary>
        protected override void InitializeNewAction()
        {
            initialize();
        }

        protected override void InitializeExistingAction()
        {
            initialize();
        }

        private void initialize()
        {
            // Set the default display text
            ResetDisplayText();
        }

        /// <summary>
        /// Reinitializes display text to match what the current display
        /// text would be if it weren't set.
        /// </summary>
        protected virtual void ResetDisplayText()
        {
            // The resource text is independent of the action's settings.
            DisplayText = Resources.InstallFramework7ActionBuilder_DefaultDisplayText;
        }

        #endregion Property Initializers

        /// <summary>
        /// Each failed rule adds its own error, so up to three errors can be reported together.
        /// </summary>
        protected override void ValidateActionCore(ValidationErrorCollection errors)
        {
            // The error is raised when a name needed by the runtime mode is empty: the hosting
            // name for AspNetCore, otherwise both desktop names.
            if (Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller
                && (Action.RuntimeMode == FrameworkRuntimeMode.AspNetCore
                    ? string.IsNullOrEmpty(Action.AspNetInstallerFileName)
                    : (string.IsNullOrEmpty(Action.X64DesktopInstallerFileName) || string.IsNullOrEmpty(Action.X86DesktopInstallerFileName))))
            {
                errors.AddError(Resources.InstallFramework46ActionBuilder_Error_MissingDownloadedInstallerPath);
            }

            // Checked only when prompting is enabled.
            if (Action.PromptToRestart && string.IsNullOrEmpty(Action.RestartPrompt))
            {
                errors.AddError(Resources.InstallFramework46ActionBuilder_Error_MissingRestartPrompt);
            }

            // The property name is required only when the restart-needed flag is on.
            if (Action.StoreRestartNeededInSharedProperty && string.IsNullOrEmpty(Action.RestartNeededSharedPropertyName))
            {
                errors.AddError(Resources.InstallFramework46ActionBuilder_Error_MissingRestartNeededPropertyName);
            }
        }

        /// <summary>
        /// Two paths: with DownloadedInstaller the user's names are only logged. Otherwise the
        /// cached installers are copied into the build directory and the action's names are
        /// replaced with the copies' GUID names until cleanup.
        /// </summary>
        public override void PrepareForBuild(BuildContext context)
        {
            // Cache original values so they can be restored later so that blank file names don't appear in the editor.
            mOriginalx64DesktopInstallerFileName = Action.X64DesktopInstallerFileName;
            // All three names are saved whatever the mode, matching the three assignments in
            // CleanupAfterBuild.
            mOriginalx86DesktopInstallerFileName = Action.X86DesktopInstallerFileName;
            mOriginalAspNetInstallerFileName = Action.AspNetInstallerFileName;
            // Any exception in logging, downloading or copying goes to the catch, which restores
            // the names.
            try
            {
                LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_InstallerTypeFormat, getInstallerTypeName(Action.InstallerSourceType));
                // In this mode no file is read or copied, so missing files are not detected here.
                if (Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
                {
                    using (LogHelper.CreateLogSection(context, Resources.InstallFramework46ActionBuilder_Log_DownloadedInstallerHeading))
                    {
                        if(Action.RuntimeMode == FrameworkRuntimeMode.AspNetCore)
                            LogHelper.WriteLine(context, Action.AspNetInstallerFileName);
                        else
                        {
                            LogHelper.WriteLine(context, Action.X64DesktopInstallerFileName);
                            LogHelper.WriteLine(context, Action.X86DesktopInstallerFileName);
                        }
                    }
                }
                else
                {
                    // Ensure that we have an installer
                    var localInstallerPath = ensureInstaller(context, Action.RuntimeMode);
                    // Copy installer into the build directory using a new filename (to prevent clashes with same-named files from different build runs or branches).
                    if (Action.RuntimeMode == FrameworkRuntimeMode.AspNetCore)
                    {
                        // Guid format "N" gives 32 hex digits, so the name has 36 characters
                        // including ".exe".
                        var uniqueFileName = Guid.NewGuid().ToString("N") + ".exe";
                        LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_CopyingInstaller);
                        // Passing false makes File.Copy throw instead of overwriting if the target
                        // name already exists.
                        File.Copy(localInstallerPath[0], Path.Combine(context.BuildDirectory, uniqueFileName), false);
                        // Save the filename in the action
                        Action.AspNetInstallerFileName = uniqueFileName;
                    }
                    else
                    {

                        // Slot 0 from ensureInstaller is x64 and slot 1 is x86; each copy gets a
                        // separate GUID.
                        var newuniqueFileName = Guid.NewGuid().ToString("N") + ".exe";
                        LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_CopyingInstaller);
                        File.Copy(localInstallerPath[0], Path.Combine(context.BuildDirectory, newuniqueFileName), false);
                        // From here on the action refers to the copy in the build directory.
                        Action.X64DesktopInstallerFileName = newuniqueFileName;

                        newuniqueFileName = Guid.NewGuid().ToString("N") + ".exe";
                        LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_CopyingInstaller);
                        File.Copy(localInstallerPath[1], Path.Combine(context.BuildDirectory, newuniqueFileName), false);
                        Action.X86DesktopInstallerFileName = newuniqueFileName;
                    }
                }
                // This and the restart logging run for both source types.
                LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_UIModeFormat, getUIModeName(Action.UIMode));
                using (LogHelper.CreateLogSection(context, Resources.InstallFramework46ActionBuilder_Log_PromptToRestartFormat, Action.PromptToRestart))
                {
                    // The prompt text is logged only when the flag shown in the section header is
                    // true.
                    if (Action.PromptToRestart)
                        LogHelper.WriteLine(context, Action.RestartPrompt);
                }
                using (LogHelper.CreateLogSection(context, Resources.InstallFramework46ActionBuilder_Log_StoreRestartNeededFormat, Action.StoreRestartNeededInSharedProperty))
                {
                    if (Action.StoreRestartNeededInSharedProperty)
                    {
                        LogHelper.WriteLine(context, Action.RestartNeededSharedPropertyName);
                    }
                }
            }
            catch (Exception)
            {
                // Puts the saved names back; throw keeps the original exception and stack trace.
                CleanupAfterBuild(context);
                throw;
            }
        }

        /// <summary>
        /// Values other than FullUI and AutomaticUI fall through to the integrated-UI text.
        /// </summary>
        private static string getUIModeName(FrameworkInstallerUIMode uiMode)
        {
            if (uiMode == FrameworkInstallerUIMode.FullUI)
                return Resources.FrameworkInstallerUIMode_FullUI;
            if (uiMode == FrameworkInstallerUIMode.AutomaticUI)
                return Resources.FrameworkInstallerUIMode_AutomaticUI;
            return Resources.FrameworkInstallerUIMode_IntegratedUI;
        }

        /// <summary>
        /// Ensures we have an installer ready to embed.
        /// </summary>
        /// <param name="context">Build context, for logging progress.</param>
        /// <returns>The paths to the local (downloaded, cached) installers.</returns>
        private static string[] ensureInstaller(BuildContext context, FrameworkRuntimeMode runtimeMode)
        {
            // Slot 1 of each array stays null in AspNetCore mode; the later InstallerName[1] check
            // depends on that to handle a single file.
            string[] uriStr = new string[2];
            string[] InstallerName = new string[2];
            string[] localInstallerPath = new string[2];
            // Determine the path to the local installer
            if (runtimeMode == FrameworkRuntimeMode.AspNetCore)
            {
                InstallerName[0] = "AspNetInstaller.exe";
                uriStr[0] = AspNetInstallerUri;
                // The cache folder is under the local application data folder and differs from the
                // other builder's folder only in its final segment.
                localInstallerPath[0] = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                            @"Sample Vendor\LannoRex Update\Action Files\NETFramework7"), InstallerName[0]);
            }
            else
            {
                InstallerName[0] = "X64Desktop.exe";
                uriStr[0] = X64DesktopInstallerUri;
                InstallerName[1] = "X86Desktop.exe";
                uriStr[1] = X86DesktopInstallerUri;
                localInstallerPath[0] = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                            @"Sample Vendor\LannoRex Update\Action Files\NETFramework7"), InstallerName[0]);
                localInstallerPath[1] = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                            @"Sample Vendor\LannoRex Update\Action Files\NETFramework7"), InstallerName[1]);
            }

            LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_CheckingForInstallerFormat, localInstallerPath[0]);
            // Only existence is tested; any file already there counts as a usable cached
            // installer.
            if (File.Exists(localInstallerPath[0]) == false)
            {
                try
                {
                    LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_DownloadingInstaller);
                    // Ensure the directory for the local copy exists
                    var localInstallerDir = Path.GetDirectoryName(localInstallerPath[0]);
                    // Created once for slot 0; the slot 1 path has the same directory, so no
                    // second check is needed.
                    if (Directory.Exists(localInstallerDir) == false)
                    {
                        Directory.CreateDirectory(localInstallerDir);
                    }
                    // Uses the user's proxy preference; the using blocks close both streams even
                    // if reading or writing fails.
                    using (var webStream = FileDownloader.GetDownloadStream(uriStr[0], null, null, UserPreferences.GetUserPreferences().WebProxy, true))
                    using (var localFileStream = File.Open(localInstallerPath[0], FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        // Reads up to 4096 bytes at a time and writes exactly bytesRead bytes,
                        // stopping when Read returns 0.
                        var buffer = new byte[4096];
                        int bytesRead;
                        while ((bytesRead = webStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            localFileStream.Write(buffer, 0, bytesRead);
                        }
                    }
                    LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_DownloadComplete);
                }
                catch (Exception ex)
                {
                    // Remove any partially written file so later builds download it again
                    try { File.Delete(localInstallerPath[0]); } catch { }
                    // Re-throw if it's one of these exceptions
                    if (ex is OutOfMemoryException || ex is System.Threading.ThreadAbortException || ex is StackOverflowException)
                    {
                        // Both branches rethrow; these severe exception types just skip the log
                        // line.
                        throw;
                    }
                    LogHelper.WriteLine(context, Resources.InstallFramework48ActionBuilder_DownloadInstallerFailed_Full, localInstallerPath[0], ex.Message);
                    throw;
                }
            }
            // Non-null only in desktop mode, where the x86 file is fetched by the same steps.
            if (InstallerName[1] != null)
            {
                if (File.Exists(localInstallerPath[1]) == false)
                {
                    try
                    {
                        LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_DownloadingInstaller);
                        // don't need to check again if directory exists, as have already done with installer path based on X64 version
                        using (var webStream = FileDownloader.GetDownloadStream(uriStr[1], null, null, UserPreferences.GetUserPreferences().WebProxy, true))
                        using (var localFileStream = File.Open(localInstallerPath[1], FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            var buffer = new byte[4096];
                            int bytesRead;
                            while ((bytesRead = webStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                localFileStream.Write(buffer, 0, bytesRead);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Remove any partially written file so later builds download it again
                        try { File.Delete(localInstallerPath[1]); } catch { }
                        // Re-throw if it's one of these exceptions
                        if (ex is OutOfMemoryException || ex is System.Threading.ThreadAbortException || ex is StackOverflowException)
                        {
                            throw;
                        }
                        LogHelper.WriteLine(context, Resources.InstallFramework48ActionBuilder_DownloadInstallerFailed_Full, localInstallerPath[1], ex.Message);
                        throw;
                    }
                    // Logged only after the second stream has been written and closed without
                    // error.
                    LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_DownloadComplete);
                }
            }
            // Callers use slot 1 only in desktop mode.
            return localInstallerPath;
        }

        /// <summary>
        /// Translates a source type value into a user-displayable string.
        /// </summary>
        /// <param name="installerSourceType">The InstallerSourceType to translate.</param>
        /// <returns>Display text corresponding to the source type value.</returns>
        private static string getInstallerTypeName(InstallerSourceType installerSourceType)
        {
            // Anything other than DownloadedInstaller is described as a full installer.
            if (installerSourceType == InstallerSourceType.DownloadedInstaller)
                return Resources.InstallerSourceType_DownloadedInstaller;
            return Resources.InstallerSourceType_FullInstaller;
        }

        /// <summary>
        /// Writes the saved values back so the editor shows the user's names again rather than the
        /// GUID names.
        /// </summary>
        public override void CleanupAfterBuild(BuildContext context)
        {
            // Restore cached info
            Action.X64DesktopInstallerFileName = mOriginalx64DesktopInstallerFileName;
            Action.X86DesktopInstallerFileName = mOriginalx86DesktopInstallerFileName;
            Action.AspNetInstallerFileName = mOriginalAspNetInstallerFileName;
        }

        /// <summary>
        /// Refreshes the display text, reruns validation, then raises the change event, in that
        /// order.
        /// </summary>
        internal void Invalidate()
        {
            ResetDisplayText();
            base.ValidateAction();
            OnActionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Shows nothing if the provider is null or offers no editor service.
        /// </summary>
        public override void StartEditingAction(IServiceProvider provider)
        {
            if (provider == null)
                return;

            var editorSvc = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
            if (editorSvc != null)
            {
                var editor = new InstallFramework7ActionBuilderEditor();
                editor.Builder = this;
                editorSvc.ShowControl(editor);
            }
        }
    }
}
