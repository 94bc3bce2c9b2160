using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;
using System.Windows.Forms;

using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  /// <summary>
  /// Supports configuring an <see cref="InstallFramework5Action"/> for a project.
  /// </summary>
  [Serializable()]
  [PreserveVisibleNames()]
  internal class InstallFramework5ActionBuilder : ActionBuilder
  {
		private const string X64DesktopInstallerUri = "https://download.visualstudio.microsoft.com/download/pr/8bc41df1-cbb4-4da6-944f-6652378e9196/1014aacedc80bbcc030dabb168d2532f/windowsdesktop-runtime-5.0.9-win-x64.exe";
		private const string X86DesktopInstallerUri = "https://download.visualstudio.microsoft.com/download/pr/d889a1ec-bf19-4915-8d8c-81adda8d558b/fffa6e33af1b4cfcafdca9aac3aef476/windowsdesktop-runtime-5.0.9-win-x86.exe";
		private const string AspNetInstallerUri = "https://download.visualstudio.microsoft.com/download/pr/a0f49856-eec9-4962-8d81-b09af6be9435/1d5fc0083b7f7e10ebed181329ca88ae/dotnet-hosting-5.0.9-win.exe";

		private string mOriginalx64DesktopInstallerFileName;
		private string mOriginalx86DesktopInstallerFileName;
		private string mOriginalAspNetInstallerFileName;

		/// <summary>
		/// Initializes a new instance of the <see cref="InstallFramework5ActionBuilder"/> class.
		/// </summary>
		public InstallFramework5ActionBuilder()
		{
		}

		/// <summary>
		/// The <see cref="InstallFramework5Action"/> being built.
		/// </summary>
		public new InstallFramework5Action Action
		{
			get { return (InstallFramework5Action)base.Action; }
		}

		/// <summary>
		/// Called when the action is initially created and needs to be initialized before
		/// it is shown in the GUI.
		/// </summary>
		protected override void InitializeNewAction()
		{
			initialize();
		}

		/// <summary>
		/// Called when the action has been deserialized and needs any post-deserialization
		/// initialization performed before it is shown in the GUI.
		/// </summary>
		protected override void InitializeExistingAction()
		{
			initialize();
		}

		private void initialize()
		{
			ResetDisplayText();
		}

		/// <summary>
		/// Resets the <see cref="ActionBuilder.DisplayText"/>.
		/// </summary>
		protected virtual void ResetDisplayText()
		{
			DisplayText = Properties.Resources.InstallFramework5ActionBuilder_DefaultDisplayText;
		}

		/// <summary>
		/// Performs the action validation.
		/// </summary>
		/// <remarks>
		/// Derived classes may override this method to implement validation logic specific to the action.
		/// </remarks>
		/// <param name="errors">The collection of errors to populate if validation fails.</param>
		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			// The error is raised when a name needed by the runtime mode is empty: the hosting
			// name for AspNetCore, otherwise both desktop names.
			if (Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller && (Action.RuntimeMode == FrameworkRuntimeMode.AspNetCore ? String.IsNullOrEmpty(Action.AspNetInstallerFileName) : (String.IsNullOrEmpty(Action.X64DesktopInstallerFileName) || String.IsNullOrEmpty(Action.X86DesktopInstallerFileName))))
				errors.AddError(Properties.Resources.InstallFramework46ActionBuilder_Error_MissingDownloadedInstallerPath);

			if (Action.PromptToRestart && String.IsNullOrEmpty(Action.RestartPrompt))
				errors.AddError(Properties.Resources.InstallFramework46ActionBuilder_Error_MissingRestartPrompt);

			if (Action.StoreRestartNeededInSharedProperty && String.IsNullOrEmpty(Action.RestartNeededSharedPropertyName))
				errors.AddError(Properties.Resources.InstallFramework46ActionBuilder_Error_MissingRestartNeededPropertyName);
		}

		/// <summary>
		/// Allows the builder to prepare to create an update package.
		/// </summary>
		/// <param name="context">The <see cref="BuildContext"/> providing information about the build in progress.</param>
		/// <exception cref="InvalidProjectException">Something is wrong with the project that prevents it from being built.</exception>
		/// <exception cref="BuildFailedException">The build must be aborted.</exception>
		public override void PrepareForBuild(BuildContext context)
		{
			// All three names are saved before the try block so CleanupAfterBuild can restore each
			// of them, even the ones this build never changes.
			mOriginalx64DesktopInstallerFileName = Action.X64DesktopInstallerFileName;
			mOriginalx86DesktopInstallerFileName = Action.X86DesktopInstallerFileName;
			mOriginalAspNetInstallerFileName = Action.AspNetInstallerFileName;

			// catch to cleanup after build failure (not normally called)
			try
			{
				LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_InstallerTypeFormat, getInstallerTypeName(Action.InstallerSourceType));
				if (Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
				{
					using (IDisposable section = LogHelper.CreateLogSection(context, Properties.Resources.InstallFramework46ActionBuilder_Log_DownloadedInstallerHeading))
					{
						// Only the names matching the runtime mode are logged: the hosting
						// installer for AspNetCore, otherwise both desktop installers.
						if (Action.RuntimeMode == FrameworkRuntimeMode.AspNetCore)
						{
							LogHelper.WriteLine(context, Action.AspNetInstallerFileName);
						}
						else
						{
							LogHelper.WriteLine(context, Action.X64DesktopInstallerFileName);
							LogHelper.WriteLine(context, Action.X86DesktopInstallerFileName);
						}
					}
				}
				else
				{
					// For AspNetCore only element 0 is filled; otherwise element 0 is the x64
					// desktop installer and element 1 the x86 one, and the copies below rely on
					// that order.
					string[] sourceInstallerPath = ensureInstaller(context, Action.RuntimeMode);

					if (Action.RuntimeMode == FrameworkRuntimeMode.AspNetCore)
					{
						string installerFileName = Guid.NewGuid().ToString("N") + ".exe";
						LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_CopyingInstaller);

						// copy the installer to the build directory
						File.Copy(sourceInstallerPath[0], Path.Combine(context.BuildDirectory, installerFileName), false);

						Action.AspNetInstallerFileName = installerFileName;
					}
					else
					{
						// Each installer gets its own GUID name so the x64 and x86 copies cannot
						// collide with each other or with existing files.
						string installerFileName = Guid.NewGuid().ToString("N") + ".exe";
						LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_CopyingInstaller);

						// copy the installer to the build directory
						File.Copy(sourceInstallerPath[0], Path.Combine(context.BuildDirectory, installerFileName), false);

						Action.X64DesktopInstallerFileName = installerFileName;

						installerFileName = Guid.NewGuid().ToString("N") + ".exe";
						LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_CopyingInstaller);

						// copy the installer to the build directory
						File.Copy(sourceInstallerPath[1], Path.Combine(context.BuildDirectory, installerFileName), false);

						Action.X86DesktopInstallerFileName = installerFileName;
					}
				}

				LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_UIModeFormat, getUIModeName(Action.UIMode));

				using (IDisposable section = LogHelper.CreateLogSection(context, Properties.Resources.InstallFramework46ActionBuilder_Log_PromptToRestartFormat, Action.PromptToRestart))
				{
					if (Action.PromptToRestart)
						LogHelper.WriteLine(context, Action.RestartPrompt);
				}

				using (IDisposable section = LogHelper.CreateLogSection(context, Properties.Resources.InstallFramework46ActionBuilder_Log_StoreRestartNeededFormat, Action.StoreRestartNeededInSharedProperty))
				{
					if (Action.StoreRestartNeededInSharedProperty)
						LogHelper.WriteLine(context, Action.RestartNeededSharedPropertyName);
				}
			}
			catch (Exception)
			{
				CleanupAfterBuild(context);
                throw;
            }
		}

		private static string getUIModeName(FrameworkInstallerUIMode uiMode)
		{
			if (uiMode == FrameworkInstallerUIMode.FullUI)
				return Properties.Resources.FrameworkInstallerUIMode_FullUI;
			if (uiMode == FrameworkInstallerUIMode.AutomaticUI)
				return Properties.Resources.FrameworkInstallerUIMode_AutomaticUI;
			return Properties.Resources.FrameworkInstallerUIMode_IntegratedUI;
		}

		private static string[] ensureInstaller(BuildContext context, FrameworkRuntimeMode runtimeMode)
		{
			string[] fileName = new string[2];
			string[] downloadUri = new string[2];
			string[] filePath = new string[2];

			// Every mode other than AspNetCore takes the desktop pair; filePath[1] stays null for
			// AspNetCore, and the second download below is skipped for that reason.
			if (runtimeMode != FrameworkRuntimeMode.AspNetCore)
			{
				fileName[0] = "X64Desktop.exe";
				downloadUri[0] = X64DesktopInstallerUri;

				fileName[1] = "X86Desktop.exe";
				downloadUri[1] = X86DesktopInstallerUri;

				// Both desktop installers share the NETFramework5 cache folder with the hosting
				// installer and differ only by file name.
				filePath[0] = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Fabrikam Vendor\LannoRex Update\Action Files\NETFramework5"), fileName[0]);
				filePath[1] = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Fabrikam Vendor\LannoRex Update\Action Files\NETFramework5"), fileName[1]);
			}
			else
			{
				fileName[0] = "AspNetInstaller.exe";
				downloadUri[0] = AspNetInstallerUri;
				filePath[0] = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Fabrikam Vendor\LannoRex Update\Action Files\NETFramework5"), fileName[0]);
			}

			LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_CheckingForInstallerFormat, filePath[0]);

			// Each cached file is checked separately, so a run that already has the x64 file will
			// still fetch a missing x86 file.
			if (!File.Exists(filePath[0]))
			{
				try
				{
					LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_DownloadingInstaller);

					// make sure the folder exists
					string folderPath = Path.GetDirectoryName(filePath[0]);
					// The folder is created only inside the first download branch; the second
					// download writes to the same folder, which exists by then either from this
					// step or from an earlier run that cached the first file.
					if (!Directory.Exists(folderPath))
						Directory.CreateDirectory(folderPath);

					// download the installer
                    using (Stream stream = FileDownloader.GetDownloadStream(downloadUri[0], null, null, UserPreferences.GetUserPreferences().WebProxy, true))
					using (Stream outStream = File.Open(filePath[0], FileMode.Create, FileAccess.Write, FileShare.None))
					{
						byte[] buffer = new byte[4096];
						int bytesRead;
						while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
							outStream.Write(buffer, 0, bytesRead);
					}

					LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_DownloadComplete);
				}
				catch (Exception ex)
				{
					if (ex is OutOfMemoryException || ex is ThreadAbortException || ex is StackOverflowException)
						throw;

					try { File.Delete(filePath[0]); } catch (IOException) { } catch (UnauthorizedAccessException) { }

						// An empty string is passed where the 4.8 builder gives a download page,
						// because no such page is defined for these installers.
						LogHelper.WriteLine(context, Properties.Resources.InstallFramework48ActionBuilder_DownloadInstallerFailed_Full, filePath[0], "");

					// let the exception fall out and cleanup at the next level
					throw;
				}
			}
				// A null or empty second path means AspNetCore mode, where there is only one
				// installer.
				if (!String.IsNullOrEmpty(filePath[1]) && !File.Exists(filePath[1]))
				{
					try
					{
						LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_DownloadingInstaller);

						// download the installer
						using (Stream stream = FileDownloader.GetDownloadStream(downloadUri[1], null, null, UserPreferences.GetUserPreferences().WebProxy, true))
						using (Stream outStream = File.Open(filePath[1], FileMode.Create, FileAccess.Write, FileShare.None))
						{
							byte[] buffer = new byte[4096];
							int bytesRead;
							while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
								outStream.Write(buffer, 0, bytesRead);
						}
					}
					catch (Exception ex)
					{
						if (ex is OutOfMemoryException || ex is ThreadAbortException || ex is StackOverflowException)
							throw;
						try { File.Delete(filePath[1]); } catch (IOException) { } catch (UnauthorizedAccessException) { }
						LogHelper.WriteLine(context, Properties.Resources.InstallFramework48ActionBuilder_DownloadInstallerFailed_Full, filePath[1], "");

						// let the exception fall out and cleanup at the next level
						throw;
					}
				// This completion message is written whenever the second-file check is reached,
				// even when both files were already cached and nothing was downloaded.
				LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_DownloadComplete);
			}
			// For AspNetCore the second element is null, and callers only read element 0 in that
			// mode.
			return filePath;
		}

		private static string getInstallerTypeName(InstallerSourceType installerSourceType)
		{
			// Every source type other than DownloadedInstaller is logged as the full installer,
			// since this builder has no web installer.
			if (installerSourceType == InstallerSourceType.DownloadedInstaller)
				return Properties.Resources.InstallerSourceType_DownloadedInstaller;
			return Properties.Resources.InstallerSourceType_FullInstaller;
		}

		/// <summary>
		/// Allows the builder to cleanup after creating an update package.
		/// </summary>
		/// <remarks>
		/// This method is also called when the build fails before an update package is successfully created.
		/// </remarks>
		/// <param name="context">The <see cref="BuildContext"/> providing information about the build in progress.</param>
		public override void CleanupAfterBuild(BuildContext context)
		{
			// Restores all three names, so a build that changed only the desktop pair or only the
			// hosting name still leaves the others as saved.
			Action.X64DesktopInstallerFileName = mOriginalx64DesktopInstallerFileName;
			Action.X86DesktopInstallerFileName = mOriginalx86DesktopInstallerFileName;
			Action.AspNetInstallerFileName = mOriginalAspNetInstallerFileName;
		}

		internal void Invalidate()
		{
			ResetDisplayText();
			ValidateAction();
			OnActionChanged(EventArgs.Empty);
		}

		#region User Interface

		/// <summary>
		/// Allows the builder to provide a user interface that lets the user modify the builder options.
		/// </summary>
		/// <param name="provider">The <see cref="IServiceProvider"/> used to get services for the UI.</param>
		public override void StartEditingAction(IServiceProvider provider)
		{
			if (provider == null) return;

			if (provider.GetService(typeof(IWindowsFormsActionEditorService)) is IWindowsFormsActionEditorService editor)
			{
				InstallFramework5ActionBuilderEditor ctl = new InstallFramework5ActionBuilderEditor();
				ctl.Builder = this;
				editor.ShowControl(ctl);
			}
		}

		#endregion
	}
}
