/*
 * Runs a PowerShell build script. The project is saved, placeholders are filled from the task
 * properties, and the final script is logged line by line. The script is then written to a
 * uniquely named temporary .ps1 file and run by powershell.exe in the project's action base
 * directory. Output and errors stream into the log, cancellation is polled every 250 ms, and a
 * non-zero exit code throws. RunPreBuildScriptTask and RunPostBuildScriptTask differ only in which
 * project script they return.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.Tasks {
    /// <summary>
    /// Runs one of the project's PowerShell build scripts in the action base directory, after the
    /// project is saved; "&lt;version&gt;" stands for the update's version and "&lt;package&gt;" for
    /// the built package once there is one. A non-zero exit code fails the build.
    /// </summary>
    internal abstract class RunBuildScriptTask : BackgroundTask {
        protected RunBuildScriptTask(string name)
        : base(name, true) {
        }

        protected abstract string GetScript(UpdateProject project);

        protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, IUpdateLog log) {
            this.ReportProgress(-1);

            log.WriteLine(Resources.RunBuildScriptTask_Log_SavingProject);
            project.EnsureSaved();

            log.WriteLine(Resources.RunBuildScriptTask_Log_Expanding);
            string script = this.GetScript(project);
            object value;
            // A placeholder whose property is absent or null is left as written. For an
            // UpdateVersion of 2.1, "<version>" becomes "2.1".
            if (properties.TryGetValue("UpdateVersion", out value) && value != null)
                script = script.Replace("<version>", value.ToString());
            if (properties.TryGetValue("BuiltUpdateInfo", out value) && value != null)
                script = script.Replace("<package>", ((BuiltUpdateInfo)value).UpdateFilePath);

            log.WriteLine(Resources.RunBuildScriptTask_Log_FinalScriptHeader);
            log.Indent();
            // Splits on both CRLF and LF line endings, so each script line gets its own indented
            // log line.
            foreach (string line in script.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None))
                log.WriteLine(line);
            log.Unindent();

            // The "N" format gives 32 hex digits without hyphens, a fresh name for every run.
            string scriptFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ps1");
            File.WriteAllText(scriptFile, script);
            try {
                log.WriteLine(Resources.RunBuildScriptTask_Log_Executing);
                // Loads no user profile, allows no prompts, and sets the execution policy to
                // Bypass so it does not block the temporary file; -File runs that file.
                ProcessStartInfo info = new ProcessStartInfo("powershell.exe", string.Format(CultureInfo.InvariantCulture, "-NoProfile -NonInteractive -ExecutionPolicy Bypass -File \"{0}\"", scriptFile));
                // Shell execute must be off for the output redirection below to work.
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                info.RedirectStandardOutput = true;
                info.RedirectStandardError = true;
                info.WorkingDirectory = project.GetFullActionBaseDirectory();
                using (Process process = new Process()) {
                    process.StartInfo = info;
                    // A null Data marks the end of a stream and is not logged.
                    process.OutputDataReceived += (sender, e) => { if (e.Data != null) log.WriteLine(e.Data); };
                    process.ErrorDataReceived += (sender, e) => { if (e.Data != null) log.WriteLine(e.Data); };
                    process.Start();
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    // Polls instead of waiting outright, so a cancel request is seen within 250
                    // ms. The process is killed before CheckCancel runs.
                    while (!process.WaitForExit(250)) {
                        if (this.IsCanceled) {
                            process.Kill();
                            this.CheckCancel();
                        }
                    }
                    // After a timed wait succeeds, this untimed overload also waits until the
                    // redirected output has been fully read. No late lines are lost before the
                    // exit code is logged.
                    process.WaitForExit();

                    log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.RunBuildScriptTask_Log_ExecutedFormat, process.ExitCode));
                    if (process.ExitCode != 0)
                        throw new InvalidOperationException(Resources.RunBuildScriptTask_Error_NonZeroExitCode);
                }
            }
            finally {
                // The temporary script is removed on success, failure and cancellation alike.
                File.Delete(scriptFile);
            }
            return true;
        }
    }

    internal class RunPreBuildScriptTask : RunBuildScriptTask {
        public RunPreBuildScriptTask()
        : base(Resources.RunPreBuildScriptTask_Name) {
        }

        protected override string GetScript(UpdateProject project) {
            return project.PreBuildScript;
        }
    }

    internal class RunPostBuildScriptTask : RunBuildScriptTask {
        public RunPostBuildScriptTask()
        : base(Resources.RunPostBuildScriptTask_Name) {
        }

        protected override string GetScript(UpdateProject project) {
            return project.PostBuildScript;
        }
    }
}
