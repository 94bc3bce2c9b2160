/*
 * Turns a .NET Framework installer action into build output. It validates the action's settings.
 * For web and full installers, it fetches the file once into a per-user cache, copies it into the
 * build directory under a random name and points the action at that copy. PrepareForBuild saves
 * the action's installer file name before replacing it, and CleanupAfterBuild writes that saved
 * value back. The two must run in that order, and the saved field is the only state they share. A
 * failure inside PrepareForBuild runs the same restore before the exception propagates.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Apart from the saved file name, every setting this builder reads or changes lives on the
	/// action returned by Action.
	/// </summary>
	[Serializable]
	[PreserveVisibleNames]
	internal class InstallFramework47ActionBuilder : ActionBuilder
	{
		#region Private Fields

		/// <summary>
		/// These are direct file locations, which ensureInstaller streams from when the cached web
		/// or full installer file is missing.
		/// </summary>
		private const string WebInstallerUri = "https://download.microsoft.com/download/A/E/A/AEAE0F3F-96E9-4711-AADA-5E35EF902306/NDP47-KB3186500-Web.exe";
		private const string FullInstallerUri = "https://download.microsoft.com/download/D/D/3/DD35CC25-6E9C-484B-A746-C5BE0C923290/NDP47-KB3186497-x86-x64-AllOS-ENU.exe";

		/// <summary>
		/// These pages are used only in the download failure log message, beside the cache path. A
		/// file fetched by hand and saved at that path is reused by ensureInstaller.
		/// </summary>
		private const string WebInstallerUserUri = "http://www.microsoft.com/download/details.aspx?id=55170";
		private const string FullInstallerUserUri = "https://www.microsoft.com/download/details.aspx?id=55167";

		/// <summary>
		/// Holds the installer file name as it was before PrepareForBuild put the copied file's
		/// random name in its place. It is null until PrepareForBuild has run.
		/// </summary>
		private string mOriginalInstallerFileName;

		#endregion

		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of <see cref="InstallFramework47ActionBuilder"/>.
		/// </summary>
		public InstallFramework47ActionBuilder()
		{
		}

		#endregion

		#region Public Properties

		public InstallFramework47Action Action
		{
			// The getter casts the base action, so an action of any other type makes it throw
			// InvalidCastException.
			get { return (InstallFramework47Action)base.Action; }
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Initializes all internal properties and caches for a newly created action.
		/// </summary>
		protected override void InitializeNewAction()
		{
			this.initialize();
		}

		/// <summary>
		/// Initializes all internal properties and caches for an existing action.
		/// </summary>
		protected override void InitializeExistingAction()
		{
			this.initialize();
		}

		/// <summary>
		/// New and existing actions get the same setup, which only resets the display text.
		/// </summary>
		private void initialize()
		{
			this.ResetDisplayText();
		}

		internal void Invalidate()
		{
			// The text and the validation result are refreshed first, so OnActionChanged is raised
			// only after both are current.
			this.ResetDisplayText();
			this.ValidateAction();
			this.OnActionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Resets the <see cref="ActionBuilder.DisplayText"/> property with the default value.
		/// </summary>
		protected virtual void ResetDisplayText()
		{
			base.DisplayText = Properties.Resources.InstallFramework47ActionBuilder_DefaultDisplayText;
		}

		/// <summary>
		/// Validates the builder's action.
		/// </summary>
		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			// The three checks are independent, and each adds its own error, so one action can
			// report all three at once. A null string counts as missing, just like an empty one.
			// Web and full installers need no file name here because PrepareForBuild supplies one.
			if(this.Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller &&
				string.IsNullOrEmpty(this.Action.InstallerFileName))
			{
				errors.AddError(Properties.Resources.InstallFramework46ActionBuilder_Error_MissingDownloadedInstallerPath);
			}

			// Example: PromptToRestart true with an empty RestartPrompt adds one error. With
			// PromptToRestart false, the prompt text is not checked at all.
			if(this.Action.PromptToRestart && string.IsNullOrEmpty(this.Action.RestartPrompt))
				errors.AddError(Properties.Resources.InstallFramework46ActionBuilder_Error_MissingRestartPrompt);

			if(this.Action.StoreRestartNeededInSharedProperty && string.IsNullOrEmpty(this.Action.RestartNeededSharedPropertyName))
				errors.AddError(Properties.Resources.InstallFramework46ActionBuilder_Error_MissingRestartNeededPropertyName);
		}

		/// <summary>
		/// Prepares the builder for the build process.
		/// </summary>
		/// <param name="context">The context to prepare for.</param>
		public override void PrepareForBuild(BuildContext context)
		{
			// This is saved before any step that can throw, so both the catch below and
			// CleanupAfterBuild have the user's value to restore.
			this.mOriginalInstallerFileName = this.Action.InstallerFileName;

			try
			{
				// Log type
				LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_InstallerTypeFormat,
					getInstallerTypeName(this.Action.InstallerSourceType));

				// A downloaded installer is only logged: its file name stays as entered and
				// nothing is copied here.
				if(this.Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
				{
					using(LogHelper.CreateLogSection(context, Properties.Resources.InstallFramework46ActionBuilder_Log_DownloadedInstallerHeading))
					{
						LogHelper.WriteLine(context, this.Action.InstallerFileName);
					}
				}
				else
				{
					// Ensure the installer from the site
					string filePath = ensureInstaller(context, this.Action.InstallerSourceType);

					// Use a unique name for the copied installer
					string tempName = Guid.NewGuid().ToString("N") + ".exe";

					// Copy the action file to the build directory
					LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_CopyingInstaller);
					// The name is a GUID in N format, which is 32 hex digits with no dashes, plus
					// .exe, so 36 characters. Overwrite is false, so an existing file at that path
					// throws IOException, and the catch then restores and rethrows.
					File.Copy(filePath, Path.Combine(context.BuildDirectory, tempName), false);
					// Only the bare name is stored, relative to the build directory. It stays on
					// the action until CleanupAfterBuild runs.
					this.Action.InstallerFileName = tempName;
				}

				// Log UI mode
				LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_UIModeFormat,
					getUIModeName(this.Action.UIMode));

				// The section heading formats the flag value itself; the prompt text beneath it is
				// logged only when the flag is true. The next section follows the same pattern for
				// the shared property name.
				using(LogHelper.CreateLogSection(context, Properties.Resources.InstallFramework46ActionBuilder_Log_PromptToRestartFormat,
					this.Action.PromptToRestart))
				{
					if(this.Action.PromptToRestart)
						LogHelper.WriteLine(context, this.Action.RestartPrompt);
				}

				using(LogHelper.CreateLogSection(context, Properties.Resources.InstallFramework46ActionBuilder_Log_StoreRestartNeededFormat,
					this.Action.StoreRestartNeededInSharedProperty))
				{
					if(this.Action.StoreRestartNeededInSharedProperty)
						LogHelper.WriteLine(context, this.Action.RestartNeededSharedPropertyName);
				}
			}
			catch(Exception)
			{
				// Clean up and propagate the exception
				this.CleanupAfterBuild(context);
				// The bare throw keeps the original exception and stack trace after the file name
				// has been put back.
				throw;
			}
		}

		private static string getUIModeName(FrameworkInstallerUIMode uiMode)
		{
			// Any mode other than FullUI and AutomaticUI falls through to the integrated UI text.
			if(uiMode == FrameworkInstallerUIMode.FullUI)
				return Properties.Resources.FrameworkInstallerUIMode_FullUI;
			else if(uiMode == FrameworkInstallerUIMode.AutomaticUI)
				return Properties.Resources.FrameworkInstallerUIMode_AutomaticUI;
			else
				return Properties.Resources.FrameworkInstallerUIMode_IntegratedUI;
		}

		private static string ensureInstaller(BuildContext context, InstallerSourceType installerSourceType)
		{
			string fileName;
			string serverUri;

			// Every source type other than WebInstaller selects the full installer.
			// PrepareForBuild never passes DownloadedInstaller here.
			if(installerSourceType == InstallerSourceType.WebInstaller)
			{
				fileName = "WebInstaller.exe";
				serverUri = WebInstallerUri;
			}
			else
			{
				fileName = "FullInstaller.exe";
				serverUri = FullInstallerUri;
			}

			// The path is per user: local application data, then a fixed folder for this framework
			// version, then WebInstaller.exe or FullInstaller.exe.
			string filePath = Path.Combine(
				Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
					@"Sample Vendor\LannoRex Update\Action Files\NETFramework47"), fileName);
			LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_CheckingForInstallerFormat,
				filePath);

			// An existing file is returned as it is, with no size or content check. The download
			// therefore happens once per user and installer type, until the file is removed.
			if(!File.Exists(filePath))
			{
				// Download the installer
				try
				{
					LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_DownloadingInstaller);

					// Ensure the directory exists
					string folderPath = Path.GetDirectoryName(filePath);
					// CreateDirectory also creates any missing parent folders along the path.
					if(!Directory.Exists(folderPath))
						Directory.CreateDirectory(folderPath);

					// Download the file
					using(Stream downloadStream = FileDownloader.GetDownloadStream(serverUri, null, null,
						UserPreferences.GetUserPreferences().WebProxy, true))
					{
						// FileMode.Create truncates any existing file, and FileShare.None blocks
						// other opens while the download is written.
						using(Stream fileStream = File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
						{
							byte[] bytes = new byte[4096];
							int bytesRead;
							// Each read fills up to 4096 bytes, and only the returned count is
							// written, because the last read is usually short. A 10,000-byte file
							// reads 4096, 4096, 1808, and then a 0 ends the loop.
							while((bytesRead = downloadStream.Read(bytes, 0, bytes.Length)) > 0)
								fileStream.Write(bytes, 0, bytesRead);
						}
					}

					// Completed
					LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_DownloadComplete);
				}
				catch(Exception ex)
				{
					// These three are rethrown at once, skipping the file removal and the failure
					// log.
					if(ex is OutOfMemoryException || ex is ThreadAbortException || ex is StackOverflowException)
						throw;

					// Remove a partially downloaded installer so it is not reused later
					try
					{
						// Delete errors of these two kinds are swallowed, so the download
						// exception, not a cleanup error, is the one that propagates.
						if(File.Exists(filePath))
							File.Delete(filePath);
					}
					catch(IOException)
					{
					}
					catch(UnauthorizedAccessException)
					{
					}

					// Error
					if(installerSourceType == InstallerSourceType.WebInstaller)
					{
						// The format receives the cache path and the manual download page for the
						// chosen installer type.
						LogHelper.WriteLine(context,
							Properties.Resources.InstallFramework47ActionBuilder_DownloadInstallerFailed_Web,
							filePath, WebInstallerUserUri);
					}
					else
					{
						LogHelper.WriteLine(context,
							Properties.Resources.InstallFramework47ActionBuilder_DownloadInstallerFailed_Full,
							filePath, FullInstallerUserUri);
					}
					// This rethrows the download exception unchanged, and PrepareForBuild's catch
					// then restores the file name.
					throw;
				}
			}

			return filePath;
		}

		private static string getInstallerTypeName(InstallerSourceType installerSourceType)
		{
			// Any value other than FullInstaller and DownloadedInstaller is logged with the web
			// installer text.
			if(installerSourceType == InstallerSourceType.FullInstaller)
				return Properties.Resources.InstallerSourceType_FullInstaller;
			else if(installerSourceType == InstallerSourceType.DownloadedInstaller)
				return Properties.Resources.InstallerSourceType_DownloadedInstaller;
			else
				return Properties.Resources.InstallerSourceType_WebInstaller;
		}

		/// <summary>
		/// Cleans up after the builder has finished the build process.
		/// </summary>
		/// <param name="context">The context to clean up for.</param>
		public override void CleanupAfterBuild(BuildContext context)
		{
			// This expects PrepareForBuild to have run first. The field is set only there, so
			// without it this writes null.
			this.Action.InstallerFileName = this.mOriginalInstallerFileName;
		}

		public override void StartEditingAction(IServiceProvider provider)
		{
			// A missing provider, or a provider without the editor service, shows nothing and
			// raises no error.
			if(provider == null)
				return;

			IWindowsFormsActionEditorService service = provider.GetService(typeof(IWindowsFormsActionEditorService))
				as IWindowsFormsActionEditorService;

			if(service != null)
			{
				// The builder is assigned before ShowControl, so the control already holds this
				// instance when the service shows it.
				InstallFramework47ActionBuilderEditor control = new InstallFramework47ActionBuilderEditor();
				control.Builder = this;
				service.ShowControl(control);
			}
		}

		#endregion
	}
}
