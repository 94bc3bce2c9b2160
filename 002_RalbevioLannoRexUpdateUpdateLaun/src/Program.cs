#region Imports

using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Ralbevio.LannoRex.Update.UpdateLauncher.Properties;

#endregion

[assembly: InternalsVisibleTo("Ralbevio.LannoRex.Update.Tests")]

namespace Ralbevio.LannoRex.Update.UpdateLauncher
{
    /// <summary>
    /// Applies a package: checks it, extracts the engine files into a new temporary folder and runs
    /// the engine from there in Simple mode, returning its exit code (UIExitCodes). A launcher
    /// failure returns 1, the engine's Error flag.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine(Resources.Usage);
                return 1;
            }

            try
            {
                string packageFileName = Path.GetFullPath(args[0]);
                string engineDirectory = Path.Combine(Path.GetTempPath(), "Ralbevio.LannoRex.Update." + Guid.NewGuid().ToString("N"));
                using (PackageManager package = new PackageManager(packageFileName))
                {
                    if (args.Length > 2 && !package.CheckHash(Convert.FromBase64String(args[2])))
                    {
                        throw new InvalidOperationException(Resources.Error_InvalidPackage);
                    }
                    // Fails when the package holds no update.xml, and opens the reader that
                    // ExtractUICore needs.
                    package.GetStream("update.xml").Close();
                    byte[] updateXmlHash;
                    package.ExtractUICore(engineDirectory, out updateXmlHash);
                }

                // Mono starts a managed .exe through mono by itself.
                ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(engineDirectory, "Ralbevio.LannoRex.Update.Engine.UI.exe"),
                    string.Format("Simple \"{0}\" \"{1}\"", Path.GetFullPath(args[1]), packageFileName));
                startInfo.UseShellExecute = false;
                using (Process engine = Process.Start(startInfo))
                {
                    engine.WaitForExit();
                    return engine.ExitCode;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
