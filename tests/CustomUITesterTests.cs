using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Threading.Tasks;
using Ralbevio.AspNet.ReportingUI;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.CustomUpdateUITester;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// Job E9: the custom-UI tester, started and driven over IPC as 010's CustomUpdateUIDialog drives
    /// it (one tester process per test run), plays the simulated update through 001's
    /// ProgressReportingUI wrapped in the engine's ThreadSafeUI.
    /// </summary>
    public class CustomUITesterTests
    {
        [Fact]
        public void PlaysTheSimulatedUpdateThroughTheCustomUIOverIpc()
        {
            byte[] ui = File.ReadAllBytes(typeof(ProgressReportingUI).Assembly.Location);
            // A plain run, closed at the end because autoClose is set.
            Assert.Null(RunAsTheEditorDoes(ui, true, false));
            // A simulated failure is rolled back and handed to the UI's Finish, not returned; the
            // failed run closes the window without autoClose.
            Assert.Null(RunAsTheEditorDoes(ui, false, true));
        }

        private static Exception RunAsTheEditorDoes(byte[] assemblyBytes, bool autoClose, bool generateError)
        {
            string folder = Path.GetDirectoryName(typeof(CustomUITesterTests).Assembly.Location);
            string guid = Guid.NewGuid().ToString("N");
            string url = "ipc://" + guid;
            // The editor's own start; under Mono, Process.Start runs a managed exe through mono, and
            // the parent the tester watches is this runner's mono process.
            Process tester = Process.Start(new ProcessStartInfo(
                Path.Combine(folder, "Ralbevio.LannoRex.Update.MakeUpdate.UI.CustomUpdateUITester.exe"),
                guid + " " + Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture)));
            try
            {
                // The editor's connect loop: the first attempts fail until the tester's channel is up.
                Stopwatch clock = Stopwatch.StartNew();
                bool connected = false;
                while (!connected)
                {
                    Assert.False(tester.HasExited, "the tester exited before its channel answered");
                    Assert.True(clock.Elapsed < TimeSpan.FromSeconds(15), "the tester's channel did not answer");
                    try
                    {
                        Connect(url).Test();
                        connected = true;
                    }
                    catch (RemotingException) { }
                    catch (TargetInvocationException) { }
                }

                Task<Exception> test = Task.Run(() => Connect(url).TestCustomUI(assemblyBytes, autoClose, generateError, false));
                Assert.True(test.Wait(TimeSpan.FromSeconds(25)), "the simulated update did not end");

                // Stop ends the tester at once, so its reply may be lost.
                try { Connect(url).Stop(); }
                catch (RemotingException) { }
                Assert.True(tester.WaitForExit(5000), "Stop did not end the tester");
                return test.Result;
            }
            finally
            {
                if (!tester.HasExited)
                    tester.Kill();
            }
        }

        private static Communicator Connect(string url)
        {
            return (Communicator)Activator.CreateInstance(typeof(Communicator), null, new object[] { new UrlAttribute(url) });
        }
    }
}
