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
  /// Supports configuring an <see cref="InstallFramework48Action"/> for a project.
  /// </summary>
  [Serializable()]
  [PreserveVisibleNames()]
  internal class InstallFramework48ActionBuilder : ActionBuilder
  {
		private const string WebInstallerUri = "https://go.microsoft.com/fwlink/?LinkId=2085155";
		private const string FullInstallerUri = "https://go.microsoft.com/fwlink/?linkid=2088631";
		private const string WebInstallerUserUri = "https://dotnet.microsoft.com/download/dotnet-framework/thank-you/net48-web-installer";
		private const string FullInstallerUserUri = "https://dotnet.microsoft.com/download/dotnet-framework/thank-you/net48-offline-installer";

		private string mOriginalInstallerFileName;

		/// <summary>
		/// Initializes a new instance of the <see cref="InstallFramework48ActionBuilder"/> class.
		/// </summary>
		public InstallFramework48ActionBuilder()
		{
		}

		/// <summary>
		/// The <see cref="InstallFramework48Action"/> being built.
		/// </summary>
		public new InstallFramework48Action Action
		{
			get { return (InstallFramework48Action)base.Action; }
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

		internal void Invalidate()
		{
			ResetDisplayText();
			ValidateAction();
			OnActionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Resets the <see cref="ActionBuilder.DisplayText"/>.
		/// </summary>
		protected virtual void ResetDisplayText()
		{
			DisplayText = Properties.Resources.InstallFramework48ActionBuilder_DefaultDisplayText;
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
			if (Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller && String.IsNullOrEmpty(Action.InstallerFileName))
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
			// The value saved here is what CleanupAfterBuild puts back, so it must be captured
			// before anything below replaces InstallerFileName with the generated build-directory
			// name.
			mOriginalInstallerFileName = Action.InstallerFileName;

			// catch to cleanup after build failure (not normally called)
			try
			{
				LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_InstallerTypeFormat, getInstallerTypeName(Action.InstallerSourceType));
				if (Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
				{
					using (IDisposable section = LogHelper.CreateLogSection(context, Properties.Resources.InstallFramework46ActionBuilder_Log_DownloadedInstallerHeading))
					{
						LogHelper.WriteLine(context, Action.InstallerFileName);
					}
				}
				else
				{
					string sourceInstallerPath = ensureInstaller(context, Action.InstallerSourceType);

					// A fresh GUID name means the copy never collides with another file in the
					// build directory, so File.Copy with overwrite false should not fail on a name
					// clash; the cached name WebInstaller.exe or FullInstaller.exe never reaches
					// the package.
					string installerFileName = Guid.NewGuid().ToString("N") + ".exe";
					LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_CopyingInstaller);

					// copy the installer to the build directory
					File.Copy(sourceInstallerPath, Path.Combine(context.BuildDirectory, installerFileName), false);

					// From here until CleanupAfterBuild the action points at the copy in the build
					// directory rather than the user's setting, which is why the original was
					// saved first.
					Action.InstallerFileName = installerFileName;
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
				// Restores the saved file name before rethrowing, so a failed build leaves the
				// project settings as they were; the exception still propagates to the caller.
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

		/// <summary>
		/// Returns the path of a cached installer under local application data, downloading it only
		/// when the file is missing; once cached, the file is reused by every later build without
		/// checking its content.
		/// </summary>
		private static string ensureInstaller(BuildContext context, InstallerSourceType installerSourceType)
		{
			string fileName;
			string downloadUri;

			// Any source type other than WebInstaller, including DownloadedInstaller if it reached
			// here, maps to the full installer.
			if (installerSourceType == InstallerSourceType.WebInstaller)
				{
					fileName = "WebInstaller.exe";
					downloadUri = WebInstallerUri;
				}
				else
				{
					fileName = "FullInstaller.exe";
					downloadUri = FullInstallerUri;
				}
				string filePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Fabrikam Vendor\LannoRex Update\Action Files\NETFramework48"), fileName);

			LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_CheckingForInstallerFormat, filePath);

			// Only existence is checked; a failed download removes its partial file so it is not
			// reused as if complete.
			if (!File.Exists(filePath))
			{
				try
				{
					LogHelper.WriteLine(context, Properties.Resources.InstallFramework46ActionBuilder_Log_DownloadingInstaller);

					// make sure the folder exists
					string folderPath = Path.GetDirectoryName(filePath);
					if (!Directory.Exists(folderPath))
						Directory.CreateDirectory(folderPath);

					// download the installer
                    using (Stream stream = FileDownloader.GetDownloadStream(downloadUri, null, null, UserPreferences.GetUserPreferences().WebProxy, true))
					using (Stream outStream = File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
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
					try { File.Delete(filePath); }
					catch (IOException) { }
					catch (UnauthorizedAccessException) { }

					// These exceptions are rethrown untouched without logging; every other failure
					// first logs the cache path and the page where the user can fetch the
					// installer by hand.
					if (ex is OutOfMemoryException || ex is ThreadAbortException || ex is StackOverflowException)
						throw;
					if (installerSourceType == InstallerSourceType.WebInstaller)
						LogHelper.WriteLine(context, Properties.Resources.InstallFramework48ActionBuilder_DownloadInstallerFailed_Web, filePath, WebInstallerUserUri);
					else
						LogHelper.WriteLine(context, Properties.Resources.InstallFramework48ActionBuilder_DownloadInstallerFailed_Full, filePath, FullInstallerUserUri);

					// let the exception fall out and cleanup at the next level
					throw;
				}
			}

			return filePath;
		}

		private static string getInstallerTypeName(InstallerSourceType installerSourceType)
		{
			if (installerSourceType == InstallerSourceType.FullInstaller)
				return Properties.Resources.InstallerSourceType_FullInstaller;
			if (installerSourceType == InstallerSourceType.DownloadedInstaller)
				return Properties.Resources.InstallerSourceType_DownloadedInstaller;
			return Properties.Resources.InstallerSourceType_WebInstaller;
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
			// Runs after every build and also on failure, so the action always returns to the file
			// name it had before PrepareForBuild.
			Action.InstallerFileName = mOriginalInstallerFileName;
		}

		#region User Interface

		/// <summary>
		/// Allows the builder to provide a user interface that lets the user modify the builder options.
		/// </summary>
		/// <param name="provider">The <see cref="IServiceProvider"/> used to get services for the UI.</param>
		public override void StartEditingAction(IServiceProvider provider)
		{
			// Without a provider there is no editor service to show the control, so editing is
			// silently skipped.
			if (provider == null) return;

			if (provider.GetService(typeof(IWindowsFormsActionEditorService)) is IWindowsFormsActionEditorService editor)
			{
				InstallFramework48ActionBuilderEditor ctl = new InstallFramework48ActionBuilderEditor();
				ctl.Builder = this;
				editor.ShowControl(ctl);
			}
		}

		#endregion
	}
}
