/*
 * Hosts the custom UI tester as a separate process reachable over IPC remoting. Main hooks
 * assembly resolution and reads the channel name, the editor's process id and an optional
 * dependencies folder. It registers Communicator as a client-activated type on an IPC server
 * channel that admits only the current user's account. It then polls every ten seconds and
 * returns, ending the process, once the editor process is gone or its id belongs to another
 * program. Assemblies that fail to load are looked up in a PublicAssemblies folder next to this
 * program's folder or in the dependencies folder.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using System.Collections;
using System.Security.Principal;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.CustomUpdateUITester.Properties;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.CustomUpdateUITester
{
	internal static class Program
	{
        private static AssemblyName mCurrentlyLoadingName;
        private static string mDependenciesPath;

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
            // Hooked before anything loads the engine or UI assemblies, which are then found
            // through AppDomain_AssemblyResolve.
            AppDomain.CurrentDomain.AssemblyResolve += AppDomain_AssemblyResolve;

			// Under Mono this would tie the windowing system to this thread, and the test window's
			// loop on its own thread would then never end.
			if (Type.GetType("Mono.Runtime") == null)
				Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

            // Ensure proper number of arguments. The editor passes only the channel name and its
            // process id; the dependencies folder then defaults to this program's folder.
            if (args == null || args.Length < 2)
                return;

            // Parse the argument list.
            string channelName = args[0];
            int makeUpdateProcessId;
            // A process id that is not an invariant-culture integer ends the program silently,
            // with no channel opened.
            if (! int.TryParse(args[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out makeUpdateProcessId))
                return;
            // mDependenciesPath must be set before any resolve reaches the fallback branch that
            // combines it with assembly names.
            mDependenciesPath = args.Length > 2 ? args[2] : Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Start the IPC channel.
            RemotingConfiguration.RegisterActivatedServiceType(typeof(Communicator));
            IDictionary channelProperties = new Hashtable();
            channelProperties["name"] = channelName;
            channelProperties["portName"] = channelName;
            using (WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent())
            {
                // The channel's authorized group is the current account name, so only callers
                // running as this user may connect.
                channelProperties["authorizedGroup"] = currentIdentity.Name;
            }
            IpcServerChannel serverChannel = new IpcServerChannel(channelProperties, null);
            // The false argument registers the channel without requiring security on it.
            ChannelServices.RegisterChannel(serverChannel, false);

            // Remoting calls are served on channel threads while this loop sleeps; a Stop call
            // ends the process sooner.
            while (makeUpdateIsRunning(makeUpdateProcessId))
            {
                Thread.Sleep(10000);
            }
		}

        private static bool makeUpdateIsRunning(int makeUpdateProcessId)
        {
            try
            {
                // A missing id throws an exception derived from SystemException, which is treated
                // as the process having ended.
                Process process = Process.GetProcessById(makeUpdateProcessId);
                // The name check guards against a reused process id, which would otherwise keep
                // this process alive after the parent exits.
                // Under Mono a managed parent shows as the runtime ("mono", "mono-sgen").
                return process.ProcessName == "Ralbevio.LannoRex.Update.MakeUpdate.UI" ||
                    (Type.GetType("Mono.Runtime") != null && process.ProcessName.StartsWith("mono", StringComparison.Ordinal));
            }
            catch (SystemException)
            {
            }

            return false;
        }

        private static Assembly AppDomain_AssemblyResolve(object sender, ResolveEventArgs e)
        {
            // Handle versions of update engine.
            if (e.Name.StartsWith("Ralbevio.LannoRex.Update.Controller", StringComparison.Ordinal))
            {
                // CodeBase points to PublicAssemblies next to this program's folder: with the
                // program in ...\Tools\Bin, GetFullPath resolves the .. to
                // ...\Tools\PublicAssemblies\Ralbevio.LannoRex.Update.Controller.dll.
                AssemblyName assemblyName = new AssemblyName(e.Name);
                assemblyName.CodeBase = Path.GetFullPath(string.Format(CultureInfo.InvariantCulture, 
                    @"{0}\..\PublicAssemblies\Ralbevio.LannoRex.Update.Controller.dll", 
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)));
                return loadAssemblyByName(assemblyName);
            }
            // Engine.Core.Design is tested before Engine.Core because the shorter prefix also
            // matches the Design assembly's name.
            if (e.Name.StartsWith("Ralbevio.LannoRex.Update.Engine.Core.Design", StringComparison.Ordinal))
            {
                AssemblyName assemblyName = new AssemblyName(e.Name);
                assemblyName.CodeBase = Path.GetFullPath(string.Format(CultureInfo.InvariantCulture,
                    @"{0}\..\PublicAssemblies\Ralbevio.LannoRex.Update.Engine.Core.Design.dll",
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)));
                return loadAssemblyByName(assemblyName);
            }
            if (e.Name.StartsWith("Ralbevio.LannoRex.Update.Engine.Core", StringComparison.Ordinal))
            {
                AssemblyName assemblyName = new AssemblyName(e.Name);
                assemblyName.CodeBase = Path.GetFullPath(string.Format(CultureInfo.InvariantCulture,
                    @"{0}\..\PublicAssemblies\Ralbevio.LannoRex.Update.Engine.Core.dll",
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)));
                return loadAssemblyByName(assemblyName);
            }
            else
            {
                // Attempt to load dependency assembly.
                AssemblyName assemblyName = new AssemblyName(e.Name);

                // Try .dll extension.
                string assemblyFile = Path.Combine(mDependenciesPath, string.Format("{0}.dll", new AssemblyName(e.Name).Name));
                // The simple name, without version or key, is tried as Name.dll and then as
                // Name.exe in the dependencies folder; if neither exists, the handler returns
                // null.
                if (File.Exists(assemblyFile))
                {
                    assemblyName.CodeBase = assemblyFile;
                    return loadAssemblyByName(assemblyName);
                }
                else
                {
                    // Try .exe extension.
                    assemblyFile = Path.Combine(mDependenciesPath, string.Format("{0}.exe", new AssemblyName(e.Name).Name));
                    if (File.Exists(assemblyFile))
                    {
                        assemblyName.CodeBase = assemblyFile;
                        return loadAssemblyByName(assemblyName);
                    }
                }
            }

            // Unrecognized assembly, so just return null.
            return null;
        }

        private static Assembly loadAssemblyByName(AssemblyName name)
        {
            // Ensure not recursing.
            Assembly assembly;
            // Assembly.Load with a CodeBase can raise AssemblyResolve again for the same assembly.
            // Returning null when either the full name or the code base matches the load in
            // progress stops that from recursing without end.
            if (mCurrentlyLoadingName == null ||
                (mCurrentlyLoadingName.FullName != name.FullName &&
                mCurrentlyLoadingName.CodeBase != name.CodeBase))
            {
                try
                {
                    mCurrentlyLoadingName = name;
                    assembly = Assembly.Load(name);
                }
                finally
                {
                    // Cleared in finally so a failed load does not block later attempts.
                    mCurrentlyLoadingName = null;
                }
            }
            else
            {
                return null;
            }

            return assembly;
        }
	}
}
