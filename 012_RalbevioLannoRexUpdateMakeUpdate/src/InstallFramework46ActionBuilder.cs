/*
 * Configures and prepares a build step that runs the .NET Framework 4.6 installer. The action is
 * validated through ValidateActionCore, and Invalidate refreshes the display text, validation and
 * change event after edits made in the editor that StartEditingAction shows. When building,
 * PrepareForBuild logs the options. For web or full installers it then takes the file from a
 * per-user cache, fetching it if absent, and copies it into the build directory under a random
 * name. That name temporarily replaces the action's InstallerFileName. CleanupAfterBuild restores
 * the saved name, so each PrepareForBuild needs a matching CleanupAfterBuild.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  [Serializable]
  [PreserveVisibleNames]
  internal class InstallFramework46ActionBuilder : ActionBuilder
  {
    #region Win32 Framework Installer Constants

    /// <summary>
    /// ensureInstaller downloads from these: the web one for WebInstaller, the full one for every
    /// other non-downloaded type.
    /// </summary>
    private const string WebInstallerUri =
        @"https://download.microsoft.com/download/1/4/A/14A6C422-0D3C-4811-A31F-5EF91A83C368/NDP46-KB3045560-Web.exe";
    private const string FullInstallerUri =
        @"https://download.microsoft.com/download/C/3/A/C3A5200B-D33C-47E9-9D70-2F7C65DAAD94/NDP46-KB3045557-x86-x64-AllOS-ENU.exe";

    /// <summary>
    /// Download pages used only in failure messages, so the user can fetch the installer by hand.
    /// </summary>
    private const string WebInstallerUserUri =
        @"https://www.microsoft.com/download/details.aspx?id=48130";
    private const string FullInstallerUserUri =
        @"https://www.microsoft.com/download/details.aspx?id=48137";

    #endregion

    /// <summary>
    /// The user's InstallerFileName saved by PrepareForBuild and written back by CleanupAfterBuild.
    /// </summary>
    private string mOriginalInstallerFileName;

    public InstallFramework46ActionBuilder()
        : base()
    {
    }

    /// <summary>
    /// Typed view of base.Action by cast; throws InvalidCastException if the base holds a different
    /// action type.
    /// </summary>
    public new InstallFramework46Action Action { get { return (InstallFramework46Action)base.Action; } }

    /// <summary>
    /// Both initialization paths run initialize, so new and existing actions start with the same
    /// display text.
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
      ResetDisplayText();
    }

    /// <summary>
    /// The default display text replaces any custom one, validation runs, and then the change event
    /// is raised.
    /// </summary>
    internal void Invalidate()
    {
      this.ResetDisplayText();
      ValidateAction();
      OnActionChanged(EventArgs.Empty);
    }

    protected virtual void ResetDisplayText()
    {
      DisplayText = Resources.InstallFramework46ActionBuilder_DefaultDisplayText;
    }

    /// <summary>
    /// Each rule fires only when its option is on and the text is null or empty, so whitespace-only
    /// values pass. Only DownloadedInstaller needs a path here, because other types are given a
    /// file name at build time.
    /// </summary>
    protected override void ValidateActionCore(ValidationErrorCollection errors)
    {
      if (Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
      {
        if(string.IsNullOrEmpty(Action.InstallerFileName))
          errors.AddError(Resources.InstallFramework46ActionBuilder_Error_MissingDownloadedInstallerPath);
      }

      if (Action.PromptToRestart && string.IsNullOrEmpty(Action.RestartPrompt))
        errors.AddError(Resources.InstallFramework46ActionBuilder_Error_MissingRestartPrompt);

      if (Action.StoreRestartNeededInSharedProperty && string.IsNullOrEmpty(Action.RestartNeededSharedPropertyName))
        errors.AddError(Resources.InstallFramework46ActionBuilder_Error_MissingRestartNeededPropertyName);
    }

    public override void PrepareForBuild(BuildContext context)
    {
      // Saved before any work, so the catch below can always undo the rename.
      mOriginalInstallerFileName = Action.InstallerFileName;
      try
      {
        LogHelper.WriteLine(context, 
                            Resources.InstallFramework46ActionBuilder_Log_InstallerTypeFormat,
                            getInstallerTypeName(Action.InstallerSourceType));

        if (Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
        {
          using (LogHelper.CreateLogSection(context, Resources.InstallFramework46ActionBuilder_Log_DownloadedInstallerHeading))
          {
            LogHelper.WriteLine(context, Action.InstallerFileName);
          }
        }
        else
        {
          // Every type except DownloadedInstaller uses the cached installer, which is fetched on
          // first use.
          string installerFilePath = ensureInstaller(context, Action.InstallerSourceType);

          // "N" produces 32 hex digits without hyphens, plus ".exe"; the stored name is relative
          // to the build directory.
          string finalInstallerFileName = Guid.NewGuid().ToString("N") + ".exe";
          LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_CopyingInstaller);
          // File.Copy throws if the target already exists; the fresh GUID makes that unlikely.
          File.Copy(installerFilePath, Path.Combine(context.BuildDirectory, finalInstallerFileName));
          Action.InstallerFileName = finalInstallerFileName;
        }

        LogHelper.WriteLine(context,
                            Resources.InstallFramework46ActionBuilder_Log_UIModeFormat,
                            getUIModeName(Action.UIMode));

        // The flag shows in the heading; the prompt is logged only when it is on.
        using (LogHelper.CreateLogSection(context, 
                                          Resources.InstallFramework46ActionBuilder_Log_PromptToRestartFormat,
                                          Action.PromptToRestart))
        {
          if (Action.PromptToRestart)
            LogHelper.WriteLine(context, Action.RestartPrompt);
        }

        using (LogHelper.CreateLogSection(context, 
                                          Resources.InstallFramework46ActionBuilder_Log_StoreRestartNeededFormat,
                                          Action.StoreRestartNeededInSharedProperty))
        {
          if (Action.StoreRestartNeededInSharedProperty)
            LogHelper.WriteLine(context, Action.RestartNeededSharedPropertyName);
        }
      }
      catch (Exception)
      {
        // Puts the original name back before rethrowing, so a failure leaves the action as it was.
        this.CleanupAfterBuild(context);
        throw;
      }
    }

    /// <summary>
    /// Values other than FullUI and AutomaticUI, undefined ones included, map to IntegratedUI.
    /// </summary>
    private static string getUIModeName(FrameworkInstallerUIMode uiMode)
    {
      if (uiMode == FrameworkInstallerUIMode.FullUI)
        return Resources.FrameworkInstallerUIMode_FullUI;
      else if (uiMode == FrameworkInstallerUIMode.AutomaticUI)
        return Resources.FrameworkInstallerUIMode_AutomaticUI;
      else
        return Resources.FrameworkInstallerUIMode_IntegratedUI;
    }

    /// <summary>
    /// Resolves WebInstaller.exe for WebInstaller and FullInstaller.exe for any other type in a
    /// fixed folder under local application data. It downloads only when the file is absent, and an
    /// existing file is reused without checks.
    /// </summary>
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
      string installerFilePath = Path.Combine(
          Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                       @"Northwind Labs\LannoRex Update\Action Files\NETFramework46"),
          installerFileName);
      LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_CheckingForInstallerFormat, installerFilePath);

      if (File.Exists(installerFilePath) == false)
      {
        try
        {
          LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_DownloadingInstaller);
          string folder = Path.GetDirectoryName(installerFilePath);
          if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);
          // The download is written to a ".tmp" file and moved to the final name only after the
          // stream completes, so the cache path receives only whole files. FileMode.Create
          // truncates a temp file left by an earlier attempt.
          string tempFilePath = installerFilePath + ".tmp";

          using (Stream inputStream = FileDownloader.GetDownloadStream(downloadUri, null, null, UserPreferences.GetUserPreferences().WebProxy, true))
          using (Stream outputStream = File.Open(tempFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
          {
            byte[] buffer = new byte[4096];
            int bytesRead;
            // Copies in 4 KB chunks; a Read of 0 means the stream has ended.
            while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) > 0)
              outputStream.Write(buffer, 0, bytesRead);
          }
          File.Move(tempFilePath, installerFilePath);
          LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_DownloadComplete);
        }
        catch (Exception ex)
        {
          // These three pass through at once, with no failure message logged.
          if (ex is OutOfMemoryException || ex is System.Threading.ThreadAbortException || ex is StackOverflowException)
            throw;

          // The message gives the cache path and a download page, so a manually placed installer
          // is picked up by the next build.
          if (installerSourceType == InstallerSourceType.WebInstaller)
          { 
            LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_DownloadInstallerFailed_Web, installerFilePath, WebInstallerUserUri);
          }
          else
          {
            LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_DownloadInstallerFailed_Full, installerFilePath, FullInstallerUserUri);
          }
          // Rethrows with the original stack trace; PrepareForBuild's catch then restores the file
          // name.
          throw;
        }
      }

      return installerFilePath;
    }

    /// <summary>
    /// Anything other than FullInstaller and DownloadedInstaller is described as the web installer.
    /// </summary>
    private static string getInstallerTypeName(InstallerSourceType installerSourceType)
    {
      if (installerSourceType == InstallerSourceType.FullInstaller)
        return Resources.InstallerSourceType_FullInstaller;
      else if (installerSourceType == InstallerSourceType.DownloadedInstaller)
        return Resources.InstallerSourceType_DownloadedInstaller;
      else
        return Resources.InstallerSourceType_WebInstaller;
    }

    /// <summary>
    /// The field is null if PrepareForBuild never ran on this instance, and in that case
    /// InstallerFileName becomes null.
    /// </summary>
    public override void CleanupAfterBuild(BuildContext context)
    {
      Action.InstallerFileName = mOriginalInstallerFileName;
    }

    /// <summary>
    /// Without a provider or its Windows Forms editor service nothing happens; otherwise a new
    /// editor is shown bound to this builder.
    /// </summary>
    public override void StartEditingAction(IServiceProvider provider)
    {
      if (provider == null)
        return;

      IWindowsFormsActionEditorService winFormsActionEditor = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
      if (winFormsActionEditor != null)
      {
        InstallFramework46ActionBuilderEditor editor = new InstallFramework46ActionBuilderEditor();
        editor.Builder = this;

        winFormsActionEditor.ShowControl(editor);
      }
    }
  }
}
