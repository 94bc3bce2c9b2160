using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.Win32;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.UI.Zip;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// An update package laid out as the editor's build lays it out (012 UpdateProject.UpdateXml.cs): a build
    /// folder with the engine files, update.xml (its header, then the actions written by the
    /// ActionSerializer) and the payload files, packed with ZWriter; beside it an empty application
    /// folder. The build folder is also what the launcher extracts, so the Engine UI runs from it.
    /// Programs are started under Mono as a user starts them.
    /// </summary>
    internal sealed class TestPackage : IDisposable
    {
        internal static readonly string RepositoryFolder = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(TestPackage).Assembly.Location), "..", "..", ".."));
        internal static readonly string EngineUIExe = Path.Combine(RepositoryFolder, "009_RalbevioLannoRexUpdateEngineUI", "bin", "Debug", "Ralbevio.LannoRex.Update.Engine.UI.exe");
        private static readonly string[] EngineFiles = { "Ralbevio.LannoRex.Update.Engine.UI.exe", "Ralbevio.LannoRex.Update.Engine.UI.exe.config",
            "Ralbevio.LannoRex.Update.Engine.dll", "Ralbevio.LannoRex.Update.Engine.Core.dll",
            "System.Resources.Extensions.dll", "System.Memory.dll", "System.Runtime.CompilerServices.Unsafe.dll" };

        public readonly string Root = Path.Combine(Path.GetTempPath(), "lrpackage-" + Guid.NewGuid().ToString("N"));
        public readonly string AppFolder;
        public readonly string BuildFolder;
        public readonly string PackageFile;
        public readonly Guid ApplicationId = Guid.NewGuid();
        public readonly string EngineExe;

        /// <summary>
        /// files: entry names of payload files (with their text), or of files to copy when the
        /// text is a path that exists (an action assembly, a custom UI).
        /// </summary>
        public TestPackage(UpdateAction[] actions, string customUIFileName, params string[] files)
        {
            AppFolder = Directory.CreateDirectory(Path.Combine(Root, "app")).FullName;
            BuildFolder = Directory.CreateDirectory(Path.Combine(Root, "build")).FullName;
            PackageFile = Path.Combine(Root, "update.auz");
            EngineExe = Path.Combine(BuildFolder, "Ralbevio.LannoRex.Update.Engine.UI.exe");
            foreach (string name in EngineFiles)
                File.Copy(Path.Combine(Path.GetDirectoryName(EngineUIExe), name), Path.Combine(BuildFolder, name));

            string payloadFolder = Directory.CreateDirectory(Path.Combine(Root, "payload")).FullName;
            for (int i = 0; i < files.Length; i += 2)
            {
                if (File.Exists(files[i + 1]))
                    File.Copy(files[i + 1], Path.Combine(payloadFolder, files[i]));
                else
                    File.WriteAllText(Path.Combine(payloadFolder, files[i]), files[i + 1]);
            }

            var serializer = new ActionSerializer(null);
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(BuildFolder, "update.xml"), ActionSerializer.CreateWriterSettings()))
            {
                writer.WriteStartElement("UpdateEngine");
                writer.WriteAttributeString("applicationName", "Test application");
                writer.WriteAttributeString("applicationID", ApplicationId.ToString("N"));
                writer.WriteAttributeString("version", "2.0");
                writer.WriteStartElement("UpdateExecutable");
                writer.WriteAttributeString("filename", "Ralbevio.LannoRex.Update.Engine.UI.exe");
                writer.WriteAttributeString("titleText", "Test application update");
                writer.WriteAttributeString("uacLauncherFilename", "Ralbevio.LannoRex.Update.UacLauncher.exe");
                if (customUIFileName != null)
                    writer.WriteAttributeString("customUpdateUIFilename", customUIFileName);
                writer.WriteElementString("CustomUIDependencies", string.Empty);
                // The engine takes a culture's first title and passes over a repeated culture.
                writer.WriteStartElement("TranslatedTitleTexts");
                writer.WriteRaw("<Item culture=\"fr\">Mise à jour</Item><Item culture=\"fr\">Mise à jour de l'application</Item>");
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteElementString("Target", string.Empty);
                writer.WriteStartElement("Actions");
                foreach (UpdateAction action in actions)
                    serializer.Serialize(writer, action, "Action", new ActionSerializationInfo(null, false, null));
                writer.WriteEndDocument();
            }

            using (ZWriter writer = new ZWriter(PackageFile))
            {
                foreach (string file in Directory.GetFiles(BuildFolder))
                    writer.AddFile(file, Path.GetFileName(file), true, null, null);
                foreach (string file in Directory.GetFiles(payloadFolder))
                    writer.AddFile(file, Path.GetFileName(file), false, null, null);
            }
        }

        private static string lastUpdateKey(Guid applicationId)
        {
            return string.Format(@"Software\TalviNor\LannoRexUpdate\LastUpdate\{0:B}", applicationId);
        }

        /// <summary>
        /// The result the engine recorded for this application (HKLM, else HKCU: Mono's registry).
        /// </summary>
        public string LastUpdateResult()
        {
            string name = lastUpdateKey(ApplicationId);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(name) ?? Registry.CurrentUser.OpenSubKey(name))
                return (key == null) ? null : (string)key.GetValue("Result");
        }

        /// <summary>A port of 127.0.0.1 that nothing listens on.</summary>
        internal static int FreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        internal static string Sha1(string file)
        {
            using (SHA1 sha1 = SHA1.Create())
                return Convert.ToBase64String(sha1.ComputeHash(File.ReadAllBytes(file)));
        }

        internal static Process Start(string exe, string arguments)
        {
            var startInfo = new ProcessStartInfo(exe.EndsWith(".exe") ? "mono" : exe, exe.EndsWith(".exe") ? "\"" + exe + "\" " + arguments : arguments)
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process process = Process.Start(startInfo);
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>
        /// Gives up the X clipboard that a test's window took. Under Mono a later clipboard read (the
        /// action list pane reads it whenever its thread is idle) waits, spinning, for an owner whose
        /// thread has ended.
        /// </summary>
        internal static void ReleaseClipboard()
        {
            IntPtr display = XOpenDisplay(null);
            XSetSelectionOwner(display, XInternAtom(display, "CLIPBOARD", false), IntPtr.Zero, IntPtr.Zero);
            XCloseDisplay(display);
        }

        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(string name);

        [DllImport("libX11")]
        private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);

        [DllImport("libX11")]
        private static extern int XSetSelectionOwner(IntPtr display, IntPtr selection, IntPtr owner, IntPtr time);

        [DllImport("libX11")]
        private static extern int XCloseDisplay(IntPtr display);

        /// <summary>
        /// The exit code of a process, which has 30 s to end.
        /// </summary>
        internal static int Wait(Process process)
        {
            if (!process.WaitForExit(30000))
            {
                process.Kill();
                throw new TimeoutException(process.StartInfo.Arguments + " did not end within 30 s.");
            }
            return process.ExitCode;
        }

        internal static int Run(string exe, string arguments)
        {
            return Wait(Start(exe, arguments));
        }

        /// <summary>
        /// Runs xdotool, which has 60 s to end: its exit code and what it printed. A search that reads
        /// a window just as it closes ends with an X error (BadWindow, exit 1), which says nothing of
        /// the windows looked for, so it is run again then.
        /// </summary>
        internal static int Xdotool(string arguments, out string output)
        {
            while (true)
            {
                using (Process process = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
                {
                    Task<string> printed = process.StandardOutput.ReadToEndAsync(), error = process.StandardError.ReadToEndAsync();
                    bool ended = process.WaitForExit(60000);
                    if (!ended)
                    {
                        process.Kill();
                    }
                    Xunit.Assert.True(ended, "xdotool " + arguments);
                    output = printed.Result;
                    if (!error.Result.Contains("BadWindow"))
                    {
                        return process.ExitCode;
                    }
                }
            }
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
            DeleteLastUpdate(ApplicationId);
        }

        /// <summary>Removes the result the engine recorded for an application.</summary>
        internal static void DeleteLastUpdate(Guid applicationId)
        {
            foreach (RegistryKey hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                try
                {
                    hive.DeleteSubKeyTree(lastUpdateKey(applicationId), false);
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
