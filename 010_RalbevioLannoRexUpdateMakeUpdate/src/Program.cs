/*
 * Entry point that installs an assembly-resolve fallback and exception handlers, sets up visual
 * styles, licenses Aspose.Words from an embedded resource and runs MakeUpdateApplicationContext.
 * Exceptions that reach the handlers are shown in an error dialog with their full text.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Aspose.Words;
using System.IO;
using System.Threading;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	static class Program
	{
		/// <summary>
		/// Per-thread guard against re-entrant resolution of the same assembly.
		/// </summary>
		[ThreadStatic]
		private static AssemblyName mCurrentlyLoadingName;

		[STAThread]
		static void Main(String[] args)
		{
			#region Assembly resolve hook

			System.AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AppDomain_AssemblyResolve);

			#endregion

			// Must run before any window is created, like SetCompatibleTextRenderingDefault below.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);

			#region event hookup for unhandled exception

			AppDomain currentDomain = AppDomain.CurrentDomain;
			currentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionEventHandler);
			Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
			#endregion

			// Enable common control visual styles
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			#region Aspose Word Component licensing

			Aspose.Words.License asposeLicense = new Aspose.Words.License();

			// The license is set before the application starts, so later Aspose.Words use is
			// licensed; the resource stream is disposed right after.
			using (Stream licenseFile = typeof(Ralbevio.LannoRex.Update.MakeUpdate.UI.Program).Assembly.GetManifestResourceStream(
					"Ralbevio.LannoRex.Update.MakeUpdate.UI.Aspose.Words.lic"))
			{
				asposeLicense.SetLicense(licenseFile);
			}
			#endregion

			Application.Run(new MakeUpdateApplicationContext());
		}

		static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			showError(e.Exception);
		}

		public static void UnhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs e)
		{
			showError(e.ExceptionObject as Exception);
		}

		private static void showError(Exception ex)
		{
			// A null exception shows empty text; the owner is the active form, if there is one.
			ErrorInfoDialog.ShowMessage(Form.ActiveForm, Properties.Resources.Error, ex == null ? string.Empty : ex.ToString(), MessageBoxIcon.Error, MessageBoxButtons.OK);
		}

		// Another version of an assembly the program references loads by its simple name.
		internal static Assembly AppDomain_AssemblyResolve(object sender, ResolveEventArgs e)
		{
			return loadAssemblyByName(new AssemblyName(new AssemblyName(e.Name).Name));
		}

		private static Assembly loadAssemblyByName(AssemblyName name)
		{
			Assembly result;

			// If Assembly.Load raises AssemblyResolve again for the same name on this thread, null
			// ends the recursion.
			if (mCurrentlyLoadingName != null && (mCurrentlyLoadingName.FullName == name.FullName || mCurrentlyLoadingName.CodeBase == name.CodeBase)) return null;

			try
			{
				mCurrentlyLoadingName = name;
				result = Assembly.Load(name);
			}
			finally
			{
				// Cleared in finally so a failed load does not block later attempts.
				mCurrentlyLoadingName = null;
			}

			return result;
		}
	}
}
