/*
 * Configures and prepares a build step that runs the .NET Framework 4.6.2 installer.
 * PrepareForBuild logs the chosen options and, for web or full installers, takes the file from a
 * per-user cache, downloading it if absent. It then copies the file into the build directory under
 * a random name that temporarily replaces the action's InstallerFileName. CleanupAfterBuild
 * restores the name saved in mOriginalInstallerFileName, so the two calls belong together.
 * Invalidate resets the display text, revalidates and raises the change event after edits made
 * through StartEditingAction's editor.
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
  internal class InstallFramework462ActionBuilder : ActionBuilder
  {
    #region Win32 Framework Installer Constants

    /// <summary>
    /// Download addresses used by ensureInstaller: the web one serves WebInstaller, the full one
    /// serves every other non-downloaded source type.
    /// </summary>
    private const string WebInstallerUri =
        @"https://go.microsoft.com/fwlink/?linkid=780596";
    private const string FullInstallerUri =
        @"https://go.microsoft.com/fwlink/?linkid=2099468";

    /// <summary>
    /// Pages quoted only in the failure log, so the user can download by hand.
    /// </summary>
    private const string WebInstallerUserUri =
        @"https://dotnet.microsoft.com/download/dotnet-framework/thank-you/net462-web-installer";
    private const string FullInstallerUserUri =
        @"https://dotnet.microsoft.com/download/dotnet-framework/thank-you/net462-offline-installer";

    #endregion

    /// <summary>
    /// Holds the user's InstallerFileName while PrepareForBuild has swapped in the generated copy
    /// name; CleanupAfterBuild puts it back.
    /// </summary>
    private string mOriginalInstallerFileName;

    public InstallFramework462ActionBuilder()
        : base()
    {
    }

    /// <summary>
    /// Cast of base.Action; throws InvalidCastException if the base holds another action type.
    /// </summary>
    public new InstallFramework462Action Action { get { return (InstallFramework462Action)base.Action; } }

    /// <summary>
    /// New and loaded actions share initialize, so both get the default display text.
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
    /// Overwrites any custom DisplayText with the default, validates the current settings, then
    /// notifies listeners of the change.
    /// </summary>
    internal void Invalidate()
    {
      this.ResetDisplayText();
      ValidateAction();
      OnActionChanged(EventArgs.Empty);
    }

    protected virtual void ResetDisplayText()
    {
      DisplayText = Resources.InstallFramework462ActionBuilder_DefaultDisplayText;
    }

    /// <summary>
    /// An error is added only when an option is on and its text is null or empty, so whitespace
    /// passes. A path is demanded only for DownloadedInstaller because the other types receive
    /// their name during the build.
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
      // Captured first so the catch below can undo the rename whatever step fails.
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
          // Non-downloaded types always go through the cache, which is filled on first use.
          string installerFilePath = ensureInstaller(context, Action.InstallerSourceType);

          // "N" formatting yields 32 hex digits with no hyphens, plus ".exe"; the action keeps
          // just this name, relative to the build directory.
          string finalInstallerFileName = Guid.NewGuid().ToString("N") + ".exe";
          LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_CopyingInstaller);
          // Without the overwrite flag File.Copy throws on an existing target; a new GUID makes a
          // clash unlikely.
          File.Copy(installerFilePath, Path.Combine(context.BuildDirectory, finalInstallerFileName));
          Action.InstallerFileName = finalInstallerFileName;
        }

        LogHelper.WriteLine(context,
                            Resources.InstallFramework46ActionBuilder_Log_UIModeFormat,
                            getUIModeName(Action.UIMode));

        // The flag appears in the section heading; the prompt itself is logged only when the flag
        // is on.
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
        // Restores the original file name before the exception continues, so a failed preparation
        // leaves the action unchanged.
        this.CleanupAfterBuild(context);
        throw;
      }
    }

    /// <summary>
    /// Anything other than FullUI or AutomaticUI, an undefined value included, is shown as
    /// IntegratedUI.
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
    /// Returns the path of WebInstaller.exe (for WebInstaller) or FullInstaller.exe (for any other
    /// type) in a fixed folder under local application data, downloading it only when missing. A
    /// file already present is reused unchecked.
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
                       @"Northwind Labs\LannoRex Update\Action Files\NETFramework462"),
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

          // The download is written beside the target with a ".part" suffix and moved into place
          // only after the stream ends, so the cache path only ever receives a finished file.
          // FileMode.Create truncates a leftover temp file from an earlier attempt.
          string tempFilePath = installerFilePath + ".part";
          using (Stream inputStream = FileDownloader.GetDownloadStream(downloadUri, null, null, UserPreferences.GetUserPreferences().WebProxy, true))
          using (Stream outputStream = File.Open(tempFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
          {
            byte[] buffer = new byte[4096];
            int bytesRead;
            // Reads 4 KB at a time until Read returns 0 at the end of the stream.
            while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) > 0)
              outputStream.Write(buffer, 0, bytesRead);
          }
          File.Move(tempFilePath, installerFilePath);
          LogHelper.WriteLine(context, Resources.InstallFramework46ActionBuilder_Log_DownloadComplete);
        }
        catch (Exception ex)
        {
          // These three are rethrown immediately, without logging.
          if (ex is OutOfMemoryException || ex is System.Threading.ThreadAbortException || ex is StackOverflowException)
            throw;

          // Logs the cache path and a download page, so a user can put the installer there by hand
          // and let the next build find it.
          if (installerSourceType == InstallerSourceType.WebInstaller)
          { 
            LogHelper.WriteLine(context, Resources.InstallFramework462ActionBuilder_DownloadInstallerFailed_Web, installerFilePath, WebInstallerUserUri);
          }
          else
          {
            LogHelper.WriteLine(context, Resources.InstallFramework462ActionBuilder_DownloadInstallerFailed_Full, installerFilePath, FullInstallerUserUri);
          }
          // A bare throw keeps the stack trace; PrepareForBuild's catch then restores the file
          // name.
          throw;
        }
      }

      return installerFilePath;
    }

    /// <summary>
    /// Falls back to the web-installer text for any value other than FullInstaller and
    /// DownloadedInstaller.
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
    /// If PrepareForBuild never ran on this instance, the field is still null and InstallerFileName
    /// is set to null.
    /// </summary>
    public override void CleanupAfterBuild(BuildContext context)
    {
      Action.InstallerFileName = mOriginalInstallerFileName;
    }

    /// <summary>
    /// Shows a new editor bound to this builder only when a provider exists and supplies the
    /// Windows Forms editor service; otherwise it does nothing.
    /// </summary>
    public override void StartEditingAction(IServiceProvider provider)
    {
      if (provider == null)
        return;

      IWindowsFormsActionEditorService winFormsActionEditor = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
      if (winFormsActionEditor != null)
      {
        InstallFramework462ActionBuilderEditor editor = new InstallFramework462ActionBuilderEditor();
        editor.Builder = this;

        winFormsActionEditor.ShowControl(editor);
      }
    }
  }
}
