using System;
using System.CodeDom.Compiler;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using Microsoft.CSharp;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Makes the UAC launcher of a package: a small program, marked to run as administrator, that
	/// runs the engine beside it with its own arguments and returns the engine's exit code. It is
	/// delay-signed with the project's public key, so that a launcher made for another project
	/// (another key) is told apart.
	/// </summary>
	internal static class UacLauncherCreator
	{
		private const string LauncherSource = @"
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

static class UacLauncher
{
	static int Main(string[] args)
	{
		StringBuilder arguments = new StringBuilder();
		foreach (string arg in args)
		{
			if (arguments.Length > 0)
				arguments.Append(' ');
			arguments.Append('""').Append(arg.Replace(""\"""", ""\\\"""")).Append(arg.EndsWith(""\\"") ? ""\\"" : """").Append('""');
		}
		ProcessStartInfo info = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), ""Ralbevio.LannoRex.Update.Engine.UI.exe""), arguments.ToString());
		info.UseShellExecute = false;
		using (Process engine = Process.Start(info))
		{
			engine.WaitForExit();
			return engine.ExitCode;
		}
	}
}";

		private const string Manifest = @"<?xml version=""1.0"" encoding=""utf-8""?>
<assembly manifestVersion=""1.0"" xmlns=""urn:schemas-microsoft-com:asm.v1"">
  <assemblyIdentity version=""1.0.0.0"" name=""UacLauncher""/>
  <trustInfo xmlns=""urn:schemas-microsoft-com:asm.v2"">
    <security>
      <requestedPrivileges xmlns=""urn:schemas-microsoft-com:asm.v3"">
        <requestedExecutionLevel level=""requireAdministrator"" uiAccess=""false""/>
      </requestedPrivileges>
    </security>
  </trustInfo>
</assembly>";

		/// <summary>
		/// Compiles the launcher as a console program and as a windows program.
		/// </summary>
		/// <param name="publicKey">The project's public key (RSA XML).</param>
		/// <param name="iconFile">The launcher's icon; null for none.</param>
		public static void CompileLaunchers(string publicKey, string iconFile, out byte[] consoleData, out byte[] windowsData)
		{
			if (string.IsNullOrEmpty(publicKey)) throw new ArgumentNullException("publicKey");

			string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(directory);
			try
			{
				string keyFile = Path.Combine(directory, "key.snk");
				File.WriteAllBytes(keyFile, getStrongNamePublicKey(publicKey));
				string manifestFile = Path.Combine(directory, "launcher.manifest");
				File.WriteAllText(manifestFile, Manifest);

				string options = string.Format(CultureInfo.InvariantCulture, "/delaysign+ /keyfile:\"{0}\" /win32manifest:\"{1}\"", keyFile, manifestFile);
				if (!string.IsNullOrEmpty(iconFile))
					options += string.Format(CultureInfo.InvariantCulture, " /win32icon:\"{0}\"", iconFile);

				consoleData = compile(Path.Combine(Directory.CreateDirectory(Path.Combine(directory, "console")).FullName, "UacLauncher.exe"), false, options);
				windowsData = compile(Path.Combine(Directory.CreateDirectory(Path.Combine(directory, "windows")).FullName, "UacLauncher.exe"), true, options);
			}
			finally
			{
				try
				{
					Directory.Delete(directory, true);
				}
				catch (IOException)
				{ }
				catch (UnauthorizedAccessException)
				{ }
			}
		}

		private static byte[] compile(string outputFile, bool isWindowsProgram, string options)
		{
			using (CSharpCodeProvider provider = new CSharpCodeProvider())
			{
				CompilerParameters parameters = new CompilerParameters(new string[] { "System.dll" }, outputFile);
				parameters.GenerateExecutable = true;
				parameters.CompilerOptions = options + (isWindowsProgram ? " /target:winexe" : " /target:exe");
				CompilerResults results = provider.CompileAssemblyFromSource(parameters, LauncherSource);
				foreach (CompilerError error in results.Errors)
				{
					if (!error.IsWarning)
						throw new InvalidOperationException(error.ToString());
				}
				return File.ReadAllBytes(outputFile);
			}
		}

		/// <summary>
		/// The public key in the form strong names carry it: the signature and hash algorithms, the
		/// length, then the key's PUBLICKEYBLOB marked as a signature key.
		/// </summary>
		private static byte[] getStrongNamePublicKey(string publicKey)
		{
			byte[] blob;
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
				rsa.FromXmlString(publicKey);
				blob = rsa.ExportCspBlob(false);
			}
			// aiKeyAlg of the blob header: CALG_RSA_SIGN
			BitConverter.GetBytes(0x2400).CopyTo(blob, 4);

			byte[] key = new byte[12 + blob.Length];
			BitConverter.GetBytes(0x2400).CopyTo(key, 0);
			BitConverter.GetBytes(0x8004).CopyTo(key, 4);
			BitConverter.GetBytes(blob.Length).CopyTo(key, 8);
			blob.CopyTo(key, 12);
			return key;
		}
	}
}
