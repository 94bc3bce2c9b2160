/*
 * Runs one package update from start to end in one of four modes, picked by the first command-line
 * argument. Simple runs the engine and its window in one process. Service runs only the engine and
 * drives a separate UI process over IPC remoting, and UI shows a window fed by that service. UAC
 * runs the engine and window together while acting for another process's user. initialize parses
 * the arguments into the shared static fields, then Main extracts the package, reads its
 * configuration, checks the license and performs the update, on a thread-pool thread whenever a
 * window is shown. Failures go to ProcessCrashingException, which records FAIL in the registry and
 * exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.ManagerProgress;
using Ralbevio.LannoRex.Update.Engine.UI.Properties;
using Ralbevio.LannoRex.Update.Engine.UI.Zip;
using UpdateResult = Ralbevio.LannoRex.Update.Engine.Core.UpdateResult;

namespace Ralbevio.LannoRex.Update.Engine.UI
{
    /// <summary>
    /// Defines the startup class for the update execution application.
    /// </summary>
    /// <remarks>
    /// <para>This is the primary class in the update execution application.</para>
    /// </remarks>
    static class Program
    {
        /// <summary>
        /// Exit state shared by all threads: 0 while running, 1 once ProcessCrashingException
        /// starts (set only from 0), and 2 when it finishes. Main skips all mode work if this is
        /// non-zero after initialize, and any non-zero value adds the Error bit in createExitCode.
        /// </summary>
        private static volatile int mExitStatus;
        /// <summary>
        /// Set by enableClose once the outcome is settled or the run was cancelled. After that,
        /// Main and extractAndUpdate skip reading the configuration and running the update, and
        /// mStatusMonitor_OtherProcessEnded no longer reacts to the other process going away.
        /// </summary>
        private static volatile bool mDetachOK;
        /// <summary>
        /// Heartbeat with the other process in the Service and UI modes; it stays null in Simple
        /// and UAC runs. shutdownUICommunications unhooks it, cancels it and sets it back to null.
        /// </summary>
        private static volatile StatusMonitor mStatusMonitor;
        /// <summary>
        /// Chosen once by initialize from args[0]: "Simple" gives Normal, "Service" gives
        /// ProcessOnly, "UI" gives UIOnly and "UAC" gives Uac. Nearly every method branches on it
        /// to decide between acting locally and calling the other process.
        /// </summary>
        private static volatile OperatingState mOperatingState;
        private static volatile UpdateEngine mEngine;
        /// <summary>
        /// Custom UI assembly loaded by readUpdateUISettings, or null; createUpdateUI searches it
        /// for a usable IUpdateUI type before falling back to the built-in windows.
        /// </summary>
        private static volatile Assembly mUpdateUIAssembly;
        private static volatile ThreadSafeUI mUpdateUI;
        /// <summary>
        /// Entry name of the custom UI assembly that extractCustomUI already unpacked next to the
        /// executable; extractPackage skips that entry so it is not written a second time.
        /// </summary>
        private static volatile string mExtractedUIName;
        /// <summary>
        /// Names of the custom UI's dependency files, read from update.xml. extractPackage skips
        /// entries with these exact names, because extractCustomUI handled them.
        /// </summary>
        private static volatile List<string> mExtractedUIDependencies = new List<string>();
        /// <summary>
        /// Name of the IPC channel on which the Service process serves ProcessController; the UI
        /// process connects to it.
        /// </summary>
        private static volatile string mServiceChannelName;
        /// <summary>
        /// Name of the IPC channel on which the UI process serves UIController; the Service process
        /// connects to it.
        /// </summary>
        private static volatile string mUIChannelName;
        private static volatile string mPackageLocation;
        /// <summary>
        /// Expected SHA-1 of the package file, or null. checkHash accepts any content when this is
        /// null.
        /// </summary>
        private static volatile byte[] mUpdatePackageHash;
        /// <summary>
        /// Expected SHA-1 of update.xml, or null. It is never set in UI mode, so in that mode
        /// checkHash accepts the file as it is.
        /// </summary>
        private static volatile byte[] mUpdateXmlHash;
        private static volatile ApplyUpdateOptions mOptions;
        /// <summary>
        /// Position of this update within a chain of updates and the chain length, passed unchanged
        /// to the UI through UpdateUIContext.
        /// </summary>
        private static volatile int mChainIndex;
        private static volatile int mChainCount;
        /// <summary>
        /// Shared property file handed to ReadConfig; the placeholder "?" on the command line
        /// becomes null.
        /// </summary>
        private static volatile string mInitialSharedPropertyFileName;
        /// <summary>
        /// Cancel flag checked by extractPackage before each entry it would extract. It is set by
        /// Cancel in local modes and by UpdateContext_EngineCancelRequested in the Service process.
        /// </summary>
        private static volatile bool mCancel;
        private static volatile UpdateType mUpdateType;
        private static volatile ApplicationSettings mApplicationSettings;
        /// <summary>
        /// Copied from the engine or from the remote completion event; it adds the SuppressRestart
        /// bit to the exit code.
        /// </summary>
        private static volatile bool mSuppressRestart;
        /// <summary>
        /// Set by UpdateContext_YesNoResponse, which also fills mYesNoResponse: 1 for yes, 2 for no
        /// and 0 for no answer. In the Service process, mEngine_YesNoRequest polls this pair until
        /// the UI replies.
        /// </summary>
        private static volatile bool mReceivedYesNoResponse;
        private static volatile int mYesNoResponse;
        /// <summary>
        /// Set when the UI process reports that its window closed. performUpdate in the Service
        /// process waits on it before running post-update tasks.
        /// </summary>
        private static volatile bool mFormClosed;
        /// <summary>
        /// File name of the UAC launcher. In UAC mode only, extractPackage adds it to the list of
        /// root files it does not extract.
        /// </summary>
        private static volatile string mUacLauncherFileName;
        /// <summary>
        /// Application version before the update, from the command line. It stays null for "NULL",
        /// an empty value or an unparsable value, and is recorded in the log and the registry.
        /// </summary>
        private static volatile Version mStartingVersion;
        /// <summary>
        /// Cultures requested on the command line, or null when absent or unknown.
        /// updateThreadCultures applies them to each thread that does work, so thread-pool and
        /// monitor threads format and translate like the launching process.
        /// </summary>
        private static volatile CultureInfo mCurrentCulture;
        private static volatile CultureInfo mCurrentUICulture;
        /// <summary>
        /// Last pause state reported by the engine. Progress reports whose PauseState is neither
        /// Paused nor Running keep the window in its previous state.
        /// </summary>
        private static volatile bool mEngineIsPaused;
        /// <summary>
        /// Hidden window that refuses a session end while the update runs. enableClose stops it and
        /// clears this field under mShutdownLock.
        /// </summary>
        private static volatile ShutdownHandler mShutdownHandler;
        /// <summary>
        /// Used only by a UI process with NoUpdateWindow. Main blocks on it in place of a message
        /// loop, and UpdateContext_UpdateCompleted sets it.
        /// </summary>
        private static volatile AutoResetEvent mEmptyUIResetEvent;
        /// <summary>
        /// Serializes enableClose so that concurrent calls from the update thread, remoting
        /// callbacks and the crash path stop the shutdown handler exactly once.
        /// </summary>
        private static object mShutdownLock = new object();

        /// <summary>
        /// The other process's controllers. Mono runs a method called straight on "new" of a
        /// client-activated type in this process, so the proxies are made here.
        /// </summary>
        private static class Remote
        {
            /// <summary>
            /// Each read makes a new proxy. Once the type is registered as client-activated for the
            /// other process's IPC URL (in setupUIOnly or setupProcessOnly), calls go to that
            /// process. Callers treat a RemotingException from these proxies as the other side
            /// being gone.
            /// </summary>
            internal static UIController UI { get { return new UIController(); } }
            internal static ProcessController Process { get { return new ProcessController(); } }
        }

        /// <summary>
        /// Single-threaded apartment is needed by Windows Forms and by the clipboard and dialog
        /// code that forms use. The return value is the process exit code from createExitCode,
        /// unless ProcessCrashingException ends the process first.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            // Routes unhandled exceptions on the UI message loop into the same failure path as the
            // update threads, so a form error still records FAIL and exits.
            Application.ThreadException +=
                new ThreadExceptionEventHandler(Application_ThreadException);
            Application.ApplicationExit +=
                new EventHandler(Application_ApplicationExit);

            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // initialize throws on bad arguments, which lands in the catch below. In Service
                // mode it also blocks until the UI process connects.
                initialize(args);

                if (mExitStatus == 0)
                {
                    // Service mode: the engine runs on this main thread, and progress and
                    // questions go to the UI process through the handlers hooked below.
                    if (mOperatingState == OperatingState.ProcessOnly)
                    {
                        // Allow the UI to initialize while we're doing other things.
                        Thread.Sleep(0);
                        // The id comes from the UI process, which passed its own id to SetUIReady
                        // during the handshake. The engine then targets that process's user rather
                        // than the elevated account running this process.
                        setTargetIdentityFromUserProcessId(UpdateContext.UIProcessId);
                        extractPackage();

                        // When extraction was cancelled, enableClose has already set mDetachOK and
                        // reported completion to the UI, so nothing else runs.
                        if (!mDetachOK)
                        {
                            // The update type must be known before performUpdate, because
                            // checkLicense rejects limited updates in this mode. The handlers are
                            // hooked before performUpdate so the first progress report already
                            // reaches the UI process.
                            mUpdateType = readUpdateType();
                            mEngine.ReadConfig(mUpdateXmlHash, mUpdatePackageHash, mInitialSharedPropertyFileName);
                            logUpdateInfo();
                            clearLastUpdateInformation();
                            mEngine.ProgressChanged +=
                                new EventHandler<UpdateEngineProgressEventArgs>(
                                mEngine_ProgressChanged);
                            mEngine.YesNoRequest +=
                                new EventHandler<YesNoRequestEventArgs>(
                                mEngine_YesNoRequest);
                            performUpdate();
                        }
                    }
                    else if (mOperatingState == OperatingState.UIOnly)
                    {
                        // UI mode never creates an engine. update.xml is read only for the logo,
                        // title and update type, and its hash is not checked here because
                        // mUpdateXmlHash is never set in this mode.
                        Image image;
                        string titleText;
                        UpdateType updateType;
                        readUpdateUISettings(out image, out titleText, out updateType);
                        mShutdownHandler = new ShutdownHandler();
                        // Starts the hidden window that refuses a session end. It stays active
                        // until enableClose, which in this process runs when the service reports
                        // completion or a failed or cancelled extraction.
                        mShutdownHandler.StartAsync(titleText);

                        if ((mOptions & ApplyUpdateOptions.NoUpdateWindow) ==
                            ApplyUpdateOptions.NoUpdateWindow)
                        {
                            // Special case for "no update window": use an empty UI.
                            mEmptyUIResetEvent = new AutoResetEvent(false);
                            signalUIReady();

                            try
                            {
                                mEmptyUIResetEvent.WaitOne();
                            }
                            finally
                            {
                                // Unregistering in finally frees the channel and the event hooks
                                // even if waiting or the form throws.
                                shutdownUICommunications();
                            }

                            // Tells the Service process the window is gone, which ends its wait
                            // loop in performUpdate so it can run post-update tasks.
                            Remote.Process.SignalFormClosed();
                        }
                        else
                        {
                            mUpdateType = updateType;
                            mUpdateUI = createUpdateUI(image, titleText);
                            addUIEventHandlers();
                            // startAfterShowing is false because the engine lives in the Service
                            // process; this process only displays what it is sent.
                            ApplicationContext ac = new UIApplicationContext(mUpdateUI,
                                false, new UpdateUIContext(mChainIndex, mChainCount));
                            // The handshake runs after the window is created, so the first
                            // progress report already has a UI to update.
                            signalUIReady();

                            try
                            {
                                // Returns when the UI raises Closed, because UIApplicationContext
                                // then calls ExitThread.
                                Application.Run(ac);
                            }
                            finally
                            {
                                shutdownUICommunications();
                            }
                            
                            removeUIEventHandlers();
                            // Notify.
                            Remote.Process.SignalFormClosed();
                        }
                    }
                    else if (mOperatingState == OperatingState.Uac)
                    {
                        // UAC mode runs the engine here, like Simple mode, but
                        // setTargetIdentityFromUserProcessId already pointed it at the launching
                        // user's process during initialize.
                        Image image;
                        string titleText;
                        UpdateType updateType;
                        readUpdateUISettings(out image, out titleText, out updateType);
                        mShutdownHandler = new ShutdownHandler();
                        mShutdownHandler.StartAsync(titleText);

                        if ((mOptions & ApplyUpdateOptions.NoUpdateWindow) ==
                            ApplyUpdateOptions.NoUpdateWindow)
                        {
                            // Without a window the update runs synchronously on this thread, and
                            // post-update tasks follow at once.
                            mUpdateType = readUpdateType();
                            extractAndUpdate(null);
                            mEngine.PerformPostUpdateTasks();
                        }
                        else
                        {
                            mUpdateType = updateType;
                            // With a window, UIApplicationContext queues extractAndUpdate on the
                            // thread pool after opening the UI, so these handlers must be in place
                            // first. Post-update tasks wait until the window closes and
                            // Application.Run returns.
                            mEngine.ProgressChanged += new EventHandler<UpdateEngineProgressEventArgs>(mEngine_ProgressChanged);
                            mEngine.YesNoRequest += new EventHandler<YesNoRequestEventArgs>(mEngine_YesNoRequest);
                            mUpdateUI = createUpdateUI(image, titleText);
                            addUIEventHandlers();
                            Application.Run(new UIApplicationContext(mUpdateUI, true, new UpdateUIContext(mChainIndex, mChainCount)));
                            removeUIEventHandlers();
                            mEngine.PerformPostUpdateTasks();
                        }
                    }
                    else
                    {
                        // Simple mode (Normal). It uses the same sequence as UAC mode, with the
                        // engine and the window both in this process.
                        Image image;
                        string titleText;
                        UpdateType updateType;
                        readUpdateUISettings(out image, out titleText, out updateType);
                        mShutdownHandler = new ShutdownHandler();
                        mShutdownHandler.StartAsync(titleText);

                        if ((mOptions & ApplyUpdateOptions.NoUpdateWindow) ==
                            ApplyUpdateOptions.NoUpdateWindow)
                        {
                            mUpdateType = readUpdateType();
                            extractAndUpdate(null);
                            mEngine.PerformPostUpdateTasks();
                        }
                        else
                        {
                            mUpdateType = updateType;
                            mEngine.ProgressChanged += new EventHandler<UpdateEngineProgressEventArgs>(mEngine_ProgressChanged);
                            mEngine.YesNoRequest += new EventHandler<YesNoRequestEventArgs>(mEngine_YesNoRequest);
                            mUpdateUI = createUpdateUI(image, titleText);
                            addUIEventHandlers();
                            Application.Run(new UIApplicationContext(mUpdateUI, true, new UpdateUIContext(mChainIndex, mChainCount)));
                            removeUIEventHandlers();
                            mEngine.PerformPostUpdateTasks();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Takes every failure from the mode work. In practice this call does not return,
                // since ProcessCrashingException ends with Environment.Exit.
                ProcessCrashingException(ex);
            }

            if (mEngine != null)
            {
                // Reached only on paths that did not crash. The result text is read after the log
                // is closed, then written to the registry, and the engine is disposed last because
                // the registry write still reads its properties.
                mEngine.CloseLog();
            }

            try
            {
                // Write result file *after* log file is closed.
                writeLastUpdateInformation((mEngine != null) ? mEngine.ResultText : string.Empty, null);
            }
            catch (Exception)
            {
                // Oh well.
            }

            if (mEngine != null)
            {
                mEngine.Dispose();
            }

            // A Service process always returns 0, while the other modes return flags; see
            // createExitCode.
            return createExitCode();
        }

        /// <summary>
        /// Chooses the window in order of preference. First is the first public, non-abstract
        /// IUpdateUI type with a parameterless constructor in the custom assembly, in GetTypes
        /// order. Next is ManagerReportingUI when a manager execution id was given, then MainForm.
        /// If a custom assembly loaded but holds no usable type, MainForm is used even with a
        /// manager id, since that branch is an else-if. The result is wrapped in ThreadSafeUI for
        /// callers on other threads.
        /// </summary>
        private static ThreadSafeUI createUpdateUI(Image image, string titleText)
        {
            IUpdateUI ui = null;

            if (mUpdateUIAssembly != null)
            {
                Type uiType = typeof(IUpdateUI);

                foreach (Type type in mUpdateUIAssembly.GetTypes())
                {
                    if (!(type.IsPublic))
                        continue;

                    if (type == uiType)
                        continue;

                    if (type.IsAbstract)
                        continue;

                    if (uiType.IsAssignableFrom(type))
                    {
                        ConstructorInfo ci = type.GetConstructor(Type.EmptyTypes);
                        if (ci != null)
                        {
                            ui = (IUpdateUI)ci.Invoke(null);
                            break;
                        }
                    }
                }
            }
            else if ((mEngine != null) && !(string.IsNullOrEmpty(mEngine.ManagerExecutionId)))
            {
                ui = new ManagerReportingUI();
                ((ManagerReportingUI)ui).Initialize(mEngine.ManagerExecutionId, mEngine.LogFileName);
            }

            if (ui == null)
            {
                ui = new MainForm();
            }

            // Only the built-in MainForm receives the logo and title from update.xml; a custom or
            // manager UI gets neither.
            MainForm mf = ui as MainForm;
            if (mf != null)
            {
                mf.Initialize(image, titleText);
            }

            return new ThreadSafeUI(ui);
        }

        /// <summary>
        /// Connects the window's pause, resume and cancel buttons to Pause, Unpause and Cancel.
        /// Main removes them after the message loop ends, pairing each add with a remove on the
        /// same static handlers.
        /// </summary>
        private static void addUIEventHandlers()
        {
            mUpdateUI.RequestCancel += mUpdateUI_RequestCancel;
            mUpdateUI.RequestPause += mUpdateUI_RequestPause;
            mUpdateUI.RequestResume += mUpdateUI_RequestResume;
        }

        private static void removeUIEventHandlers()
        {
            mUpdateUI.RequestCancel -= mUpdateUI_RequestCancel;
            mUpdateUI.RequestPause -= mUpdateUI_RequestPause;
            mUpdateUI.RequestResume -= mUpdateUI_RequestResume;
        }

        private static void mUpdateUI_RequestCancel(object sender,
            EventArgs e)
        {
            Cancel();
        }

        private static void mUpdateUI_RequestPause(object sender,
            EventArgs e)
        {
            Pause();
        }

        private static void mUpdateUI_RequestResume(object sender,
            EventArgs e)
        {
            Unpause();
        }

        /// <summary>
        /// The info files live under the user's LocalApplicationData. When a target identity
        /// exists, the folder is resolved inside an ImpersonationHelper scope built from it, so an
        /// elevated or service process looks in the target user's profile rather than its own.
        /// </summary>
        private static void logUpdateInfo()
        {
            string path;
            if (mEngine.TargetApplicationIdentity != null)
            {
                using (new ImpersonationHelper(new Ralbevio.LannoRex.Update.Engine.Core.UpdateContext(UpdateState.Extracting,
                    null, null, null, mEngine.TargetApplicationIdentity, null), true))
                {
                    path = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        @"Ralbevio.LannoRex.Update");
                }
            }
            else
            {
                path = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    @"Ralbevio.LannoRex.Update");
            }

            logUpdateInfoWork(path);
        }

        /// <summary>
        /// Logs the summary and custom data texts that belong to this application id and update
        /// version, and writes "(unavailable)" for each one that has no readable file.
        /// </summary>
        private static void logUpdateInfoWork(string path)
        {
            Guid applicationId = mEngine.ReadApplicationId;
            Version updateVersion = mEngine.ReadUpdateVersion;
            string summaryText = readUpdateInfoFile(path, applicationId, updateVersion, "Summary");
            string customData = readUpdateInfoFile(path, applicationId, updateVersion, "CustomData");

            using (mEngine.CreateLogSection("Update information", true))
            {
                if (summaryText != null)
                {
                    using (mEngine.CreateLogSection("Summary Text:", false))
                    {
                        mEngine.WriteToLog(summaryText);
                    }
                }
                else
                {
                    mEngine.WriteToLog("Summary Text: (unavailable)");
                }

                if (customData != null)
                {
                    using (mEngine.CreateLogSection("Custom Data:", false))
                    {
                        mEngine.WriteToLog(customData);
                    }
                }
                else
                {
                    mEngine.WriteToLog("Custom Data: (unavailable)");
                }
            }
        }

        private static string readUpdateInfoFile(string tempPath,
            Guid applicationId, Version updateVersion, string fileNamePart)
        {
            // The name combines the part, the id without hyphens and the version. For fileNamePart
            // "Summary" and version 2.1, the name is the prefix, then ".Summary.", 32 hex digits,
            // ".2.1.tmp".
            string path = Path.Combine(tempPath, string.Format(
                CultureInfo.InvariantCulture, @"Ralbevio.LannoRex.Update.{2}.{0:N}.{1}.tmp",
                applicationId, updateVersion, fileNamePart));

            // Missing or unreadable files all give null, so the log falls back to "(unavailable)"
            // and the update carries on.
            if (File.Exists(path))
            {
                try
                {
                    return File.ReadAllText(path);
                }
                catch (ArgumentException)
                {
                    // Ignore.
                }
                catch (IOException)
                {
                    // Ignore.
                }
                catch (System.Security.SecurityException)
                {
                    // Ignore.
                }
                catch (UnauthorizedAccessException)
                {
                    // Ignore.
                }
                catch (NotSupportedException)
                {
                    // Malformed path.
                }
            }

            return null;
        }

        /// <summary>
        /// Blanks the last-update record for this application before the update runs, so a crash
        /// part-way through cannot leave an earlier success on display. SuccessfulCompletedTime is
        /// left as it was. Nothing happens without an engine or when the application id is
        /// Guid.Empty.
        /// </summary>
        private static void clearLastUpdateInformation()
        {
            // Much of this code is copy/pasted from writeLastUpdateInformation().

            // Write to information where applicable.
            Guid id;
            WindowsIdentity targetIdentity;
            if (mEngine != null)
            {
                id = mEngine.ReadApplicationId;
                targetIdentity = mEngine.TargetApplicationIdentity;
            }
            else
            {
                id = Guid.Empty;
                targetIdentity = null;
            }

            if (id == Guid.Empty)
                return;

            // Figure out where to store registry information.
            RegistryKeyInfo rki = new RegistryKeyInfo();
            rki.Hive = RegistryKeyBase.LocalMachine;
            rki.KeyPath = string.Format(CultureInfo.CurrentCulture,
                @"Software\TalviNor\LannoRexUpdate\LastUpdate\{0:B}", id);

            IRegistryKey key = null;
            // The context carries the target identity, so GetOrCreateKey works for the update's
            // target user.
            Ralbevio.LannoRex.Update.Engine.Core.UpdateContext uc = new Ralbevio.LannoRex.Update.Engine.Core.UpdateContext(UpdateState.Extracting, null,
                null, null, targetIdentity, null);
            try
            {
                key = rki.GetOrCreateKey(uc, true);
            }
            catch (ArgumentException)
            {
                // Ignore and try to write to HKCU instead.
            }
            catch (System.Security.SecurityException)
            {
                // Ignore and try to write to HKCU instead.
            }
            catch (Win32Exception)
            {
                // Ignore and try to write to HKCU instead.
            }
            catch (UnauthorizedAccessException)
            {
                // Ignore and try to write to HKCU instead.
            }
            catch (IOException)
            {
                // Ignore and try to write to HKCU instead.
            }

            if (key == null)
            {
                rki.Hive = RegistryKeyBase.CurrentUser;

                try
                {
                    key = rki.GetOrCreateKey(uc, true);
                }
                catch (ArgumentException)
                {
                    // Ignore and return.
                }
                catch (System.Security.SecurityException)
                {
                    // Ignore and return.
                }
                catch (Win32Exception)
                {
                    // Ignore and return.
                }
                catch (UnauthorizedAccessException)
                {
                    // Ignore and return.
                }
                catch (IOException)
                {
                    // Ignore and return.
                }
            }

            if (key == null)
            {
                return;
            }

            // Clear information.
            if (key != null)
            {
                // All six values are set to empty strings rather than deleted, so readers always
                // find every value name present.
                key.SetValue("StartingVersion", string.Empty, RegistryValueKind.String);
                key.SetValue("UpdateVersion", string.Empty, RegistryValueKind.String);
                key.SetValue("CompletedTime", string.Empty, RegistryValueKind.String);
                key.SetValue("LogPath", string.Empty, RegistryValueKind.String);
                key.SetValue("Result", string.Empty, RegistryValueKind.String);
                key.SetValue("ErrorText", string.Empty, RegistryValueKind.String);

                key.Dispose();
            }
        }

        /// <summary>
        /// Records the outcome for this application id in the same key that
        /// clearLastUpdateInformation blanks, HKLM first and HKCU as fallback. Main calls it with
        /// the engine's result text, and ProcessCrashingException calls it with "FAIL" and the
        /// exception. Without an engine, or with id Guid.Empty, nothing is written.
        /// </summary>
        private static void writeLastUpdateInformation(string result, Exception error)
        {
            // Get information to write for this update.
            Guid id;
            Version updateVersion;
            WindowsIdentity targetIdentity;
            string logPath;
            if (mEngine != null)
            {
                updateVersion = mEngine.ReadUpdateVersion;
                id = mEngine.ReadApplicationId;
                targetIdentity = mEngine.TargetApplicationIdentity;
                logPath = mEngine.LogFileName;
            }
            else
            {
                updateVersion = null;
                id = Guid.Empty;
                targetIdentity = null;
                logPath = null;
            }

            if (id == Guid.Empty)
                return;

            // Taken once so CompletedTime and SuccessfulCompletedTime carry the identical instant.
            DateTime time = DateTime.UtcNow;

            // Figure out where to store registry information.
            RegistryKeyInfo rki = new RegistryKeyInfo();
            rki.Hive = RegistryKeyBase.LocalMachine;
            rki.KeyPath = string.Format(CultureInfo.CurrentCulture,
                @"Software\TalviNor\LannoRexUpdate\LastUpdate\{0:B}", id);

            IRegistryKey key = null;
            Ralbevio.LannoRex.Update.Engine.Core.UpdateContext uc = new Ralbevio.LannoRex.Update.Engine.Core.UpdateContext(UpdateState.Extracting, null,
                null, null, targetIdentity, null);
            try
            {
                key = rki.GetOrCreateKey(uc, true);
            }
            catch (ArgumentException)
            {
                // Ignore and try to write to HKCU instead.
            }
            catch (System.Security.SecurityException)
            {
                // Ignore and try to write to HKCU instead.
            }
            catch (Win32Exception)
            {
                // Ignore and try to write to HKCU instead.
            }
            catch (UnauthorizedAccessException)
            {
                // Ignore and try to write to HKCU instead.
            }
            catch (IOException)
            {
                // Ignore and try to write to HKCU instead.
            }

            if (key == null)
            {
                rki.Hive = RegistryKeyBase.CurrentUser;

                try
                {
                    key = rki.GetOrCreateKey(uc, true);
                }
                catch (ArgumentException)
                {
                    // Ignore and return.
                }
                catch (System.Security.SecurityException)
                {
                    // Ignore and return.
                }
                catch (Win32Exception)
                {
                    // Ignore and return.
                }
                catch (UnauthorizedAccessException)
                {
                    // Ignore and return.
                }
                catch (IOException)
                {
                    // Ignore and return.
                }
            }

            if (key == null)
            {
                return;
            }

            // Write information.
            if (key != null)
            {
                if (mStartingVersion != null)
                {
                    key.SetValue("StartingVersion",
                        mStartingVersion.ToString(), RegistryValueKind.String);
                }
                else
                {
                    key.SetValue("StartingVersion",
                        string.Empty, RegistryValueKind.String);
                }

                if (updateVersion != null)
                {
                    key.SetValue("UpdateVersion",
                        updateVersion.ToString(), RegistryValueKind.String);
                }
                else
                {
                    key.SetValue("UpdateVersion",
                        string.Empty, RegistryValueKind.String);
                }

                // The time is already UTC, so ToUniversalTime leaves it unchanged. XmlConvert
                // writes it in ISO 8601 form ending in "Z", independent of the current culture.
                key.SetValue("CompletedTime", XmlConvert.ToString(
                    (time.ToUniversalTime()), XmlDateTimeSerializationMode.Utc),
                    RegistryValueKind.String);
                key.SetValue("LogPath", logPath ?? string.Empty, RegistryValueKind.String);

                key.SetValue("Result", result ?? string.Empty, RegistryValueKind.String);
                // Only the exact, case-sensitive result "SUCCESS" refreshes
                // SuccessfulCompletedTime, so the last good run's time survives later failures.
                if (result == "SUCCESS")
                {
                    key.SetValue("SuccessfulCompletedTime",
                        XmlConvert.ToString((time.ToUniversalTime()),
                        XmlDateTimeSerializationMode.Utc), RegistryValueKind.String);
                }

                if (error != null)
                {
                    key.SetValue("ErrorText", error.ToString(),
                        RegistryValueKind.String);
                }
                else
                {
                    key.SetValue("ErrorText", string.Empty, RegistryValueKind.String);
                }

                key.Dispose();
            }
        }

        /// <summary>
        /// Called from UIApplicationContext after the window opens. Queuing on the thread pool
        /// keeps the UI message loop free to paint progress while the engine works.
        /// </summary>
        internal static void StartUpdate()
        {
            ThreadPool.QueueUserWorkItem(extractAndUpdate);
        }

        /// <summary>
        /// In the Service process, progress goes to the UI process; if that call fails the UI is
        /// gone, and the update is cancelled rather than run unattended. Every other mode updates
        /// the local window.
        /// </summary>
        private static void mEngine_ProgressChanged(object sender, UpdateEngineProgressEventArgs e)
        {
            if (mOperatingState == OperatingState.ProcessOnly)
            {
                try
                {
                    Remote.UI.ReportUpdateProgress(e.ProgressValue, e.MaximumValue,
                        e.ProgressDescription, e.PauseState, e.UpdateState);
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    mEngine.CancelUpdate();
                }
            }
            else
            {
                showUIProgress(e);
            }
        }

        /// <summary>
        /// The pause flag changes only on Paused or Running, and the window is told Paused or
        /// Running from it. The field is copied to a local so a concurrent change cannot null it
        /// between the check and the call.
        /// </summary>
        private static void showUIProgress(UpdateEngineProgressEventArgs e)
        {
            if (e.PauseState == PauseState.Paused)
            {
                mEngineIsPaused = true;
            }
            else if (e.PauseState == PauseState.Running)
            {
                mEngineIsPaused = false;
            }

            IUpdateUI ui = mUpdateUI;
            if (ui != null)
            {
                ui.Update(mEngineIsPaused ? UpdateUIState.Paused : UpdateUIState.Running,
                    e.UpdateState, e.ProgressDescription, e.ProgressValue, e.MaximumValue);
            }
        }

        /// <summary>
        /// Service mode sends the question to the UI process and polls every 100 ms until
        /// UpdateContext_YesNoResponse arrives or the engine is cancelled. A failed send cancels
        /// the engine, which ends the loop. The stored code maps 1 to true, 2 to false and 0 to
        /// null. Without cancellation the answer replaces e.Response. Locally the window is asked
        /// directly, and any answer other than Yes counts as false. Without a window, e.Response
        /// stays as the engine set it.
        /// </summary>
        private static void mEngine_YesNoRequest(object sender, YesNoRequestEventArgs e)
        {
            if (mOperatingState == OperatingState.ProcessOnly)
            {
                try
                {
                    // Cleared before sending so a reply to an earlier question cannot satisfy this
                    // one.
                    mReceivedYesNoResponse = false;
                    Remote.UI.RequestYesNo(new UpdateYesNoRequestEventArgs(
                        e.Message, e.Response));
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    mEngine.CancelUpdate();
                }

                // Poll for response.
                while (!mReceivedYesNoResponse && !mEngine.IsCanceled)
                {
                    Thread.Sleep(100);
                }

                if (!mEngine.IsCanceled)
                {
                    if (mYesNoResponse == 1)
                    {
                        e.Response = true;
                    }
                    else if (mYesNoResponse == 2)
                    {
                        e.Response = false;
                    }
                    else
                    {
                        e.Response = null;
                    }
                }
            }
            else
            {
                IUpdateUI ui = mUpdateUI;
                if (ui != null)
                {
                    if (ui.ShowYesNoPrompt(e.Message) == YesNoResponse.Yes)
                    {
                        e.Response = true;
                    }
                    else
                    {
                        e.Response = false;
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the mode's setup: it unregisters this process's own serving channel and the
        /// UpdateContext handlers hooked in setupProcessOnly or setupUIOnly, then cancels and drops
        /// the status monitor. It is called only from the UI-mode paths of Main.
        /// </summary>
        private static void shutdownUICommunications()
        {
            if (mOperatingState == OperatingState.ProcessOnly)
            {
                ChannelServices.UnregisterChannel(ChannelServices.GetChannel(
                    mServiceChannelName));
                UpdateContext.EngineCancelRequested -= UpdateContext_EngineCancelRequested;
                UpdateContext.EnginePauseRequested -= UpdateContext_EnginePauseRequested;
                UpdateContext.EngineUnpauseRequested -= UpdateContext_EngineUnpauseRequested;
            }
            else if (mOperatingState == OperatingState.UIOnly)
            {
                ChannelServices.UnregisterChannel(
                    ChannelServices.GetChannel(mUIChannelName));
                UpdateContext.UpdateProgressChanged -= UpdateContext_UpdateProgressChanged;
                UpdateContext.UpdateCompleted -= UpdateContext_UpdateCompleted;
                UpdateContext.ExtractionStarted -= UpdateContext_ExtractionStarted;
                UpdateContext.ExtractionCompleted -= UpdateContext_ExtractionCompleted;
            }

            if (mStatusMonitor != null)
            {
                mStatusMonitor.OtherProcessEnded -= mStatusMonitor_OtherProcessEnded;
                mStatusMonitor.Cancel();
                mStatusMonitor = null;
            }
        }

        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
        }

        private static void Application_ThreadException(object sender,
            ThreadExceptionEventArgs e)
        {
            ProcessCrashingException(e.Exception);
        }

        /// <summary>
        /// Thread-pool entry point for updates with a window, used in Simple and UAC modes.
        /// Cultures are reapplied because this thread did not run initialize. Unlike the service
        /// path, mUpdateType is not read here, since Main set it from update.xml before the window
        /// opened. The catch keeps a failure on this pool thread inside the normal failure path.
        /// </summary>
        private static void extractAndUpdate(Object state)
        {
            try
            {
                updateThreadCultures();
                extractPackage();

                if (!mDetachOK)
                {
                    mEngine.ReadConfig(mUpdateXmlHash, mUpdatePackageHash,
                        mInitialSharedPropertyFileName);
                    logUpdateInfo();
                    clearLastUpdateInformation();
                    performUpdate();
                }
            }
            catch (Exception ex)
            {
                ProcessCrashingException(ex);
            }
        }

        /// <summary>
        /// Unpacks the package into the engine's UpdatePackageLocation, which initialize set to
        /// this executable's own folder. The whole-file hash is checked first; checkHash rewinds
        /// the stream so ZReader still reads from the start. Afterwards the outcome is reported: a
        /// cancel causes enableClose plus a completion report, and a failure goes to
        /// ProcessCrashingException. ReadConfig and the update run only if this leaves mDetachOK
        /// false.
        /// </summary>
        private static void extractPackage()
        {
            try
            {
                if (mOperatingState == OperatingState.ProcessOnly)
                {
                    Remote.UI.ReportExtractionStarted();
                }
                else
                {
                    IUpdateUI ui = mUpdateUI;
                    if (ui != null)
                    {
                        ui.Update(UpdateUIState.NotStarted, UpdateState.None,
                            Resources.Extracting, 0, 0);
                    }
                }

                using (mEngine.CreateLogSection(@"Update package:", false))
                {
                    mEngine.WriteToLog(mPackageLocation);
                }

                using (mEngine.CreateLogSection(@"Update package extraction", true))
                {
                    using (FileStream fs = File.Open(mPackageLocation,
                        FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        using (ZReader zr = new ZReader(fs))
                        {
                            if (mUpdatePackageHash != null && !checkHash(fs, mUpdatePackageHash))
                            {
                                throw new InvalidOperationException(Resources.Error_InvalidPackage);
                            }
                            // The names are matched case-insensitively on the entry name minus its
                            // first folder. The flag says whether the entry is skipped only when
                            // it sits in a folder (true) or only at the root (false). Each entry
                            // where that matches is skipped, because the running executor already
                            // supplies it; any other entry is extracted.
                            Dictionary<string, bool> hashes = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                            hashes.Add("Ralbevio.LannoRex.Update.Engine.UI.exe", false);
                            hashes.Add("Ralbevio.LannoRex.Update.Engine.UI.exe.config", false);
                            hashes.Add("Ralbevio.LannoRex.Update.Engine.dll", false);
                            hashes.Add("Ralbevio.LannoRex.Update.Engine.Core.dll", false);
                            hashes.Add("update.xml", false);
                            hashes.Add("Ralbevio.LannoRex.Update.Engine.resources.dll", true);
                            hashes.Add("Ralbevio.LannoRex.Update.Engine.UI.resources.dll", true);
                            hashes.Add("System.Resources.Extensions.dll", false);
                            hashes.Add("System.Memory.dll", false);
                            hashes.Add("System.Runtime.CompilerServices.Unsafe.dll", false);

                            if (mOperatingState == OperatingState.Uac)
                            {
                                hashes.Add(mUacLauncherFileName, false);
                            }

                            foreach (ZEntry ze in zr.Entries)
                            {
                                string baseName = ze.Name;
                                int slashIndex = baseName.IndexOf('\\');
                                if (slashIndex >= 0)
                                {
                                    baseName = baseName.Substring(slashIndex + 1);
                                }

                                bool wantHash;
                                bool matchesAny = hashes.TryGetValue(baseName, out wantHash);
                                if (ze.Name != mExtractedUIName &&
                                    !(mExtractedUIDependencies.Contains(ze.Name)))
                                {
                                    if (!(matchesAny) || ((slashIndex >= 0) != wantHash))
                                    {
                                        // The cancel check sits before each real extraction, so
                                        // skipped entries never delay noticing a cancel. Files
                                        // already written stay on disk.
                                        if (mCancel)
                                        {
                                            break;
                                        }

                                        try
                                        {
                                            ze.ExtractToDirectory(mEngine.UpdatePackageLocation);
                                        }
                                        catch (Exception)
                                        {
                                            // The failing entry is logged before the exception
                                            // reaches the outer catch, where
                                            // ProcessCrashingException takes over.
                                            mEngine.WriteToLog("Failed to extract \"{0}\".", ze.Name);
                                            throw;
                                        }

                                        // Logs file and assembly versions of the file just
                                        // written, for later diagnosis.
                                        logExtraction(mEngine.UpdatePackageLocation, ze.Name);
                                    }
                                }
                            }
                        }
                    }
                }

                if (mOperatingState == OperatingState.ProcessOnly)
                {
                    if (mCancel)
                    {
                        // enableClose comes first so the shutdown block is lifted and mDetachOK
                        // tells Main to stop. The acknowledgement is armed before reporting, so a
                        // fast reply from UpdateContext_ExtractionCompleted in the UI process
                        // cannot arrive before the wait is ready.
                        enableClose();
                        int timeout = 30000; // be paranoid: don't wait the full 30s if the other process is dead
                        try // finally wait for ack
                        {
                            try
                            {
                                UpdateContext.InitializeAcknowledgement();
                                Remote.UI.ReportExtractionCompleted(true);
                            }
                            catch (System.Runtime.Remoting.RemotingException)
                            {
                                timeout = 1; // don't expect any communication now
                            }
                        }
                        finally
                        {
                            UpdateContext.WaitForAcknowledgement(timeout);
                        }
                    }
                    else
                    {
                        // A normal extraction is reported with false; the UI process ignores that
                        // case and keeps waiting for progress.
                        Remote.UI.ReportExtractionCompleted(false);
                    }
                }
                else
                {
                    // Local modes show the cancelled result themselves, and AutoClose closes the
                    // window straight away.
                    IUpdateUI ui = mUpdateUI;
                    if (mCancel)
                    {
                        enableClose();
                        if (ui != null)
                        {
                            ui.Finish(UpdateResult.Cancelled,
                                Resources.UpdateCancelled_Detail, null);
                            if ((mOptions & ApplyUpdateOptions.AutoClose) ==
                                ApplyUpdateOptions.AutoClose)
                            {
                                ui.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessCrashingException(ex);
            }
        }

        /// <summary>
        /// Logs the version data of one extracted file. The file version is logged only when some
        /// version part or descriptive string is present, which leaves out files without a version
        /// resource, such as update.xml, that would otherwise log as 0.0.0.0. The assembly version
        /// is logged only for managed assemblies; each lookup failure just leaves its version out.
        /// </summary>
        private static void logExtraction(string baseFolder, string entryName)
        {
            string path = Path.Combine(baseFolder, entryName);
            Version fileVersion = null;
            Version assemblyVersion = null;

            if (File.Exists(path))
            {
                try
                {
                    FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(path);

                    if ((fvi.FileMajorPart > 0) || (fvi.FileMinorPart > 0)
                        || (fvi.FileBuildPart > 0) || (fvi.FilePrivatePart > 0)
                        || fvi.CompanyName != null || fvi.Comments != null
                        || fvi.FileDescription != null || fvi.ProductName != null
                        || fvi.LegalCopyright != null || fvi.LegalTrademarks != null)
                    {
                        fileVersion = new Version(fvi.FileMajorPart, fvi.FileMinorPart,
                            fvi.FileBuildPart, fvi.FilePrivatePart);
                    }
                }
                catch (FileNotFoundException)
                {
                    // File was removed already.
                }
                catch (ArgumentOutOfRangeException)
                {
                    // File is malformed somehow.
                }

                try
                {
                    assemblyVersion = AssemblyName.GetAssemblyName(path).Version;
                }
                catch (ArgumentException)
                {
                    // File is not an assembly.
                }
                catch (FileNotFoundException)
                {
                    // File was removed already.
                }
                catch (BadImageFormatException)
                {
                    // File is not an assembly.
                }
                catch (System.Security.SecurityException)
                {
                    // File is inacessible, which we might as well treat
                    // like a nonexistent file.
                }
                catch (FileLoadException)
                {
                    // Ignore: try to continue on.
                }
                catch (OutOfMemoryException)
                {
                    // Ignore: try to continue on.
                }
            }

            using (mEngine.CreateLogSection(string.Format(CultureInfo.InvariantCulture,
                "Extracted \"{0}\".", entryName), false))
            {
                if (fileVersion != null)
                {
                    mEngine.WriteToLog("File version: {0}", fileVersion);
                }

                if (assemblyVersion != null)
                {
                    mEngine.WriteToLog("Assembly version: {0}", assemblyVersion);
                }
            }
        }

        /// <summary>
        /// Checks the license, runs the engine, then reports the result. Service mode arms the
        /// acknowledgement, sends the completion to the UI, waits for its ack (up to 30 s), and
        /// then polls every 100 ms until the window closes, the monitor stops or a crash begins.
        /// Only then do post-update tasks run. Local modes finish the window with Success or
        /// Cancelled and close it under AutoClose; Main runs their post-update tasks after the
        /// message loop ends.
        /// </summary>
        private static void performUpdate()
        {
            try
            {
                checkLicense();
                mEngine.PerformUpdate();

                if (mOperatingState == OperatingState.ProcessOnly)
                {
                    enableClose();
                    UIController uic = Remote.UI;
                    mFormClosed = false;

                    // Allow the other process to react.
                    int timeout = 30000; // be paranoid: don't wait the full 30s if the other process is dead
                    try
                    {
                        try
                        {
                            UpdateContext.InitializeAcknowledgement();
                            uic.ReportUpdateCompleted(mEngine.IsCanceled,
                                mEngine.SuppressRestart, null);
                        }
                        catch (RemotingException)
                        {
                            timeout = 1; // don't expect any communication now
                        }
                    }
                    finally
                    {
                        UpdateContext.WaitForAcknowledgement(timeout);
                    }

                    while (mExitStatus == 0 && !mFormClosed &&
                        mStatusMonitor.IsRunning)
                    {
                        Thread.Sleep(100);
                    }

                    mEngine.PerformPostUpdateTasks();
                }
                else
                {
                    enableClose();

                    // Copied before the window finishes, so createExitCode sees it even if the
                    // window closes at once under AutoClose.
                    mSuppressRestart = mEngine.SuppressRestart;

                    IUpdateUI ui = mUpdateUI;
                    if (ui != null)
                    {
                        if (mEngine.IsCanceled)
                        {
                            ui.Finish(UpdateResult.Cancelled,
                                Resources.UpdateCancelled_Detail, null);
                        }
                        else
                        {
                            ui.Finish(UpdateResult.Success,
                                Resources.UpdateComplete_Detail, null);
                        }

                        if ((mOptions & ApplyUpdateOptions.AutoClose) ==
                            ApplyUpdateOptions.AutoClose)
                        {
                            ui.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessCrashingException(ex);
            }
        }

        /// <summary>
        /// Only Limited updates are checked. In Service mode they are refused outright; otherwise
        /// every action from the engine must pass ActionLicenseUtility, and the first failing one
        /// aborts the update before any action runs. Full and Trial updates pass unchecked.
        /// </summary>
        private static void checkLicense()
        {
            if (mUpdateType == UpdateType.Limited)
            {
                if (mOperatingState == OperatingState.ProcessOnly)
                {
                    throw new InvalidOperationException(Resources.InvalidOperationException_LimitedServiceUpdate);
                }

                foreach (UpdateAction action in mEngine.GetAllActions())
                {
                    if (!(ActionLicenseUtility.IsActionUsableLimited(action)))
                    {
                        throw new InvalidOperationException(Resources.InvalidOperationException_UnlicensedAction);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the shared fields from the command line and, except in UI mode, creates the engine
        /// and logs its environment and configuration. Older, shorter argument lists are padded
        /// with defaults, then ensureArgs demands the exact count with no null or empty entry. Any
        /// mismatch throws before any update work starts.
        /// </summary>
        private static void initialize(string[] args)
        {
            if (args == null)
            {
                throw new ArgumentNullException(@"args");
            }
            if (args.Length == 0)
            {
                throw new ArgumentException(Resources.Error_InvalidParameters, @"args");
            }

            switch (args[0])
            {
                // Simple layout: [1] application path, [2] package path, [3] integer options, [4]
                // starting version or NULL, [5] chain index, [6] chain count, [7] shared property
                // file or "?", [8] manager execution id or "?".
                case @"Simple":
                    {
                        if (args.Length < 9)
                        {
                            // Example: three arguments are resized to nine, giving [3]="0",
                            // [4]="NULL", [5]="0", [6]="1", [7]="?" and [8]="?", so they describe
                            // a one-step chain with no options.
                            int oldCount = args.Length;
                            Array.Resize<string>(ref args, 9);
                            if (oldCount < 4)
                                args[3] = "0";
                            if (oldCount < 5)
                                args[4] = @"NULL";
                            if (oldCount < 7)
                            {
                                args[5] = "0";
                                args[6] = "1";
                            }
                            if (oldCount < 8)
                                args[7] = "?";
                            args[8] = "?";
                        }

                        ensureArgs(args, 9);

                        mOperatingState = OperatingState.Normal;

                        mPackageLocation = args[2];
                        readApplicationSettings();

                        mEngine = new UpdateEngine(mApplicationSettings);
                        mEngine.ApplicationPath = args[1];
                        mEngine.UpdatePackageLocation = Path.GetDirectoryName(
                            Assembly.GetExecutingAssembly().Location);
                        // int.Parse throws on a non-number, which Main handles as a failure.
                        mOptions = (ApplyUpdateOptions)(int.Parse(args[3],
                            CultureInfo.InvariantCulture));

                        readStartingVersion(args[4]);

                        mChainIndex = XmlConvert.ToInt32(args[5]);
                        mChainCount = XmlConvert.ToInt32(args[6]);

                        if (args[7] == @"?")
                        {
                            mInitialSharedPropertyFileName = null;
                        }
                        else
                        {
                            // With a shared property file and no hash on the command line, the
                            // package's own current hash becomes the expected value, so
                            // extractPackage detects only changes to the file made after this
                            // point.
                            mInitialSharedPropertyFileName = args[7];

                            using (Stream stream = File.Open(mPackageLocation,
                                FileMode.Open, FileAccess.Read, FileShare.Read))
                            using (SHA1CryptoServiceProvider sha1csp =
                                new SHA1CryptoServiceProvider())
                            {
                                mUpdatePackageHash =
                                    sha1csp.ComputeHash(stream);
                            }
                        }

                        if (!(string.IsNullOrEmpty(args[8])) && args[8] != @"?")
                        {
                            mEngine.ManagerExecutionId = args[8];
                        }

                        logEngineStarted();
                        logEnvironment();
                        logSimpleConfiguration();
                        break;
                    }
                // Service layout: [1] application path, [2] package path, [3] service channel, [4]
                // UI channel, [5] package hash and [6] update.xml hash in Base64, [7] options, [8]
                // culture, [9] UI culture, [10] starting version, [11] shared property file or
                // "?".
                case @"Service":
                    {
                        if (args.Length < 12)
                        {
                            // Example: seven arguments gain [7]="0", [8] and [9] copied from this
                            // process's current cultures, [10]="NULL" and [11]="?".
                            int oldCount = args.Length;
                            Array.Resize<string>(ref args, 12);
                            if (oldCount < 8)
                                args[7] = "0";
                            if (oldCount < 10)
                            {
                                args[8] = CultureInfo.CurrentCulture.Name;
                                args[9] = CultureInfo.CurrentUICulture.Name;
                            }
                            if (oldCount < 11)
                                args[10] = @"NULL";
                            args[11] = "?";
                        }

                        // An explicitly empty last argument would fail ensureArgs, so it is turned
                        // into the "?" placeholder first.
                        if (string.IsNullOrEmpty(args[11]))
                            args[11] = "?";

                        ensureArgs(args, 12);

                        mOperatingState = OperatingState.ProcessOnly;

                        mPackageLocation = args[2];
                        readApplicationSettings();

                        mEngine = new UpdateEngine(mApplicationSettings);
                        mEngine.ApplicationPath = args[1];
                        mEngine.UpdatePackageLocation = Path.GetDirectoryName(
                            Assembly.GetExecutingAssembly().Location);

                        mServiceChannelName = args[3];
                        mUIChannelName = args[4];
                        mUpdatePackageHash = Convert.FromBase64String(args[5]);
                        mUpdateXmlHash = Convert.FromBase64String(args[6]);
                        mOptions = (ApplyUpdateOptions)
                            (int.Parse(args[7], CultureInfo.InvariantCulture));

                        try
                        {
                            // An unknown culture name throws CultureNotFoundException, which
                            // derives from ArgumentException, so the field stays null and the
                            // thread keeps its default culture.
                            mCurrentCulture = CultureInfo.GetCultureInfo(args[8]);
                        }
                        catch (ArgumentException)
                        {
                            // Don't set the culture, then.
                        }
                        try
                        {
                            mCurrentUICulture =
                                CultureInfo.GetCultureInfo(args[9]);
                        }
                        catch (ArgumentException)
                        {
                            // Don't set the culture, then.
                        }
                        updateThreadCultures();

                        readStartingVersion(args[10]);

                        if (args[11] == @"?")
                        {
                            mInitialSharedPropertyFileName = null;
                        }
                        else
                        {
                            mInitialSharedPropertyFileName = args[11];
                        }

                        logEngineStarted();
                        logEnvironment();
                        logElevatedConfiguration("Service");

                        // Blocks until the UI process connects (up to five minutes), so Main's
                        // service branch starts only with a UI on the other end.
                        setupProcessOnly();
                        break;
                    }
                // UI layout: [1] service channel, [2] UI channel, [3] options, [4] package path or
                // "\0", [5] chain index, [6] chain count. Example: three arguments gain [3]="0",
                // [4]="\0", [5]="0" and [6]="1".
                case @"UI":
                    {
                        if (args.Length < 7)
                        {
                            int oldCount = args.Length;
                            Array.Resize<string>(ref args, 7);
                            if (oldCount < 4)
                                args[3] = "0";
                            if (oldCount < 5)
                                args[4] = "\0";
                            args[5] = "0";
                            args[6] = "1";
                        }

                        ensureArgs(args, 7);

                        // Deal with Unicode null character: in Vista it doesn't work
                        // with parameter concatenation.
                        if (args[4] == "\0")
                        {
                            // The "\0" marker passes ensureArgs as a non-empty value and only then
                            // becomes null. extractCustomUI returns early on that null instead of
                            // opening a package.
                            args[4] = null;
                        }

                        mOperatingState = OperatingState.UIOnly;

                        mServiceChannelName = args[1];
                        mUIChannelName = args[2];
                        mOptions = (ApplyUpdateOptions)
                            (int.Parse(args[3], CultureInfo.InvariantCulture));
                        mPackageLocation = args[4];
                        mChainIndex = XmlConvert.ToInt32(args[5]);
                        mChainCount = XmlConvert.ToInt32(args[6]);

                        // Unlike the other modes, no engine is created and nothing is logged,
                        // since this process only displays progress.
                        setupUIOnly();
                        break;
                    }
                // UAC layout, exactly ten arguments: [1] application path, [2] package path, [3]
                // and [4] Base64 hashes, [5]
                // "options|startingVersion|chainIndex|chainCount|sharedPropertyFile", [6] culture,
                // [7] UI culture, [8] id of the process whose user is the target, [9] launcher
                // file name.
                case @"UAC":
                    {
                        ensureArgs(args, 10);

                        mOperatingState = OperatingState.Uac;

                        mPackageLocation = args[2];
                        readApplicationSettings();

                        mEngine = new UpdateEngine(mApplicationSettings);
                        mEngine.ApplicationPath = args[1];
                        mEngine.UpdatePackageLocation = Path.GetDirectoryName(
                            Assembly.GetExecutingAssembly().Location);

                        mUpdatePackageHash = Convert.FromBase64String(args[3]);
                        mUpdateXmlHash = Convert.FromBase64String(args[4]);

                        // Split keeps at most five parts, so a fifth part may itself contain '|'.
                        // Example: "4" becomes ["4", null, "0", "1", "?"]; readStartingVersion
                        // then leaves the starting version null.
                        string[] uacParts = (args[5] ?? string.Empty).Split(
                            new char[] {'|'}, 5);

                        if (uacParts == null || uacParts.Length < 5)
                        {
                            if (uacParts != null && uacParts.Length < 5)
                            {
                                Array.Resize<string>(ref uacParts, 5);
                                if (uacParts[0] == null)
                                    uacParts[0] = "0";
                                if (uacParts[2] == null)
                                    uacParts[2] = "0";
                                if (uacParts[3] == null)
                                    uacParts[3] = "1";
                                if (uacParts[4] == null)
                                    uacParts[4] = "?";
                            }
                            else
                            {
                                uacParts = new string[] { "0", null, "0", "1", "?" };
                            }
                        }

                        mOptions = (ApplyUpdateOptions)
                            (int.Parse(uacParts[0], CultureInfo.InvariantCulture));

                        readStartingVersion(uacParts[1]);

                        mChainIndex = XmlConvert.ToInt32(uacParts[2]);
                        mChainCount = XmlConvert.ToInt32(uacParts[3]);

                        if (uacParts[4] == @"?")
                        {
                            mInitialSharedPropertyFileName = null;
                        }
                        else
                        {
                            mInitialSharedPropertyFileName = uacParts[4];
                        }

                        try
                        {
                            mCurrentCulture = CultureInfo.GetCultureInfo(args[6]);
                        }
                        catch (ArgumentException)
                        {
                            // Don't set the culture, then.
                        }
                        try
                        {
                            mCurrentUICulture = CultureInfo.GetCultureInfo(args[7]);
                        }
                        catch (ArgumentException)
                        {
                            // Don't set the culture, then.
                        }
                        updateThreadCultures();

                        logEngineStarted();
                        logEnvironment();
                        logElevatedConfiguration(@"UAC");

                        // The id is parsed with the invariant culture; a process id that no longer
                        // exists makes GetProcessById throw, which Main treats as a failure.
                        setTargetIdentityFromUserProcessId(int.Parse(args[8],
                            CultureInfo.InvariantCulture));
                        mUacLauncherFileName = args[9];
                        break;
                    }
                default:
                    throw new InvalidOperationException(Resources.Error_InvalidParameters);
            }
        }

        /// <summary>
        /// Copies the cultures chosen in initialize onto the calling thread; called on the main
        /// thread, on each update thread and on each monitor thread.
        /// </summary>
        private static void updateThreadCultures()
        {
            if (mCurrentCulture != null)
            {
                Thread.CurrentThread.CurrentCulture = mCurrentCulture;
            }
            if (mCurrentUICulture != null)
            {
                Thread.CurrentThread.CurrentUICulture = mCurrentUICulture;
            }
        }

        private static void logEngineStarted()
        {
            mEngine.WriteToLog(@"Update started.");
        }

        private static void logEnvironment()
        {
            using (mEngine.CreateLogSection(@"Environment", true))
            {
                using (mEngine.CreateLogSection(@"Operating system:", false))
                {
                    // Environment.OSVersion can report a lower major version than the system
                    // really has (for example under a compatibility shim). When getOSMajorVersion
                    // finds a higher one on an NT platform, the log notes which compatibility case
                    // applies.
                    int osMajorVersion = getOSMajorVersion();
                    int netMajorVersion = Environment.OSVersion.Version.Major;

                    mEngine.WriteToLog(Environment.OSVersion.VersionString);
                    mEngine.WriteToLog(@"Platform: {0}", Environment.OSVersion.Platform);
                    mEngine.WriteToLog(@"Version: {0}", Environment.OSVersion.Version);
                    mEngine.WriteToLog(@"Service pack: {0}", Environment.OSVersion.ServicePack);
                    if ((Environment.OSVersion.Platform == PlatformID.Win32NT) &&
                        osMajorVersion > netMajorVersion)
                    {
                        if (osMajorVersion == 6)
                        {
                            mEngine.WriteToLog(@"(Running on Windows Vista in compatibility mode.)");
                        }
                        else if (osMajorVersion >= 7)
                        {
                            mEngine.WriteToLog(@"(Running on Windows 7 or later in compatibility mode.)");
                        }
                    }
                }
                mEngine.WriteToLog(@"CLR Version: {0}", Environment.Version);
                mEngine.WriteToLog(@"Update Engine Version: {0}",
                    typeof(UpdateEngine).Assembly.GetName().Version);
            }
        }

        /// <summary>
        /// Returns 7 for any system at version 7.0 or above, 6 for 6.x, and otherwise the major
        /// version from Environment.OSVersion. The answer comes from VerifyVersionInfo with
        /// greater-or-equal tests, which do not rely on the possibly shimmed reported version.
        /// Example: a true version of 6.1 passes the 6.0 test and fails the 7.0 test, giving 6.
        /// </summary>
        private static int getOSMajorVersion()
        {
            // The kernel32 version calls exist only on Windows.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return Environment.OSVersion.Version.Major;
            }

            // Use Kernel32 to find out the real version of Vista or later.
            NativeMethods.OSVERSIONINFOEX osviex;
            osviex = new NativeMethods.OSVERSIONINFOEX();
            osviex.dwOSVersionInfoSize = Marshal.SizeOf(osviex);
            osviex.dwMajorVersion = 6; // Vista version is 6.0.
            osviex.dwMinorVersion = 0;

            ulong conditionMask = 0;
            // Both conditions in the mask are greater-or-equal, so the same mask serves the second
            // test after only dwMajorVersion changes to 7.
            conditionMask = NativeMethods.VerSetConditionMask(conditionMask,
                NativeMethods.VersionInfoTypeMask.VER_MAJORVERSION,
                NativeMethods.VersionInfoConditionMask.VER_GREATER_EQUAL);
            conditionMask = NativeMethods.VerSetConditionMask(conditionMask,
                NativeMethods.VersionInfoTypeMask.VER_MINORVERSION,
                NativeMethods.VersionInfoConditionMask.VER_GREATER_EQUAL);

            if (NativeMethods.VerifyVersionInfo(ref osviex,
                NativeMethods.VersionInfoTypeMask.VER_MAJORVERSION |
                NativeMethods.VersionInfoTypeMask.VER_MINORVERSION,
                conditionMask))
            {
                osviex.dwMajorVersion = 7;
                if (NativeMethods.VerifyVersionInfo(ref osviex,
                    NativeMethods.VersionInfoTypeMask.VER_MAJORVERSION |
                    NativeMethods.VersionInfoTypeMask.VER_MINORVERSION,
                    conditionMask))
                {
                    return 7;
                }
                else
                {
                    return 6;
                }
            }

            else
            {
                return Environment.OSVersion.Version.Major;
            }
        }

        /// <summary>
        /// Logs the Simple-mode configuration under the heading "Configuration"; the manager
        /// execution id appears only when one was given.
        /// </summary>
        private static void logSimpleConfiguration()
        {
            using (mEngine.CreateLogSection(@"Configuration", true))
            {
                using (mEngine.CreateLogSection(@"Elevation:", false))
                {
                    mEngine.WriteToLog(@"Simple");
                }
                using (mEngine.CreateLogSection(@"Update package directory:", false))
                {
                    mEngine.WriteToLog(mEngine.UpdatePackageLocation);
                }
                using (mEngine.CreateLogSection(@"Application directory:", false))
                {
                    mEngine.WriteToLog(mEngine.ApplicationPath);
                }
                using (mEngine.CreateLogSection(@"Starting application version:", false))
                {
                    if (mStartingVersion != null)
                    {
                        mEngine.WriteToLog(mStartingVersion.ToString());
                    }
                    else
                    {
                        mEngine.WriteToLog(string.Empty);
                    }
                }
                using (mEngine.CreateLogSection(@"Options:", false))
                {
                    mEngine.WriteToLog(@"{0}", mOptions);
                }
                if (!(string.IsNullOrEmpty(mEngine.ManagerExecutionId)))
                {
                    using (mEngine.CreateLogSection(@"LannoRex Manager Execution Id:", false))
                    {
                        mEngine.WriteToLog(@"{0}", mEngine.ManagerExecutionId);
                    }
                }
            }
        }

        /// <summary>
        /// Logs the configuration of an elevated mode, with type naming the mode ("Service" or
        /// "UAC"). When no culture was set from the command line, the thread's current culture is
        /// logged instead.
        /// </summary>
        private static void logElevatedConfiguration(string type)
        {
            using (mEngine.CreateLogSection(@"Configuration", true))
            {
                using (mEngine.CreateLogSection(@"Elevation:", false))
                {
                    mEngine.WriteToLog(type);
                }
                using (mEngine.CreateLogSection(@"Update package directory:", false))
                {
                    mEngine.WriteToLog(mEngine.UpdatePackageLocation);
                }
                using (mEngine.CreateLogSection(@"Application directory:", false))
                {
                    mEngine.WriteToLog(mEngine.ApplicationPath);
                }
                using (mEngine.CreateLogSection(@"Starting application version:", false))
                {
                    if (mStartingVersion != null)
                    {
                        mEngine.WriteToLog(mStartingVersion.ToString());
                    }
                    else
                    {
                        mEngine.WriteToLog(string.Empty);
                    }
                }
                using (mEngine.CreateLogSection(@"Options:", false))
                {
                    mEngine.WriteToLog(@"{0}", mOptions);
                }
                using (mEngine.CreateLogSection(@"Culture:", false))
                {
                    mEngine.WriteToLog(@"{0}", mCurrentCulture ??
                        CultureInfo.CurrentCulture);
                }
                using (mEngine.CreateLogSection(@"UI Culture:", false))
                {
                    mEngine.WriteToLog(@"{0}", mCurrentUICulture ?? 
                        CultureInfo.CurrentUICulture);
                }
            }
        }

        /// <summary>
        /// Example: "2.1.0" sets version 2.1.0, while "abc", "2.x" or a part above int.MaxValue
        /// leaves it null. An empty value or "NULL" leaves the field untouched, which is null
        /// because nothing else sets it.
        /// </summary>
        private static void readStartingVersion(string arg)
        {
            if (!(string.IsNullOrEmpty(arg)) && arg != "NULL")
            {
                try
                {
                    mStartingVersion = new Version(arg);
                }
                catch (ArgumentException)
                {
                    mStartingVersion = null;
                }
                catch (FormatException)
                {
                    mStartingVersion = null;
                }
                catch (OverflowException)
                {
                    mStartingVersion = null;
                }
            }
        }

        /// <summary>
        /// Derives per-application settings from the package file name. The pattern is not
        /// anchored, so it matches anywhere in the name: "Download.", 32 hex digits, then a dotted
        /// version and ".tmp". The hex digits become the application id; a name that does not match
        /// gives ApplicationSettings.Default.
        /// </summary>
        private static void readApplicationSettings()
        {
            Match m = Regex.Match(Path.GetFileName(mPackageLocation),
                @"Ralbevio\.LannoRex\.Update\.Download\.(?<AppId>[0-9a-f]{32})\.[0-9\.]+\.tmp",
                RegexOptions.CultureInvariant |
                RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase);
            mApplicationSettings = null;
            if (m.Success)
            {
                string appIdValue = m.Groups["AppId"].Value;
                if (!(string.IsNullOrEmpty(appIdValue)))
                {
                    Guid? appId = null;
                    try
                    {
                        appId = new Guid(appIdValue);
                    }
                    catch (FormatException) { }
                    catch (OverflowException) { }
                    if (appId != null)
                    {
                        mApplicationSettings = new ApplicationSettings(appId.Value);
                    }
                }
            }
            if (mApplicationSettings == null)
            {
                mApplicationSettings = ApplicationSettings.Default;
            }
        }

        /// <summary>
        /// Requires exactly expectedCount arguments with no null or empty entry, so missing values
        /// must be padded with placeholders such as "?" or "NULL" before this call.
        /// </summary>
        private static void ensureArgs(string[] args, int expectedCount)
        {
            if (args.Length != expectedCount)
            {
                throw new InvalidOperationException(Resources.Error_InvalidParameters);
            }

            foreach (string arg in args)
            {
                if (string.IsNullOrEmpty(arg))
                {
                    throw new InvalidOperationException(Resources.Error_InvalidParameters);
                }
            }
        }

        /// <summary>
        /// Reads the first UpdateExecutable element of the update.xml beside this executable, after
        /// its hash check. It yields an optional logo decoded from Base64, the title chosen by
        /// pickTranslation and the update type ("limited" or "trial", matched case-sensitively,
        /// else Full). When a custom UI file is named, its dependency names are gathered and the
        /// files are unpacked if missing, then the assembly is loaded.
        /// </summary>
        private static void readUpdateUISettings(out Image image, out string titleText,
            out UpdateType updateType)
        {
            image = null;
            titleText = null;

            using (FileStream fs = File.Open(Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                @"update.xml"), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (!(checkHash(fs, mUpdateXmlHash)))
                {
                    throw new InvalidOperationException(Resources.Error_InvalidPackage);
                }

                updateType = UpdateType.Full;

                using (XmlReader xr = XmlReader.Create(fs))
                {
                    if (xr.ReadToFollowing(@"UpdateExecutable"))
                    {
                        string imageData = xr.GetAttribute(@"logoImage");
                        if (!string.IsNullOrEmpty(imageData))
                        {
                            // The stream stays open for the lifetime of the image, as GDI+ requires.
                            image = Image.FromStream(new MemoryStream(
                                Convert.FromBase64String(imageData)));
                        }

                        string defaultTitleText = xr.GetAttribute(@"titleText");

                        string updateTypeString = xr.GetAttribute(@"type");
                        if (string.Compare(@"limited", updateTypeString, StringComparison.Ordinal) == 0)
                        {
                            updateType = UpdateType.Limited;
                        }
                        else if (string.Compare(@"trial", updateTypeString, StringComparison.Ordinal) == 0)
                        {
                            updateType = UpdateType.Trial;
                        }

                        string customUIAssemblyFileName = xr.GetAttribute(@"customUpdateUIFilename");
                        // Dependency names are collected before the custom UI is extracted, so
                        // extractCustomUI can unpack them in the same pass.
                        if (!(string.IsNullOrEmpty(customUIAssemblyFileName)))
                        {
                            if (xr.ReadToDescendant(@"CustomUIDependencies") &&
                                xr.ReadToDescendant(@"File"))
                            {
                                do
                                {
                                    mExtractedUIDependencies.Add(xr.GetAttribute(@"name"));
                                }
                                while (xr.ReadToNextSibling(@"File"));
                            }

                            String customUILocation = Path.Combine(Path.GetDirectoryName(
                                Assembly.GetExecutingAssembly().Location),
                                customUIAssemblyFileName);
                            // An existing file is reused without extraction. The load failures
                            // caught below leave mUpdateUIAssembly null, so createUpdateUI falls
                            // back to a built-in window.
                            if (!(File.Exists(customUILocation)))
                            {
                                extractCustomUI(customUIAssemblyFileName,
                                    mExtractedUIDependencies);
                            }

                            try
                            {
                                mUpdateUIAssembly = Assembly.LoadFrom(customUILocation);
                            }
                            catch (FileNotFoundException)
                            {
                                // Do nothing: if the file is not found, it's treated in the same
                                // manner as a file without a suitable class in it.
                            }
                            catch (FileLoadException)
                            {
                                // Do nothing: if the file is bad, it's treated in the same
                                // manner as a file without a suitable class in it.
                            }
                            catch (BadImageFormatException)
                            {
                                // Do nothing: if the file is bad, it's treated in the same
                                // manner as a file without a suitable class in it.
                            }
                            catch (System.Security.SecurityException)
                            {
                                // Do nothing: if the file is bad, it's treated in the same
                                // manner as a file without a suitable class in it.
                            }
                            catch (TypeLoadException)
                            {
                                // Do nothing: if we're encountering a type load failure,
                                // treat it like any other load failure.
                            }
                        }

                        // The culture key is case-insensitive, and only the first Item for each
                        // culture is kept; later duplicates and Items without a culture are
                        // skipped.
                        Dictionary<string, string> translatedTexts = new Dictionary<string, string>(
                            StringComparer.OrdinalIgnoreCase);
                        if (xr.ReadToFollowing(@"TranslatedTitleTexts") &&
                            xr.ReadToDescendant(@"Item"))
                        {
                            while (true)
                            {
                                string culture = xr.GetAttribute(@"culture");
                                if (!(string.IsNullOrEmpty(culture)) &&
                                    !(translatedTexts.ContainsKey(culture)))
                                {
                                    translatedTexts[culture] =
                                        xr.ReadElementContentAsString();
                                }
                                else
                                {
                                    xr.Skip();
                                }
                                // ReadElementContentAsString moves past the end tag and can land
                                // directly on the next Item. Checking the node first avoids
                                // ReadToNextSibling jumping over that Item.
                                if (xr.NodeType == XmlNodeType.Element &&
                                    xr.LocalName == @"Item")
                                {
                                    continue;
                                }
                                if (xr.ReadToNextSibling(@"Item"))
                                {
                                    continue;
                                }
                                break;
                            }
                        }

                        titleText = pickTranslation(defaultTitleText, translatedTexts);
                    }
                }
            }

            // A UI process has no engine, so the settings are logged only where one exists.
            if (mEngine != null)
            {
                using (mEngine.CreateLogSection(@"Update settings", true))
                {
                    using (mEngine.CreateLogSection(@"Update type:", false))
                    {
                        mEngine.WriteToLog(updateType.ToString());
                    }
                    using (mEngine.CreateLogSection(@"Update window title:", false))
                    {
                        mEngine.WriteToLog(titleText);
                    }
                }
            }
        }

        /// <summary>
        /// Unpacks the custom UI assembly and the named dependency files into the executable's
        /// folder, comparing full entry names without regard to case. It records the entry name of
        /// the assembly so extractPackage skips it later. Failures other than out-of-memory, stack
        /// overflow and thread abort are ignored; a missing file then fails LoadFrom and the
        /// built-in UI is used.
        /// </summary>
        private static void extractCustomUI(string customUIAssemblyFileName, List<string> dependencies)
        {
            if (string.IsNullOrEmpty(mPackageLocation))
            {
                return;
            }

            using (FileStream fs = File.Open(mPackageLocation, FileMode.Open,
                FileAccess.Read, FileShare.Read))
            {
                using (ZReader zr = new ZReader(fs))
                {
                    if (mUpdatePackageHash != null && !checkHash(fs, mUpdatePackageHash))
                    {
                        throw new InvalidOperationException(Resources.Error_InvalidPackage);
                    }
                    foreach (ZEntry ze in zr.Entries)
                    {
                        string baseName = ze.Name;

                        if (String.Compare(baseName, customUIAssemblyFileName,
                            StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                ze.ExtractToDirectory(Path.GetDirectoryName(
                                    Assembly.GetExecutingAssembly().Location));
                                mExtractedUIName = ze.Name;
                                continue;
                            }
                            catch (Exception ex)
                            {
                                if (ex is OutOfMemoryException ||
                                    ex is StackOverflowException ||
                                    ex is System.Threading.ThreadAbortException)
                                {
                                    throw;
                                }
                                continue;
                            }
                        }

                        foreach (String dependency in dependencies)
                        {
                            if (String.Compare(baseName, dependency,
                                StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                try
                                {
                                    ze.ExtractToDirectory(Path.GetDirectoryName(
                                        Assembly.GetExecutingAssembly().Location));
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    if (ex is OutOfMemoryException ||
                                        ex is StackOverflowException ||
                                        ex is System.Threading.ThreadAbortException)
                                    {
                                        throw;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads only the type attribute of update.xml, with the same hash check and the same rules
        /// as readUpdateUISettings, and logs the result when an engine exists. Main uses it in the
        /// Service and no-window paths, which never call readUpdateUISettings for this.
        /// </summary>
        private static UpdateType readUpdateType()
        {
            UpdateType updateType = UpdateType.Full;

            using (FileStream fs = File.Open(Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                @"update.xml"), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (!(checkHash(fs, mUpdateXmlHash)))
                {
                    throw new InvalidOperationException(Resources.Error_InvalidPackage);
                }

                using (XmlReader xr = XmlReader.Create(fs))
                {
                    if (xr.ReadToFollowing(@"UpdateExecutable"))
                    {
                        string updateTypeString = xr.GetAttribute(@"type");
                        if (string.Compare(@"limited", updateTypeString, StringComparison.Ordinal) == 0)
                        {
                            updateType = UpdateType.Limited;
                        }
                        else if (string.Compare(@"trial", updateTypeString, StringComparison.Ordinal) == 0)
                        {
                            updateType = UpdateType.Trial;
                        }
                    }
                }
            }

            if (mEngine != null)
            {
                using (mEngine.CreateLogSection(@"Update settings", true))
                {
                    using (mEngine.CreateLogSection(@"Update type:", false))
                    {
                        mEngine.WriteToLog(updateType.ToString());
                    }
                }
            }

            return updateType;
        }

        /// <summary>
        /// Walks from the current UI culture up through its parents, stopping before the invariant
        /// culture. Example: with UI culture fr-CA and only "fr" present, fr-CA misses and fr is
        /// returned. An empty translation wins only when the default text is empty as well.
        /// </summary>
        private static string pickTranslation(string defaultText,
            Dictionary<string, string> translatedTexts)
        {
            for (CultureInfo culture = CultureInfo.CurrentUICulture;
                culture != null && !(object.ReferenceEquals(culture, CultureInfo.InvariantCulture))
                && !(object.ReferenceEquals(culture, culture.Parent));
                culture = culture.Parent)
            {
                string translatedText;
                if (translatedTexts.TryGetValue(culture.Name, out translatedText))
                {
                    if (!(string.IsNullOrEmpty(translatedText)) ||
                        string.IsNullOrEmpty(defaultText))
                    {
                        return translatedText;
                    }
                }
            }

            return defaultText;
        }

        /// <summary>
        /// Hashes from the stream's current position to its end with SHA-1 and compares byte by
        /// byte; callers pass a freshly opened stream, so that is the whole file. A null expected
        /// hash accepts anything. The finally rewinds the stream, even on mismatch or error, so the
        /// caller can read the file from the start.
        /// </summary>
        private static bool checkHash(FileStream stream, byte[] expectedHash)
        {
            if (expectedHash == null)
            {
                return true;
            }

            try
            {
                byte[] computedHash = SHA1.Create().ComputeHash(stream);

                if (computedHash.Length != expectedHash.Length)
                {
                    return false;
                }

                for (int i = 0; i < computedHash.Length; i++)
                {
                    if (computedHash[i] != expectedHash[i])
                    {
                        return false;
                    }
                }

                return true;
            }
            finally
            {
                stream.Seek(0, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// UI side of the remoting setup. ProcessController objects are created in the Service
        /// process at its channel URL. This process serves UIController on its own channel, open to
        /// authenticated users. The UpdateContext events hooked here carry the service's calls into
        /// the local window, and shutdownUICommunications removes the ones it knows about.
        /// </summary>
        private static void setupUIOnly()
        {
            // Create the URL to connect to.
            string url = string.Format(CultureInfo.InvariantCulture,
                @"ipc://{0}", mServiceChannelName);
            RemotingConfiguration.RegisterActivatedClientType(typeof(ProcessController), url);

            // Setup the IPC channel.
            BinaryServerFormatterSinkProvider sp = new BinaryServerFormatterSinkProvider();
            sp.TypeFilterLevel = TypeFilterLevel.Full;

            Hashtable properties = new Hashtable();
            properties[@"name"] = mUIChannelName;
            properties[@"portName"] = mUIChannelName;
            properties[@"authorizedGroup"] = new SecurityIdentifier(
                 WellKnownSidType.AuthenticatedUserSid, null).Translate(
                 typeof(NTAccount)).Value;
            properties[@"impersonationLevel"] = @"None";
            // IpcChannel serves and also calls the other process (Mono loads no client channel by itself).
            ChannelServices.RegisterChannel(new IpcChannel(properties, null, sp), false);

            // Register as a service
            UpdateContext.UpdateProgressChanged +=
                new EventHandler<UpdateEngineProgressEventArgs>(
                UpdateContext_UpdateProgressChanged);
            UpdateContext.YesNoRequest +=
                new EventHandler<UpdateYesNoRequestEventArgs>(UpdateContext_YesNoRequest);
            UpdateContext.UpdateCompleted +=
                new EventHandler<WorkCompletedEventArgs>(
                UpdateContext_UpdateCompleted);
            UpdateContext.ExtractionStarted +=
                new EventHandler(UpdateContext_ExtractionStarted);
            UpdateContext.ExtractionCompleted +=
                new EventHandler<WorkCompletedEventArgs>(
                UpdateContext_ExtractionCompleted);
            RemotingConfiguration.RegisterActivatedServiceType(typeof(UIController));
        }

        /// <summary>
        /// Completes the UI side of the handshake with waitForBackgroundProcess, and only then
        /// starts the heartbeat, which needs both processes reachable.
        /// </summary>
        private static void signalUIReady()
        {
            waitForBackgroundProcess();
            mStatusMonitor = new StatusMonitor(mOperatingState);
            mStatusMonitor.OtherProcessEnded +=
                new EventHandler(mStatusMonitor_OtherProcessEnded);
            mStatusMonitor.Start();
        }

        /// <summary>
        /// Service side of the remoting setup, mirroring setupUIOnly. UIController objects are
        /// created in the UI process, and ProcessController is served here on a channel open to
        /// everyone with the Low type filter. It then blocks in waitForUI and starts the heartbeat
        /// only after the UI has answered.
        /// </summary>
        private static void setupProcessOnly()
        {
            // Listen to the service
            string url = string.Format(CultureInfo.InvariantCulture,
                @"ipc://{0}", mUIChannelName);
            RemotingConfiguration.RegisterActivatedClientType(typeof(UIController), url);

            BinaryServerFormatterSinkProvider sp = new BinaryServerFormatterSinkProvider();
            sp.TypeFilterLevel = TypeFilterLevel.Low;

            Hashtable properties = new Hashtable();
            properties[@"name"] = mServiceChannelName;
            properties[@"portName"] = mServiceChannelName;
            properties[@"authorizedGroup"] = new SecurityIdentifier(
                 WellKnownSidType.WorldSid, null).Translate(
                 typeof(NTAccount)).Value;
            properties[@"impersonationLevel"] = @"None";
            // IpcChannel serves and also calls the other process (Mono loads no client channel by itself).
            ChannelServices.RegisterChannel(new IpcChannel(properties, null, sp), false);
            UpdateContext.YesNoResponse +=
                new EventHandler<UpdateYesNoRequestEventArgs>(
                UpdateContext_YesNoResponse);
            UpdateContext.EngineCancelRequested +=
                new EventHandler(UpdateContext_EngineCancelRequested);
            UpdateContext.EnginePauseRequested +=
                new EventHandler(UpdateContext_EnginePauseRequested);
            UpdateContext.EngineUnpauseRequested +=
                new EventHandler(UpdateContext_EngineUnpauseRequested);
            UpdateContext.FormClosed +=
                new EventHandler(UpdateContext_FormClosed);

            RemotingConfiguration.RegisterActivatedServiceType(typeof(ProcessController));

            mEngine.WriteToLog(@"Service process ready; waiting for UI.");
            waitForUI();
            mEngine.WriteToLog(@"UI process connected.");

            mStatusMonitor = new StatusMonitor(mOperatingState);
            mStatusMonitor.OtherProcessEnded +=
                new EventHandler(mStatusMonitor_OtherProcessEnded);
            mStatusMonitor.Start();
        }

        /// <summary>
        /// Announces this UI process to the service until one SetUIReady call succeeds, polling
        /// every 100 ms for up to 300000 ms (five minutes) until the service reports ready. If the
        /// service became ready but no announcement got through, it retries twice a second apart
        /// and throws if both fail. It also throws when the service never becomes ready.
        /// </summary>
        private static void waitForBackgroundProcess()
        {
            bool isService = false;

            // Wait for 5 minutes max.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            int uiProcessId = Process.GetCurrentProcess().Id;

            while (!UpdateContext.ProcessIsReady && sw.ElapsedMilliseconds < 300000)
            {
                if (!isService)
                {
                    try
                    {
                        Remote.Process.SetUIReady(uiProcessId);
                        isService = true;
                    }
                    catch (System.Runtime.Remoting.RemotingException)
                    {
                        // Ignore: this is an integral part of the startup
                        // process and we will make more attempts, so we need to
                        // suppress the exception if and until SetUIReady()
                        // works.
                    }
                }
                Thread.Sleep(100);
            }

            if (UpdateContext.ProcessIsReady && !isService)
            {
                // We don't treat failures here as a fatal problem, though, since
                // hasn't been any indication of failure on any spelled-out channel.
                try
                {
                    Remote.Process.SetUIReady(uiProcessId);
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    // Try again after 1s: this may be a heavily-loaded machine.
                    Thread.Sleep(1000);
                    try
                    {
                        Remote.Process.SetUIReady(uiProcessId);
                    }
                    catch (System.Runtime.Remoting.RemotingException ex)
                    {
                        // Now we really don't know what's going on.
                        throw new InvalidOperationException(Resources
                            .Error_FailedToConnectToBackgroundProcess, ex);
                    }
                }
            }

            if (!UpdateContext.ProcessIsReady)
            {
                throw new InvalidOperationException(Resources.Error_BackgroundProcessFailedToStart);
            }
        }

        /// <summary>
        /// Mirror of waitForBackgroundProcess for the Service process: it calls SetProcessReady on
        /// the UI until one call succeeds and waits up to five minutes for the UI to report ready,
        /// with the same two-attempt retry and the same exceptions on failure.
        /// </summary>
        private static void waitForUI()
        {
            bool isService = false;

            // Wait for 5 minutes max.
            Stopwatch sw = new Stopwatch();
            sw.Start();

            while (!UpdateContext.UIIsReady && sw.ElapsedMilliseconds < 300000)
            {
                if (!isService)
                {
                    try
                    {
                        Remote.UI.SetProcessReady();
                        isService = true;
                    }
                    catch (System.Runtime.Remoting.RemotingException)
                    {
                        // Ignore: this is an integral part of the startup
                        // process and we will make more attempts, so we need to
                        // suppress the exception if and until SetUIReady()
                        // works.
                    }
                }
                Thread.Sleep(100);
            }

            if (UpdateContext.UIIsReady && !isService)
            {
                // We don't treat failures here as a fatal problem, though, since
                // hasn't been any indication of failure on any spelled-out channel.
                try
                {
                    Remote.UI.SetProcessReady();
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    // Try again after 1s: this may be a heavily-loaded machine.
                    Thread.Sleep(1000);
                    try
                    {
                        Remote.UI.SetProcessReady();
                    }
                    catch (System.Runtime.Remoting.RemotingException ex)
                    {
                        // Now we really don't know what's going on.
                        throw new InvalidOperationException(Resources
                            .Error_FailedToConnectWithUI, ex);
                    }
                }
            }

            if (!UpdateContext.UIIsReady)
            {
                throw new InvalidOperationException(Resources.Error_UIFailedToStart);
            }
        }

        /// <summary>
        /// Makes the engine act for the user who owns the given process. The process token is
        /// opened for duplication, copied at impersonation level, and wrapped in a WindowsIdentity
        /// for the engine. Both raw handles are closed in finally blocks whether or not a step
        /// throws, and a failed native call throws a Win32Exception carrying the last error.
        /// </summary>
        private static void setTargetIdentityFromUserProcessId(int userProcessId)
        {
            // Process tokens exist only on Windows; elsewhere the update runs as the current user.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }

            Process p = Process.GetProcessById(userProcessId);
            IntPtr userToken = IntPtr.Zero;
            try
            {
                if (!NativeMethods.OpenProcessToken(p.Handle,
                    0x0002 /* TOKEN_DUPLICATE */, out userToken))
                {
                    throw new Win32Exception();
                }

                IntPtr dupToken = IntPtr.Zero;
                try
                {
                    if (!NativeMethods.DuplicateToken(userToken,
                        NativeMethods.SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation,
                        ref dupToken))
                    {
                        throw new Win32Exception();
                    }

                    WindowsIdentity wi = new WindowsIdentity(dupToken);
                    mEngine.SetTargetApplicationIdentity(wi);
                    mEngine.WriteToLog(@"Set update target identity to ""{0}"".",
                        wi.Name);
                }
                finally
                {
                    if (dupToken != IntPtr.Zero)
                    {
                        NativeMethods.CloseHandle(dupToken);
                    }
                }
            }
            finally
            {
                if (userToken != IntPtr.Zero)
                {
                    NativeMethods.CloseHandle(userToken);
                }
            }
        }

        /// <summary>
        /// Final failure path for every thread; it never returns, because the finally ends with
        /// Environment.Exit. The status moves from 0 to 1 only once, then becomes 2. A call off the
        /// UI thread is re-run on it through Invoke. The failure goes to the other process with a
        /// wait for its ack, or to the local window, then to the engine log and the event log. The
        /// log is then closed, FAIL is written to the registry, and the engine is disposed.
        /// </summary>
        internal static void ProcessCrashingException(Exception ex)
        {
            Interlocked.CompareExchange(ref mExitStatus, 1, 0);

            ThreadSafeUI tsui = mUpdateUI;

            if (tsui != null && tsui.InvokeRequired)
            {
                tsui.Invoke(new Action<Exception>(ProcessCrashingException), ex);
            }
            else
            {
                try
                {
                    if (mOperatingState == OperatingState.ProcessOnly)
                    {
                        enableClose();
                        int timeout = 30000; // be paranoid: don't wait the full 30s if the other process is dead
                        try // finally wait for ack
                        {
                            try
                            {
                                UpdateContext.InitializeAcknowledgement();
                                // The UI process answers a failure report by crashing too
                                // (UpdateContext_UpdateCompleted passes e.Error on), so waiting
                                // for the ack lets it show the error before this process exits.
                                Remote.UI.ReportUpdateCompleted(false, false, ex);
                            }
                            catch (System.Runtime.Remoting.RemotingException)
                            {
                                timeout = 1; // don't expect any communication now
                            }
                            catch (Exception)
                            {
                                // Ignore: we can't report the error at this
                                // point, since we're already in it.
                            }
                        }
                        finally
                        {
                            UpdateContext.WaitForAcknowledgement(timeout);
                        }
                    }
                    else
                    {
                        // The window shows the failure only when one is displayed; with
                        // NoUpdateWindow the error reaches only the logs and the registry.
                        if (mUpdateUI != null &&
                            (mOptions & ApplyUpdateOptions.NoUpdateWindow) !=
                            ApplyUpdateOptions.NoUpdateWindow)
                        {
                            mUpdateUI.Finish(UpdateResult.Failed,
                                Resources.Error_RolledBack, ex);
                        }
                    }

                    if (mOperatingState != OperatingState.UIOnly && mEngine != null)
                    {
                        try
                        {
                            mEngine.WriteToLog("ERROR: An unexpected error occurred; the update will be aborted:\r\n{0}",
                                ex.ToString());
                        }
                        catch (Exception)
                        {
                            // Oh well.
                        }
                    }

                    // Write to the event log if possible.
                    try
                    {
                        EventLog.WriteEntry(Resources.Caption, ex.ToString(), EventLogEntryType.Error);
                    }
                    catch (Win32Exception)
                    {
                        // Ignore: the user may not have permission, so let it go.
                    }
                }
                catch (Exception)
                {
                    // Ignore.
                    // In general, this will only happen if we weren't able to
                    // catch some run-time exception.
                }
                finally
                {
                    // From here the exit code always carries the Error bit; the steps below each
                    // swallow their own errors so Environment.Exit is always reached.
                    mExitStatus = 2;

                    // FAIL is written only if the engine has not already logged a failure, so the
                    // log keeps a single final FAIL line.
                    if (mEngine != null && !mEngine.LoggedFailure)
                    {
                        try
                        {
                            mEngine.WriteToLog(@"FAIL");
                        }
                        catch (Exception)
                        {
                            // Ignore.
                        }
                    }

                    if (mEngine != null)
                    {
                        try
                        {
                            mEngine.CloseLog();
                        }
                        catch (Exception)
                        {
                            // Ignore.
                        }
                    }

                    try
                    {
                        writeLastUpdateInformation(@"FAIL", ex);
                    }
                    catch (Exception)
                    {
                        // Oh well.
                    }

                    if (mEngine != null)
                    {
                        // ...so that don't leave any hidden results around if we crash.
                        try
                        {
                            mEngine.Dispose();
                        }
                        catch (Exception)
                        {
                            // Ignore.
                        }
                    }

                    Environment.Exit(createExitCode());
                }
            }
        }

        /// <summary>
        /// Marks the run as settled and stops the shutdown handler exactly once, even when the
        /// update thread, a remoting callback and the crash path call this together.
        /// </summary>
        private static void enableClose()
        {
            mDetachOK = true;

            lock (mShutdownLock)
            {
                if (mShutdownHandler != null)
                {
                    mShutdownHandler.Stop();
                    mShutdownHandler = null;
                }
            }
        }

        /// <summary>
        /// Owns a hidden window on its own STA thread that refuses session-end requests while the
        /// update runs.
        /// </summary>
        private class ShutdownHandler
        {
            private ShutdownHandlerWindow mWindow;

            public ShutdownHandler()
            {
            }

            /// <summary>
            /// Starts the window thread and waits until the window handle exists. The shutdown
            /// block reason is registered by then, or found unsupported, because OnHandleCreated
            /// sets the event in a finally. A missing title falls back to the program caption,
            /// since the reason is shown under the window's title.
            /// </summary>
            public void StartAsync(string titleText)
            {
                if (string.IsNullOrEmpty(titleText))
                {
                    titleText = Resources.Caption;
                }

                Thread thread = new Thread(start);
                thread.SetApartmentState(ApartmentState.STA);
                using (ManualResetEvent done = new ManualResetEvent(false))
                {
                    thread.Start(new KeyValuePair<ManualResetEvent, string>(done,
                        titleText));
                    done.WaitOne();
                }
            }

            /// <summary>
            /// Called by enableClose; the lock on this instance keeps a second caller from
            /// finishing the window twice.
            /// </summary>
            public void Stop()
            {
                lock (this)
                {
                    if (mWindow != null)
                    {
                        mWindow.Finish();
                        mWindow = null;
                    }
                }
            }

            /// <summary>
            /// mWindow is assigned before Application.Run creates the handle, so when StartAsync
            /// returns, Stop always sees the window.
            /// </summary>
            private void start(object value)
            {
                KeyValuePair<ManualResetEvent, string> kvp =
                    (KeyValuePair<ManualResetEvent, string>)value;
                mWindow = new ShutdownHandlerWindow(kvp.Key, kvp.Value);

                Application.Run(mWindow);
            }

            /// <summary>
            /// A 1×1, borderless, minimized window kept off the taskbar. It exists only to receive
            /// session-end messages and to carry the shutdown block reason.
            /// </summary>
            private class ShutdownHandlerWindow : Form
            {
                private bool mFinished;
                private bool mStarted;
                private ManualResetEvent mResetEvent;

                public ShutdownHandlerWindow(ManualResetEvent resetEvent,
                    string titleText)
                {
                    mResetEvent = resetEvent;
                    this.FormBorderStyle = FormBorderStyle.None;
                    this.Text = titleText;
                    this.Icon = Resources.LannoRexUpdateIcon;
                    this.MinimizeBox = this.MaximizeBox = this.ControlBox = false;
                    this.ShowInTaskbar = false;
                    this.MinimumSize = new Size(1, 1);
                    this.Size = new Size(1, 1);
                    this.Visible = false;
                    this.CreateParams.Style = 0x20000000;
                    this.WindowState = FormWindowState.Minimized;
                }

                protected override void OnHandleCreated(EventArgs e)
                {
                    try
                    {
                        base.OnHandleCreated(e);
                        NativeMethods.ShutdownBlockReasonCreate(this.Handle,
                            Resources.ShutdownBlock_Reason);
                    }
                    catch (EntryPointNotFoundException)
                    {
                        // Older operating systems don't have this method.
                    }
                    finally
                    {
                        mResetEvent.Set();
                    }
                }

                /// <summary>
                /// Application.Run shows its main form once; letting that first request through
                /// creates the handle. Every call then hides the window, so it never appears.
                /// </summary>
                protected override void SetVisibleCore(bool value)
                {
                    if (!mStarted && value)
                    {
                        base.SetVisibleCore(true);
                        mStarted = true;
                    }
                    base.SetVisibleCore(false);
                }

                /// <summary>
                /// Ends the window from any thread. Off its thread, it re-runs itself there through
                /// Invoke. If that fails because the message loop already ended, the same cleanup
                /// runs here with each step's failure ignored. Setting mFinished first is what lets
                /// OnClosing accept the Close that ends Application.Run and the thread.
                /// </summary>
                public void Finish()
                {
                    if (this.InvokeRequired)
                    {
                        try
                        {
                            this.Invoke(new ThreadStart(Finish));
                        }
                        catch (InvalidOperationException)
                        {
                            // The form has already ended and the window cleanup
                            // code is running (or done).

                            mFinished = true;
                            try
                            {
                                NativeMethods.ShutdownBlockReasonDestroy(this.Handle);
                            }
                            catch (EntryPointNotFoundException)
                            {
                                // Older operating systems don't have this method.
                            }
                            catch (InvalidOperationException)
                            {
                                // Window is already closed.
                            }
                            try
                            {
                                this.Close();
                            }
                            catch (InvalidOperationException)
                            {
                                // Window is already closed.
                            }
                        }
                    }
                    else
                    {
                        // Normal case.
                        mFinished = true;
                        try
                        {
                            NativeMethods.ShutdownBlockReasonDestroy(this.Handle);
                        }
                        catch (EntryPointNotFoundException)
                        {
                            // Older operating systems don't have this method.
                        }
                        this.Close();
                    }
                }

                /// <summary>
                /// Every close not started by Finish is cancelled, so the window, and with it the
                /// shutdown block, survives user and system attempts to close it.
                /// </summary>
                protected override void OnClosing(CancelEventArgs e)
                {
                    base.OnClosing(e);
                    e.Cancel = !(mFinished);
                }

                /// <summary>
                /// Answering a session-end query with zero refuses the logoff or shutdown while the
                /// update runs. Every other message, including the final session-end notice, gets
                /// default handling.
                /// </summary>
                protected override void WndProc(ref Message m)
                {
                    if (m.Msg == NativeMethods.WM_QUERYENDSESSION)
                    {
                        // Veto shutdown.
                        m.Result = (IntPtr)0;
                    }
                    else if (m.Msg == NativeMethods.WM_ENDSESSION)
                    {
                        base.WndProc(ref m);
                    }
                    else
                    {
                        // Default behavior.
                        base.WndProc(ref m);
                    }
                }
            }
        }

        /// <summary>
        /// Heartbeat between the Service and UI processes on a pool thread. First each side
        /// declares its monitor ready and waits up to 30 s for the other's. Then it loops: ping,
        /// wait up to 30 s for a pong, sleep 5 s. A failed call or a missed pong raises
        /// OtherProcessEnded unless Cancel was called, and the thread ends.
        /// </summary>
        private class StatusMonitor : IDisposable
        {
            private OperatingState mOperatingState;
            /// <summary>
            /// True only while the ping loop phase runs; incoming pings are answered only in that
            /// phase.
            /// </summary>
            private bool mRunning;
            // From Start until the monitor thread ends; mRunning waits for the other monitor as well.
            private volatile bool mWatching;
            /// <summary>
            /// Handshake event in the first phase and pong event in the second; it is null between
            /// the phases and after the thread ends, which UpdateContext_Pong checks.
            /// </summary>
            private ManualResetEvent mResetEvent;
            private volatile bool mCancelled;
            /// <summary>
            /// Pongs owed to the other side while not running; processQueue sends them once the
            /// loop phase starts.
            /// </summary>
            private int mQueuedPongCount;

            public StatusMonitor(OperatingState operatingState)
            {
                mOperatingState = operatingState;
            }

            /// <summary>
            /// Reports mWatching, not mRunning, so performUpdate's wait loop in the Service process
            /// ends only when the monitor thread has finished.
            /// </summary>
            public bool IsRunning
            {
                get
                {
                    return mWatching;
                }
            }

            /// <summary>
            /// mWatching is set before queuing so IsRunning is already true when Start returns, and
            /// a caller cannot see false before the thread begins.
            /// </summary>
            public void Start()
            {
                mWatching = true;
                ThreadPool.QueueUserWorkItem(monitorThread);
            }

            /// <summary>
            /// Only raises a flag. The loop sees it after its current wait and pause, up to about
            /// 35 s later, but OnOtherProcessEnded ignores events at once.
            /// </summary>
            public void Cancel()
            {
                mCancelled = true;
            }

            /// <summary>
            /// Both handshake branches hook the other side's ready event only after telling it this
            /// monitor is ready; a timeout or remoting failure ends the monitor through
            /// OnOtherProcessEnded.
            /// </summary>
            private void monitorThread(object state)
            {
                updateThreadCultures();

                try
                {
                    UpdateContext.Ping += this.UpdateContext_Ping;
                    UpdateContext.Pong += this.UpdateContext_Pong;
                    try
                    {
                        mResetEvent = new ManualResetEvent(false);
                        if (mOperatingState == OperatingState.UIOnly)
                        {
                            try
                            {
                                Remote.Process.SetUIMonitorReady();
                            }
                            catch (System.Runtime.Remoting.RemotingException)
                            {
                                OnOtherProcessEnded(EventArgs.Empty);
                                return;
                            }
                            try
                            {
                                UpdateContext.ProcessMonitorReady += this.UpdateContext_OtherMonitorReady;
                                // 30s to give the service time to start up in
                                // case of elevation, 
                                if (!(mResetEvent.WaitOne(30000, false)))
                                {
                                    OnOtherProcessEnded(EventArgs.Empty);
                                    return;
                                }
                            }
                            finally
                            {
                                UpdateContext.ProcessMonitorReady -= UpdateContext_OtherMonitorReady;
                            }
                        }
                        else if (mOperatingState == OperatingState.ProcessOnly)
                        {
                            try
                            {
                                Remote.UI.SetProcessMonitorReady();
                            }
                            catch (System.Runtime.Remoting.RemotingException)
                            {
                                OnOtherProcessEnded(EventArgs.Empty);
                                return;
                            }
                            try
                            {
                                UpdateContext.UIMonitorReady += this.UpdateContext_OtherMonitorReady;
                                // 30s for any inline UAC processing, better
                                // safe than sorry
                                if (!(mResetEvent.WaitOne(30000, false)))
                                {
                                    OnOtherProcessEnded(EventArgs.Empty);
                                    return;
                                }
                            }
                            finally
                            {
                                UpdateContext.UIMonitorReady -= UpdateContext_OtherMonitorReady;
                            }
                        }
                    }
                    finally
                    {
                        mResetEvent.Close();
                        mResetEvent = null;
                    }

                    // From here pings are answered. The pauses around processQueue give the other
                    // side time to reach its own loop before the first pong and ping.
                    mRunning = true;

                    Thread.Sleep(100);
                    processQueue();
                    Thread.Sleep(100);

                    try
                    {
                        mResetEvent = new ManualResetEvent(false);
                        while (!(mCancelled))
                        {
                            try
                            {
                                // Reset before each ping so a pong from an earlier round cannot
                                // satisfy this wait.
                                mResetEvent.Reset();
                                ping();
                            }
                            catch (System.Runtime.Remoting.RemotingException)
                            {
                                OnOtherProcessEnded(EventArgs.Empty);
                                return;
                            }

                            // A pong within 30 s means the other process is alive; the 5 s pause
                            // then sets the heartbeat rate.
                            if (mResetEvent.WaitOne(30000, false))
                            {
                                Thread.Sleep(5000);
                            }
                            else
                            {
                                OnOtherProcessEnded(EventArgs.Empty);
                                return;
                            }
                        }
                    }
                    finally
                    {
                        mResetEvent.Close();
                        mResetEvent = null;
                    }
                }
                finally
                {
                    // Both flags drop on every exit path, including early returns, so IsRunning
                    // turns false and waiters stop. The static handlers are removed so a finished
                    // monitor stops answering pings.
                    mRunning = false;
                    mWatching = false;
                    UpdateContext.Ping -= this.UpdateContext_Ping;
                    UpdateContext.Pong -= this.UpdateContext_Pong;
                }
            }

            /// <summary>
            /// Releases the handshake wait when the other process reports its monitor ready.
            /// </summary>
            private void UpdateContext_OtherMonitorReady(object sender, EventArgs e)
            {
                mResetEvent.Set();
            }

            /// <summary>
            /// Sends any pongs counted before the loop phase began; it runs just after mRunning
            /// became true.
            /// </summary>
            private void processQueue()
            {
                while (mQueuedPongCount > 0)
                {
                    pong();
                    mQueuedPongCount--;
                }
            }

            /// <summary>
            /// Sends one ping to the other process; a RemotingException from the proxy reaches the
            /// loop, which treats it as the other process ending.
            /// </summary>
            private void ping()
            {
                if (mOperatingState == OperatingState.UIOnly)
                {
                    Remote.Process.Ping();
                }
                else
                {
                    Remote.UI.Ping();
                }
            }

            /// <summary>
            /// Answers at once while running; otherwise it only increments the count for
            /// processQueue.
            /// </summary>
            private void pong()
            {
                if (!(mRunning))
                {
                    mQueuedPongCount++;
                }
                else
                {
                    if (mOperatingState == OperatingState.UIOnly)
                    {
                        Remote.Process.Pong();
                    }
                    else
                    {
                        Remote.UI.Pong();
                    }
                }
            }

            /// <summary>
            /// Answers the other side's ping only in the loop phase; a failed reply is treated as
            /// the other process ending.
            /// </summary>
            private void UpdateContext_Ping(object sender, EventArgs e)
            {
                if (mRunning)
                {
                    try
                    {
                        pong();
                    }
                    catch (System.Runtime.Remoting.RemotingException)
                    {
                        OnOtherProcessEnded(EventArgs.Empty);
                    }
                }
            }

            /// <summary>
            /// The event is copied to a local because the monitor thread can close it and null the
            /// field at any moment. A pong outside a wait, or after the close, is ignored.
            /// </summary>
            private void UpdateContext_Pong(object sender, EventArgs e)
            {
                ManualResetEvent temp = mResetEvent;
                if (temp != null)
                {
                    try
                    {
                        temp.Set();
                    }
                    catch (ObjectDisposedException)
                    {
                        // Ignore: if it's closed, it's as open as we can get it.
                    }
                }
            }

            internal event EventHandler OtherProcessEnded;

            /// <summary>
            /// Suppressed after Cancel, so a monitor stopped on purpose never reports the other
            /// process as gone. The handler is copied to a local before the null check so a
            /// concurrent unsubscribe cannot null it in between.
            /// </summary>
            private void OnOtherProcessEnded(EventArgs e)
            {
                if (mCancelled)
                {
                    return;
                }

                EventHandler ev = OtherProcessEnded;
                
                if (ev != null)
                {
                    ev(this, e);
                }
            }

            /// <summary>
            /// Cancels, then closes whichever event the monitor thread currently holds.
            /// </summary>
            public void Dispose()
            {
                Cancel();
                if (mResetEvent != null)
                {
                    mResetEvent.Close();
                }
            }
        }

        /// <summary>
        /// Message-loop context with no main form. Application.Run in Main ends only when the UI
        /// raises Closed, whatever kind of window IUpdateUI wraps.
        /// </summary>
        private class UIApplicationContext : ApplicationContext
        {
            private IUpdateUI mUI;

            public UIApplicationContext(IUpdateUI ui, bool startAfterShowing,
                UpdateUIContext context)
            {
                mUI = ui;
                mUI.Closed += new EventHandler(mUI_Closed);
                // The UI is opened before the update is queued, so the first progress report
                // always finds an open window. Engine modes pass true; the UI-only mode passes
                // false.
                mUI.Open(context);

                if (startAfterShowing)
                {
                    StartUpdate();
                }
            }

            /// <summary>
            /// Unhooks itself so a second Closed cannot reach a context whose loop has ended, then
            /// ends the message loop started by Application.Run.
            /// </summary>
            private void mUI_Closed(object sender, EventArgs e)
            {
                mUI.Closed -= new EventHandler(mUI_Closed);
                ExitThread();
            }
        }

        /// <summary>
        /// UI-mode receiver for progress sent by the Service process; it reuses the local display
        /// logic.
        /// </summary>
        private static void UpdateContext_UpdateProgressChanged(object sender,
            UpdateEngineProgressEventArgs e)
        {
            showUIProgress(e);
        }

        /// <summary>
        /// UI-mode side of a question from the Service process. The user's answer goes back through
        /// RespondYesNo and lands in UpdateContext_YesNoResponse there. An answer that is neither
        /// Yes nor No, or no window, sends e.Response back as received.
        /// </summary>
        private static void UpdateContext_YesNoRequest(object sender, UpdateYesNoRequestEventArgs e)
        {
            IUpdateUI ui = mUpdateUI;
            if (ui != null)
            {
                YesNoResponse response = ui.ShowYesNoPrompt(e.Message);
                if (response == YesNoResponse.Yes)
                {
                    e.Response = true;
                }
                else if (response == YesNoResponse.No)
                {
                    e.Response = false;
                }
            }

            try
            {
                // Allow the other process to react.
                Remote.Process.RespondYesNo(e);
            }
            catch (System.Runtime.Remoting.RemotingException)
            {
                // Oh well.
            }
        }

        /// <summary>
        /// UI-mode receiver for the service's final result. It lifts the shutdown block and sends
        /// the acknowledgement the service waits on before anything else, so the service is not
        /// held up by the window. An error then goes through ProcessCrashingException, and a cancel
        /// or success is shown, with AutoClose closing the window. With NoUpdateWindow, the event
        /// releases Main's wait.
        /// </summary>
        private static void UpdateContext_UpdateCompleted(object sender, WorkCompletedEventArgs e)
        {
            enableClose();

            // Allow the other process to react.
            try
            {
                Remote.Process.Acknowledge();
            }
            catch (System.Runtime.Remoting.RemotingException)
            {
                // Oh well.
            }

            if (e.Error != null)
            {
                ProcessCrashingException(e.Error);
            }
            else if (e.Cancelled)
            {
                IUpdateUI ui = mUpdateUI;
                if (ui != null)
                {
                    ui.Finish(UpdateResult.Cancelled,
                        Resources.UpdateCancelled_Detail, null);
                    if ((mOptions & ApplyUpdateOptions.AutoClose) ==
                        ApplyUpdateOptions.AutoClose)
                    {
                        ui.Close();
                    }
                }
            }
            else
            {
                mSuppressRestart = e.SuppressRestart;

                IUpdateUI ui = mUpdateUI;
                if (ui != null)
                {
                    ui.Finish(UpdateResult.Success,
                        Resources.UpdateComplete_Detail, null);
                    if ((mOptions & ApplyUpdateOptions.AutoClose) ==
                        ApplyUpdateOptions.AutoClose)
                    {
                        ui.Close();
                    }
                }
            }

            if ((mOptions & ApplyUpdateOptions.NoUpdateWindow) ==
                ApplyUpdateOptions.NoUpdateWindow)
            {
                if (mEngine != null)
                {
                    mEngine.Dispose();
                }

                mEmptyUIResetEvent.Set();
            }
        }

        private static void UpdateContext_ExtractionStarted(object sender, EventArgs e)
        {
            IUpdateUI ui = mUpdateUI;
            if (ui != null)
            {
                ui.Update(UpdateUIState.NotStarted,
                    UpdateState.None, Resources.Extracting, 0, 0);
            }
        }

        /// <summary>
        /// Only failed or cancelled extractions need handling here; after a normal extraction the
        /// service carries on and progress reports follow. The acknowledgement comes first so the
        /// service's wait in extractPackage ends promptly.
        /// </summary>
        private static void UpdateContext_ExtractionCompleted(object sender, WorkCompletedEventArgs e)
        {
            if (e.Error != null || e.Cancelled)
            {
                enableClose();

                // Allow the other process to react.
                try
                {
                    Remote.Process.Acknowledge();
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    // Oh well.
                }

                if (e.Error != null)
                {
                    ProcessCrashingException(e.Error);
                }
                else
                {
                    IUpdateUI ui = mUpdateUI;
                    if (ui != null)
                    {
                        ui.Finish(UpdateResult.Cancelled, Resources.UpdateCancelled_Detail, null);
                        if ((mOptions & ApplyUpdateOptions.AutoClose) ==
                            ApplyUpdateOptions.AutoClose)
                        {
                            ui.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Service-side receiver of the UI's answer: true becomes 1, false 2 and null 0. The answer
        /// is stored before the polling flag is set.
        /// </summary>
        private static void UpdateContext_YesNoResponse(object sender, UpdateYesNoRequestEventArgs e)
        {
            mReceivedYesNoResponse = true;
            if (e.Response == true)
            {
                mYesNoResponse = 1;
            }
            else if (e.Response == false)
            {
                mYesNoResponse = 2;
            }
            else
            {
                mYesNoResponse = 0;
            }
        }

        /// <summary>
        /// Service-side cancel from the UI. mCancel stops extractPackage between entries, while
        /// CancelUpdate stops the engine if it is already running.
        /// </summary>
        private static void UpdateContext_EngineCancelRequested(object sender, EventArgs e)
        {
            // If this is set from Cancel(), it's no big deal.
            mCancel = true;

            UpdateEngine engine = mEngine;
            if (engine != null)
            {
                engine.CancelUpdate();
            }
        }

        /// <summary>
        /// Service-side pause and resume requests from the UI; they are ignored until an engine
        /// exists.
        /// </summary>
        private static void UpdateContext_EnginePauseRequested(object sender, EventArgs e)
        {
            UpdateEngine engine = mEngine;
            if (engine != null)
            {
                engine.Paused = true;
            }
        }

        private static void UpdateContext_EngineUnpauseRequested(object sender, EventArgs e)
        {
            UpdateEngine engine = mEngine;
            if (engine != null)
            {
                engine.Paused = false;
            }
        }

        /// <summary>
        /// Ends the Service process's wait in performUpdate after the UI window closes.
        /// </summary>
        private static void UpdateContext_FormClosed(object sender, EventArgs e)
        {
            mFormClosed = true;
        }

        /// <summary>
        /// Raised by the heartbeat when the other process stops answering; ignored once the run is
        /// settled. The Service process cancels its engine, or fails if it has none. The UI process
        /// fails with a message that the background process exited abnormally.
        /// </summary>
        private static void mStatusMonitor_OtherProcessEnded(object sender, EventArgs e)
        {
            if (!(mDetachOK))
            {
                if (mOperatingState == OperatingState.ProcessOnly)
                {
                    UpdateEngine engine = mEngine;
                    if (engine != null)
                    {
                        engine.CancelUpdate();
                    }
                    else
                    {
                        ProcessCrashingException(new InvalidOperationException(
                            Resources.UIExitedAbnormally));
                    }
                }
                else
                {
                    ProcessCrashingException(new InvalidOperationException(
                        Resources.ProcessExitedAbnormally));
                }
            }
        }

        /// <summary>
        /// Pause and Unpause change the local engine in Normal mode; in every other mode the
        /// request goes to the other process's ProcessController, and a failed call is ignored.
        /// </summary>
        internal static void Pause()
        {
            if (mOperatingState == OperatingState.Normal)
            {
                mEngine.Paused = true;
            }
            else
            {
                try
                {
                    Remote.Process.Pause();
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    // Oh well.
                }
            }
        }

        internal static void Unpause()
        {
            if (mOperatingState == OperatingState.Normal)
            {
                mEngine.Paused = false;
            }
            else
            {
                try
                {
                    Remote.Process.Unpause();
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    // Oh well.
                }
            }
        }

        /// <summary>
        /// A UI process forwards the cancel to the service. Every other mode sets mCancel, which
        /// stops extraction, and cancels its own engine.
        /// </summary>
        internal static void Cancel()
        {
            if (mOperatingState == OperatingState.UIOnly)
            {
                try
                {
                    Remote.Process.CancelUpdate();
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    // Oh well.
                }
            }
            else
            {
                mCancel = true;
                mEngine.CancelUpdate();
            }
        }

        /// <summary>
        /// Engine and window modes return UIExitCodes flags: Error when a failure occurred and
        /// SuppressRestart when restart was suppressed. Example: a failed run that also suppressed
        /// restart returns both bits combined. The Service process always returns 0.
        /// </summary>
        private static int createExitCode()
        {
            if (mOperatingState == OperatingState.Normal ||
                mOperatingState == OperatingState.UIOnly ||
                mOperatingState == OperatingState.Uac)
            {
                UIExitCodes uiExitCode = UIExitCodes.None;
                if (mExitStatus != 0)
                    uiExitCode |= UIExitCodes.Error;
                if (mSuppressRestart)
                    uiExitCode |= UIExitCodes.SuppressRestart;

                return (int)uiExitCode;
            }
            else
            {
                return 0;
            }
        }
    }
}
