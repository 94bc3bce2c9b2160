/*
 * Builds the step that installs .NET Framework 4 during an update. Validation checks that each
 * option that is switched on has the text it needs. PrepareForBuild saves the action's installer
 * file name and logs the settings. For the web or full installer it fetches the installer into a
 * per-user cache if it is not there, copies it into the build folder under a fresh name and points
 * the action at that copy. CleanupAfterBuild puts the saved name back, and PrepareForBuild calls
 * it itself before rethrowing any failure.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  /// <summary>
  /// Builder for an action that installs .NET Framework 4 as part of an update. It validates the
  /// settings, caches the chosen installer per user, copies it into the build, and restores the
  /// action's file name after the build.
  /// </summary>
  [Serializable]
  [PreserveVisibleNames]
  internal class InstallFramework4ActionBuilder : ActionBuilder
  {
    #region Win32 Framework Installer Constants

    /// <summary>
    /// Download sources that ensureInstaller reads when its cached copy is missing: the web
    /// installer for the web source type, the full one for every other type.
    /// </summary>
    private const string WebInstallerUri =
        @"https://download.microsoft.com/download/1/B/E/1BE39E79-7E39-46A3-96FF-047F95396215/dotNetFx40_Full_setup.exe";
    private const string FullInstallerUri =
        @"https://download.microsoft.com/download/9/5/A/95A9616B-7A37-4AF6-BC36-D6EA96C8DAAE/dotNetFx40_Full_x86_x64.exe";

    /// <summary>
    /// Pages named in the build log when a download fails, so the user can fetch the installer by
    /// hand and place it at the cache path.
    /// </summary>
    private const string WebInstallerUserUri =
        @"https://www.microsoft.com/download/details.aspx?id=17851";
    private const string FullInstallerUserUri =
        @"https://www.microsoft.com/download/details.aspx?id=17718";

    #endregion

    /// <summary>
    /// Holds the action's installer file name from the start of PrepareForBuild until
    /// CleanupAfterBuild writes it back.
    /// </summary>
    private string mOriginalInstallerFileName;

    public InstallFramework4ActionBuilder()
        : base()
    {
    }

    public new InstallFramework4Action Action { get { return (InstallFramework4Action)base.Action; } }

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
      ResetDisplayText();
    }

    /// <summary>
    /// Refreshes the display text before validating and raising ActionChanged, so listeners see
    /// both up to date.
    /// </summary>
    internal void Invalidate()
    {
      this.ResetDisplayText();
      ValidateAction();
      OnActionChanged(EventArgs.Empty);
    }

    protected virtual void ResetDisplayText()
    {
      DisplayText = Resources.InstallFramework4ActionBuilder_DefaultDisplayText;
    }

    protected override void ValidateActionCore(ValidationErrorCollection errors)
    {
      // Only a downloaded installer needs a file name; the web and full installers are fetched and
      // named during the build.
      if (Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
      {
        if(string.IsNullOrEmpty(Action.InstallerFileName))
          errors.AddError(Resources.InstallFramework4ActionBuilder_Error_MissingDownloadedInstallerPath);
      }

      // An empty restart prompt or shared property name is an error only when its option is on.
      if (Action.PromptToRestart && string.IsNullOrEmpty(Action.RestartPrompt))
        errors.AddError(Resources.InstallFramework4ActionBuilder_Error_MissingRestartPrompt);

      if (Action.StoreRestartNeededInSharedProperty && string.IsNullOrEmpty(Action.RestartNeededSharedPropertyName))
        errors.AddError(Resources.InstallFramework4ActionBuilder_Error_MissingRestartNeededPropertyName);
    }

    public override void PrepareForBuild(BuildContext context)
    {
      // Saved before anything can fail, so the cleanup in the catch restores the right value even
      // if logging throws.
      mOriginalInstallerFileName = Action.InstallerFileName;
      try
      {
        LogHelper.WriteLine(context, 
                            Resources.InstallFramework4ActionBuilder_Log_InstallerTypeFormat,
                            getInstallerTypeName(Action.InstallerSourceType));

        if (Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
        {
          using (LogHelper.CreateLogSection(context, Resources.InstallFramework4ActionBuilder_Log_DownloadedInstallerHeading))
          {
            LogHelper.WriteLine(context, Action.InstallerFileName);
          }
        }
        else
        {
          string installerFilePath = ensureInstaller(context, Action.InstallerSourceType);

          // Format "N" gives 32 hex digits with no hyphens, so each build's copy gets a new
          // 36-character name.
          string finalInstallerFileName = Guid.NewGuid().ToString("N") + ".exe";
          LogHelper.WriteLine(context, Resources.InstallFramework4ActionBuilder_Log_CopyingInstaller);
          File.Copy(installerFilePath, Path.Combine(context.BuildDirectory, finalInstallerFileName));
          // The built action now refers to the copy in the build folder; the designer's value
          // comes back in CleanupAfterBuild.
          Action.InstallerFileName = finalInstallerFileName;
        }

        LogHelper.WriteLine(context,
                            Resources.InstallFramework4ActionBuilder_Log_UIModeFormat,
                            getUIModeName(Action.UIMode));

        // The section header shows the flag's value; the prompt text is logged inside it only when
        // the flag is on.
        using (LogHelper.CreateLogSection(context, 
                                          Resources.InstallFramework4ActionBuilder_Log_PromptToRestartFormat,
                                          Action.PromptToRestart))
        {
          if (Action.PromptToRestart)
            LogHelper.WriteLine(context, Action.RestartPrompt);
        }

        using (LogHelper.CreateLogSection(context, 
                                          Resources.InstallFramework4ActionBuilder_Log_StoreRestartNeededFormat,
                                          Action.StoreRestartNeededInSharedProperty))
        {
          if (Action.StoreRestartNeededInSharedProperty)
            LogHelper.WriteLine(context, Action.RestartNeededSharedPropertyName);
        }
      }
      catch (Exception)
      {
        // Restores the saved file name before the exception propagates, so a failed preparation
        // does not leave the action pointing at a build copy.
        this.CleanupAfterBuild(context);
        throw;
      }
    }

    private static string getUIModeName(FrameworkInstallerUIMode uiMode)
    {
      // FullUI and AutomaticUI have their own labels; any other value, including one outside the
      // enum, is shown as integrated.
      if (uiMode == FrameworkInstallerUIMode.FullUI)
        return Resources.FrameworkInstallerUIMode_FullUI;
      else if (uiMode == FrameworkInstallerUIMode.AutomaticUI)
        return Resources.FrameworkInstallerUIMode_AutomaticUI;
      else
        return Resources.FrameworkInstallerUIMode_IntegratedUI;
    }

    private static string ensureInstaller(BuildContext context, InstallerSourceType installerSourceType)
    {
      string installerFileName;
      string downloadUri;
      if (installerSourceType == InstallerSourceType.WebInstaller)
      {
        installerFileName = @"WebInstaller.exe";
        downloadUri = WebInstallerUri;
      }
      else
      {
        installerFileName = @"FullInstaller.exe";
        downloadUri = FullInstallerUri;
      }
      // The cache is a fixed folder under the user's local application data, shared by every
      // project and build of this user, with one file name per installer type.
      string installerFilePath = Path.Combine(
          Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                       @"Northwind Labs\LannoRex Update\Action Files\NETFramework4"),
          installerFileName);
      LogHelper.WriteLine(context, Resources.InstallFramework4ActionBuilder_Log_CheckingForInstallerFormat, installerFilePath);

      // A file already present is reused as it is, without checking its size or content.
      if (File.Exists(installerFilePath) == false)
      {
        try
        {
          LogHelper.WriteLine(context, Resources.InstallFramework4ActionBuilder_Log_DownloadingInstaller);
          string folder = Path.GetDirectoryName(installerFilePath);
          if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);

          // No credentials are sent; the proxy is the one in the user's preferences, and
          // keep-alive is on.
          using (Stream inputStream = FileDownloader.GetDownloadStream(downloadUri, null, null, UserPreferences.GetUserPreferences().WebProxy, true))
          using (Stream outputStream = File.Open(installerFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
          {
            byte[] buffer = new byte[4096];
            int bytesRead;
            // Copies in 4096-byte chunks until Read returns 0; FileMode.Create overwrites any file
            // already there.
            while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) > 0)
              outputStream.Write(buffer, 0, bytesRead);
          }
          LogHelper.WriteLine(context, Resources.InstallFramework4ActionBuilder_Log_DownloadComplete);
        }
        catch (Exception ex)
        {
          // A partly written installer is removed so later builds download it again.
          try
          {
            if (File.Exists(installerFilePath))
              File.Delete(installerFilePath);
          }
          catch (IOException)
          {
          }
          catch (UnauthorizedAccessException)
          {
          }

          // These exceptions skip the log message and propagate at once.
          if (ex is OutOfMemoryException || ex is System.Threading.ThreadAbortException || ex is StackOverflowException)
            throw;

          // Otherwise the log names the cache path and the page to fetch the installer from, and
          // then the original exception is rethrown.
          if (installerSourceType == InstallerSourceType.WebInstaller)
          { 
            LogHelper.WriteLine(context, Resources.InstallFramework4ActionBuilder_DownloadInstallerFailed_Web, installerFilePath, WebInstallerUserUri);
          }
          else
          {
            LogHelper.WriteLine(context, Resources.InstallFramework4ActionBuilder_DownloadInstallerFailed_Full, installerFilePath, FullInstallerUserUri);
          }
          throw;
        }
      }

      return installerFilePath;
    }

    private static string getInstallerTypeName(InstallerSourceType installerSourceType)
    {
      // Any type other than full or downloaded is labeled as the web installer.
      if (installerSourceType == InstallerSourceType.FullInstaller)
        return Resources.InstallerSourceType_FullInstaller;
      else if (installerSourceType == InstallerSourceType.DownloadedInstaller)
        return Resources.InstallerSourceType_DownloadedInstaller;
      else
        return Resources.InstallerSourceType_WebInstaller;
    }

    public override void CleanupAfterBuild(BuildContext context)
    {
      Action.InstallerFileName = mOriginalInstallerFileName;
    }

    public override void StartEditingAction(IServiceProvider provider)
    {
      // With no provider or no Windows Forms editor service, nothing is shown.
      if (provider == null)
        return;

      IWindowsFormsActionEditorService winFormsActionEditor = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
      if (winFormsActionEditor != null)
      {
        InstallFramework4ActionBuilderEditor editor = new InstallFramework4ActionBuilderEditor();
        editor.Builder = this;

        winFormsActionEditor.ShowControl(editor);
      }
    }
  }
}
