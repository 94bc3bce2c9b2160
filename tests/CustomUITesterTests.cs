using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Threading.Tasks;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.CustomUpdateUITester;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// The custom update UI the tests hand the tester (the first public IUpdateUI of this assembly):
    /// writes each call it gets to the file the environment names.
    /// </summary>
    public class RecordingUpdateUI : IUpdateUI
    {
        public const string RecordVariable = "LANNOREX_TEST_UI_RECORD";

        public event EventHandler Closed;
        public event EventHandler RequestCancel;
        public event EventHandler RequestPause;
        public event EventHandler RequestResume;

        private static void record(string line)
        {
            File.AppendAllText(Environment.GetEnvironmentVariable(RecordVariable), line + Environment.NewLine);
        }

        public void Open(UpdateUIContext context)
        {
            record("Open " + context.ChainedUpdateIndex + " of " + context.ChainedUpdateCount);
        }

        public void Update(UpdateUIState uiState, UpdateState updateState, string description, int progressValue, int progressMaximum)
        {
            record("Update " + uiState + " " + progressValue + "/" + progressMaximum + (updateState == UpdateState.None ? "" : " " + updateState));
        }

        public void Finish(UpdateResult result, string description, Exception updateError)
        {
            record("Finish " + result + " " + (updateError == null ? "no error" : updateError.Message));
        }

        public YesNoResponse ShowYesNoPrompt(string message)
        {
            return YesNoResponse.No;
        }

        public void Close()
        {
            record("Close");
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The custom-UI tester, started and driven over IPC as 010's CustomUpdateUIDialog drives
    /// it (one tester process per test run), plays the simulated update through a custom
    /// IUpdateUI wrapped in the engine's ThreadSafeUI.
    /// </summary>
    public class CustomUITesterTests
    {
        [Fact]
        public void PlaysTheSimulatedUpdateThroughTheCustomUIOverIpc()
        {
            byte[] ui = File.ReadAllBytes(typeof(RecordingUpdateUI).Assembly.Location);
            string record = Path.GetTempFileName();
            Environment.SetEnvironmentVariable(RecordingUpdateUI.RecordVariable, record);
            try
            {
                // A plain run, closed at the end because autoClose is set: the preparation, execution
                // and cleanup steps on the scale of 10000, then the success.
                Assert.Null(RunAsTheEditorDoes(ui, true, false));
                string[] calls = File.ReadAllLines(record);
                Assert.Equal("Open 0 of 1", calls[0]);
                Assert.Contains("Update Running 1080/10000", calls);
                Assert.Contains("Update Running 8400/10000 ExecutingCritical", calls);
                Assert.Contains("Update Running 9920/10000 ExecutingNonCritical", calls);
                Assert.Equal(new[] { "Finish Success no error", "Close" }, calls.Skip(calls.Length - 2));

                // A simulated failure is rolled back and handed to the UI's Finish, not returned; the
                // failed run closes the window without autoClose.
                File.Delete(record);
                Assert.Null(RunAsTheEditorDoes(ui, false, true));
                calls = File.ReadAllLines(record);
                // Step eight fails before step nine: steps seven down to one are rolled back, then the preparation.
                Assert.DoesNotContain("Update Running 7600/10000 ExecutingCritical", calls);
                Assert.Contains("Update Busy 6000/10000 ExecutingRollback", calls);
                Assert.Contains("Update Busy 0/10000 PreparingRollback", calls);
                Assert.Equal("Finish Failed Test error.", calls[calls.Length - 2]);
                Assert.Equal("Close", calls[calls.Length - 1]);
            }
            finally
            {
                Environment.SetEnvironmentVariable(RecordingUpdateUI.RecordVariable, null);
                File.Delete(record);
            }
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
