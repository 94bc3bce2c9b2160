/*
 * Provides the design-time builder for an action that installs framework 461. Validation checks
 * fields that become required only when a related option is chosen. During a build, the web and
 * full installer types are resolved through a per-user cache that downloads the installer once and
 * reuses it afterwards. The cached file is copied into the build directory under a random .exe
 * name, and InstallerFileName is pointed at that copy. The downloaded-installer type keeps its
 * configured name unchanged. Every setting is written to the build log, and CleanupAfterBuild
 * restores the saved installer name, including after a failure inside PrepareForBuild.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  [Serializable]
  [PreserveVisibleNamesAttribute]
  internal class InstallFramework461ActionBuilder : ActionBuilder
  {
    // http://www.microsoft.com/download/details.aspx?id=49981
    private const string WebInstallerUri = "https://download.microsoft.com/download/3/5/9/35980F81-60F4-4DE3-88FC-8F962B97253B/NDP461-KB3102438-Web.exe";
    // http://www.microsoft.com/en-US/download/details.aspx?id=49982
    private const string FullInstallerUri = "https://download.microsoft.com/download/E/4/1/E4173890-A24A-4936-9FC9-AF930FE3FA40/NDP461-KB3102436-x86-x64-AllOS-ENU.exe";
    /// <summary>
    /// Download pages for each installer type, named in the log when a download fails so the
    /// installer can be fetched by hand.
    /// </summary>
    private const string WebInstallerUserUri = "http://www.microsoft.com/download/details.aspx?id=49981";
    private const string FullInstallerUserUri = "http://www.microsoft.com/download/details.aspx?id=49982";

    public InstallFramework461ActionBuilder()
      : base()
    {
    }

    public InstallFramework461Action Action
    {
      get
      {
        return (InstallFramework461Action)base.Action;
      }
    }

    #region InitializeNewAction
    protected override void InitializeNewAction()
    {
      initialize();
    }
    #endregion

    #region InitializeExistingAction
    protected override void InitializeExistingAction()
    {
      initialize();
    }
    #endregion

    #region initialize
    private void initialize()
    {
      this.ResetDisplayText();
    }
    #endregion

    #region invalidate
    /// <summary>
    /// Refreshes the text, revalidates, and then notifies listeners, so they see both results.
    /// </summary>
    internal void Invalidate()
    {
      this.ResetDisplayText();
      this.ValidateAction();
      this.OnActionChanged(EventArgs.Empty);
    }
    #endregion

    #region ResetDisplayText
    protected virtual void ResetDisplayText()
    {
      this.DisplayText = Resources.InstallFramework461ActionBuilder_DefaultDisplayText;
    }
    #endregion

    #region ValidateActionCore
    /// <summary>
    /// Each check applies only when its option is on. For example, PromptToRestart true with an
    /// empty prompt adds one error, while PromptToRestart false with an empty prompt adds none.
    /// </summary>
    protected override void ValidateActionCore(Ralbevio.LannoRex.Update.Engine.Core.Design.ValidationErrorCollection errors)
    {
      if (this.Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller && string.IsNullOrEmpty(this.Action.InstallerFileName))
      {
        errors.AddError(Resources.InstallFramework46ActionBuilder_Error_MissingDownloadedInstallerPath);
      }
      if (this.Action.PromptToRestart && string.IsNullOrEmpty(this.Action.RestartPrompt))
      {
        errors.AddError(Resources.InstallFramework46ActionBuilder_Error_MissingRestartPrompt);
      }
      if (this.Action.StoreRestartNeededInSharedProperty && string.IsNullOrEmpty(this.Action.RestartNeededSharedPropertyName))
      {
        errors.AddError(Resources.InstallFramework46ActionBuilder_Error_MissingRestartNeededPropertyName);
      }
    }
    #endregion

    #region PrepareForBuild
    public override void PrepareForBuild(BuildContext context)
    {
      // Saved before the try block so the catch and a later cleanup can always restore the
      // configured name.
      mOriginalInstallerFileName = this.Action.InstallerFileName;
      try
      {
        LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_InstallerTypeFormat, InstallFramework461ActionBuilder.getInstallerTypeName(this.Action.InstallerSourceType));
        // A downloaded installer is only logged here; no file is copied for it and its name stays
        // as configured.
        if (this.Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
        {
          using (LogHelper.CreateLogSection(context, Resources.InstallFramework46ActionBuilder_Log_DownloadedInstallerHeading))
          {
            LogHelper.WriteLine(context, Action.InstallerFileName);
          }
        }
        else
        {
          // Reached for the web and full types, and returns the full path of the cached installer.
          string installer = InstallFramework461ActionBuilder.ensureInstaller(context, this.Action.InstallerSourceType);
          // The 32 hex digits from the "N" format plus ".exe" keep the file recognisable as an
          // executable in the build directory.
          string destinationFileName = Guid.NewGuid().ToString("N") + ".exe";
          LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_CopyingInstaller);
          // Overwrite is false, so an existing file with that name would throw; the random name
          // makes such a clash unlikely.
          File.Copy(installer, Path.Combine(context.BuildDirectory, destinationFileName), false);
          // From here until cleanup, the action refers to the copy by its bare name inside the
          // build directory.
          this.Action.InstallerFileName = destinationFileName;
        }
        LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_UIModeFormat, InstallFramework461ActionBuilder.getUIModeName(this.Action.UIMode));
        // The heading is formatted with the boolean, and the prompt text is nested under it only
        // when prompting is on.
        using (LogHelper.CreateLogSection(context, Resources.InstallFramework46ActionBuilder_Log_PromptToRestartFormat, this.Action.PromptToRestart))
        {
          if (this.Action.PromptToRestart)
          {
            LogHelper.WriteLine(context, this.Action.RestartPrompt);
          }
        }
        using (LogHelper.CreateLogSection(context, Resources.InstallFramework46ActionBuilder_Log_StoreRestartNeededFormat, this.Action.StoreRestartNeededInSharedProperty))
        {
          if (this.Action.StoreRestartNeededInSharedProperty)
          {
            LogHelper.WriteLine(context, this.Action.RestartNeededSharedPropertyName);
          }
        }
      }
      catch (Exception)
      {
        // Restores the original name before rethrowing, so a failed build leaves the action as it
        // was configured.
        this.CleanupAfterBuild(context);
        throw;
      }
    }
    #endregion

    #region getUIModeName
    /// <summary>
    /// Any value other than FullUI or AutomaticUI, including values outside the enum, is named as
    /// the integrated UI.
    /// </summary>
    private static string getUIModeName(FrameworkInstallerUIMode uiMode)
    {
      if (uiMode == FrameworkInstallerUIMode.FullUI)
      {
        return Resources.FrameworkInstallerUIMode_FullUI;
      }
      if (uiMode == FrameworkInstallerUIMode.AutomaticUI)
      {
        return Resources.FrameworkInstallerUIMode_AutomaticUI;
      }
      return Resources.FrameworkInstallerUIMode_IntegratedUI;
    }
    #endregion

    #region ensureInstaller
    /// <summary>
    /// WebInstaller selects the web file and URI; every other value falls to the full installer.
    /// The caller never passes DownloadedInstaller.
    /// </summary>
    private static string ensureInstaller(BuildContext context, InstallerSourceType installerSourceType)
    {
      string installerFileName;
      string installerUri;
      if (installerSourceType == InstallerSourceType.WebInstaller)
      {
        installerFileName = "WebInstaller.exe";
        installerUri = WebInstallerUri;
      }
      else
      {
        installerFileName = "FullInstaller.exe";
        installerUri = FullInstallerUri;
      }

      // The cache sits under the user's local application data folder, so one download serves
      // every build and project for that user.
      string localUpdateFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Path.Combine("Northwind Labs", Path.Combine("LannoRex Update", Path.Combine("Action Files", @"NETFramework461"))));
      string installerFullPath = Path.Combine(localUpdateFolder, installerFileName);
      LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_CheckingForInstallerFormat, installerFullPath);
      // Only existence is checked; a download is written to a ".part" file and moved here only when complete.
      if (!File.Exists(installerFullPath))
      {
        try
        {
          LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_DownloadingInstaller);
          string directoryPath = Path.GetDirectoryName(installerFullPath);
          // CreateDirectory also creates any missing parent folders in the path.
          if (!Directory.Exists(directoryPath))
          {
            Directory.CreateDirectory(directoryPath);
          }
          // Uses the proxy from the user's preferences so the download can go through the
          // configured proxy.
          using (Stream installerStream = FileDownloader.GetDownloadStream(installerUri, null, null, UserPreferences.GetUserPreferences().WebProxy, true))
          using (Stream fileStream = File.Open(installerFullPath + ".part", FileMode.Create, FileAccess.Write, FileShare.None))
          {
            byte[] buffer = new byte[4096];
            int bytesRead;
            // Copies in 4096-byte chunks until Read returns 0 at the end of the stream, writing
            // only the bytes actually read.
            while ((bytesRead = installerStream.Read(buffer, 0, buffer.Length)) > 0)
            {
              fileStream.Write(buffer, 0, bytesRead);
            }
          }
          File.Move(installerFullPath + ".part", installerFullPath);
          LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_DownloadComplete);
        }
        catch (Exception ex)
        {
          // These runtime-critical exceptions are rethrown at once without logging.
          if (ex is OutOfMemoryException || ex is System.Threading.ThreadAbortException || ex is StackOverflowException)
          {
            throw;
          }
          // The log message gets the expected cache path and the matching download page, and the
          // exception is then rethrown to fail the build.
          if (installerSourceType == InstallerSourceType.WebInstaller)
          {
            LogHelper.WriteLine(context, Resources.InstallFramework461ActionBuilder_DownloadInstallerFailed_Web, installerFullPath, WebInstallerUserUri);
          }
          else
          {
            LogHelper.WriteLine(context, Resources.InstallFramework461ActionBuilder_DownloadInstallerFailed_Full, installerFullPath, FullInstallerUserUri);
          }
          throw;
        }
      }
      return installerFullPath;
    }
    #endregion

    #region getInstallerTypeName
    /// <summary>
    /// Any value other than FullInstaller or DownloadedInstaller is named as the web installer,
    /// matching the fallback in ensureInstaller.
    /// </summary>
    private static string getInstallerTypeName(InstallerSourceType installerSourceType)
    {
      if (installerSourceType == InstallerSourceType.FullInstaller)
      {
        return Resources.InstallerSourceType_FullInstaller;
      }
      if (installerSourceType == InstallerSourceType.DownloadedInstaller)
      {
        return Resources.InstallerSourceType_DownloadedInstaller;
      }
      return Resources.InstallerSourceType_WebInstaller;
    }
    #endregion

    #region CleanupAfterBuild
    /// <summary>
    /// Writes back whatever PrepareForBuild saved, which undoes the switch to the copied
    /// build-directory name.
    /// </summary>
    public override void CleanupAfterBuild(BuildContext context)
    {
      this.Action.InstallerFileName = this.mOriginalInstallerFileName;
    }
    #endregion

    #region StartEditingAction
    /// <summary>
    /// No editor is shown when the provider is null or lacks the Windows Forms editor service.
    /// </summary>
    public override void StartEditingAction(IServiceProvider provider)
    {
      if (provider == null)
      {
        return;
      }

      IWindowsFormsActionEditorService wfaes = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
      if (wfaes != null)
      {
        InstallFramework461ActionBuilderEditor editor = new InstallFramework461ActionBuilderEditor();
        editor.Builder = this;
        wfaes.ShowControl(editor);
      }
    }
    #endregion

    /// <summary>
    /// Holds the configured installer name between PrepareForBuild and CleanupAfterBuild.
    /// </summary>
    string mOriginalInstallerFileName;
  }
}
