/*
 * Builds a binary delta patch that turns a base file into a target file, then logs how the patch
 * size compares with the target. In a 32-bit process it loads mspatchc.dll from the Windows SDK
 * Bin folder, which is found through the registry and cached. It then calls CreatePatchFileEx
 * directly, and a nested handler turns native progress callbacks into log lines. In a 64-bit
 * process it runs PatchFile.exe instead and maps its exit code. Both paths return true when a
 * patch was made, false when not, and null on one specific outcome, which skips all logging.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    internal static class PatchHelper
    {
        /// <summary>
        /// Cached SDK Bin path; stays null while the registry value is missing, so the lookup is
        /// retried on every call.
        /// </summary>
        private static string mWindowsSdkBin;

        /// <summary>
        /// Set once mspatchc.dll is loaded; the module is never unloaded, so this holds for the
        /// rest of the process.
        /// </summary>
        private static bool mIsPatchDllLoaded = false;

        /// <summary>
        /// Returns null when the SDK key or its CurrentInstallFolder value is absent or the value
        /// is not a string.
        /// </summary>
        internal static string GetWindowsSdkBin()
        {
            if (mWindowsSdkBin == null)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SDKs\Windows"))
                {
                    string installFolder = key != null ? key.GetValue("CurrentInstallFolder") as string : null;
                    if (installFolder != null)
                    {
                        mWindowsSdkBin = Path.Combine(installFolder, "Bin");
                    }
                }
            }

            return mWindowsSdkBin;
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        internal static bool? CreatePatchFile(BuildContext context, string baseFileName, string targetFileName, string patchFileName, bool shortLogging)
        {
            // <summary>
            // Specifies the old file for differential update information.
            // </summary>
            NativeMethods.PATCH_OLD_FILE_INFO oldFileInfo = new NativeMethods.PATCH_OLD_FILE_INFO();
            // The marshalled size of the struct goes in its first field, as the native API
            // expects.
            oldFileInfo.SizeOfThisStruct = (uint)Marshal.SizeOf(oldFileInfo);
            oldFileInfo.OldFileName = baseFileName;
            // Zero ignore and retain ranges with null arrays make the whole old file take part in
            // the comparison.
            oldFileInfo.IgnoreRangeCount = 0;
            oldFileInfo.IgnoreRangeArray = IntPtr.Zero;
            oldFileInfo.RetainRangeCount = 0;
            oldFileInfo.RetainRangeArray = IntPtr.Zero;

            PatchProgressHandler progressHandler = new PatchProgressHandler(context.Log, !shortLogging);

            FileInfo patchFileInfo = new FileInfo(patchFileName);
            // A leftover patch file is removed first; the read-only flag is cleared because
            // deleting a read-only file fails.
            if (patchFileInfo.Exists)
            {
                patchFileInfo.Attributes &= ~FileAttributes.ReadOnly;
                patchFileInfo.Delete();
            }

            NativeMethods.PatchOptions options = NativeMethods.PatchOptions.FailIfBigger | NativeMethods.PatchOptions.FailIfSameFile | NativeMethods.PatchOptions.UseLzxA | NativeMethods.PatchOptions.UseLzxB;
            long targetSize = new FileInfo(targetFileName).Length;
            // The threshold is 8 MiB (8,388,608 bytes), so a 10,000,000-byte target adds
            // UseLzxLarge while a 5,000,000-byte one does not.
            if (targetSize > Math.Pow(2, 20) * 8)
            {
                options |= NativeMethods.PatchOptions.UseLzxLarge;
            }

            bool patchCreated = false;
            // An 8-byte pointer means a 64-bit process; only the 32-bit path loads the native DLL
            // in-process.
            if (IntPtr.Size != 8)
            {
                ensurePatchDllLoaded();

                patchCreated = NativeMethods.CreatePatchFileEx(
                  1, new NativeMethods.PATCH_OLD_FILE_INFO[] { oldFileInfo },
                  targetFileName,
                  patchFileName,
                  options,
                  IntPtr.Zero,
                  new NativeMethods.ProgressCallBack(progressHandler.HandleProgress), IntPtr.Zero);

                if (!patchCreated)
                {
                    // The error is read straight after the failed call, before any other native
                    // call can replace it.
                    uint lastError = (uint)Marshal.GetLastWin32Error();

                    if (lastError == 0xC00E3105u)
                    {
                        // The whole target is copied as the "patch", and patchCreated stays false.
                        // Since the copy is as large as the target, the logging below takes the
                        // not-created branch.
                        File.Copy(targetFileName, patchFileName, true);
                    }
                    else if (lastError == 0xC00E3103u)
                    {
                        // Returns before any size logging; the caller gets null.
                        return null;
                    }
                    else
                    {
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Resources.InvalidOperationException_PatchCreationFailed, lastError));
                    }
                }
            }
            else
            {
                // The tool is started from the folder of the executing assembly, so it is expected
                // next to this program.
                ProcessStartInfo startInfo = new ProcessStartInfo("PatchFile.exe");
                startInfo.WorkingDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                // Each path is quoted so that paths with spaces reach the tool as single
                // arguments.
                startInfo.Arguments = string.Format(CultureInfo.InvariantCulture, "\"{0}\" \"{1}\" \"{2}\"", baseFileName, targetFileName, patchFileName);
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                Process process = Process.Start(startInfo);
                // Blocks with no timeout until the tool exits.
                process.WaitForExit();
                // Exit codes map as follows: above 2 throws, 2 returns null, 0 gives true, and 1
                // or any negative code gives false.
                if (process.ExitCode > 2)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Resources.InvalidOperationException_PatchCreationFailed, process.ExitCode));
                }
                else if (process.ExitCode == 2)
                {
                    return null;
                }

                patchCreated = 0 == process.ExitCode;
            }

            // Check, whether a patch was really necessary
            long patchSize = new FileInfo(patchFileName).Length;
            // Reached for both the created and the not-created cases; the size of whatever file
            // now sits at patchFileName is compared.
            context.Log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.PatchFileActionBuilder_CreationFinished, baseFileName, targetFileName));

            // A worked example: a 2048-byte target and a 512-byte patch log 2 and 0.5 KB and a
            // compression of 0.25.
            if (patchSize < targetSize)
            {
                if (!shortLogging)
                {
                    context.Log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.PatchFileActionBuilder_TargetFileSizeFormat, targetSize / 1024f));
                    context.Log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.PatchFileActionBuilder_PatchFileSizeFormat, patchSize / 1024f));
                    if (targetSize > 0)
                    {
                        float compression = (float)patchSize / targetSize;
                        context.Log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.PatchFileActionBuilder_PatchCompressionFormat, compression));
                    }
                }
                else
                {
                    // Indent and Unindent are paired in try/finally, so the log's indent level is
                    // restored even if a write throws.
                    try
                    {
                        context.Log.Indent();
                        if (targetSize > 0)
                        {
                            float compression = (float)patchSize / targetSize;
                            context.Log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.PatchFileActionBuilder_PatchShortWithPercent, targetSize / 1024f, patchSize / 1024f, compression));
                        }
                        else
                        {
                            context.Log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.PatchFileActionBuilder_PatchShortNoPercent, targetSize / 1024f, patchSize / 1024f));
                        }
                    }
                    finally
                    {
                        context.Log.Unindent();
                    }
                }
            }
            else if (!patchCreated)
            {
                if (!shortLogging)
                {
                    context.Log.WriteLine(Resources.PatchFileActionBuilder_PatchWasLarger);
                }
                else
                {
                    try
                    {
                        context.Log.Indent();
                        context.Log.WriteLine(Resources.PatchFileActionBuilder_PatchWasLarger);
                    }
                    finally
                    {
                        context.Log.Unindent();
                    }
                }
            }

            return patchCreated;
        }

        /// <summary>
        /// Loading by full path puts the module in the process before CreatePatchFileEx is first
        /// called. It throws when the SDK Bin path is unknown or when LoadLibrary fails, and the
        /// Win32Exception carries the load error.
        /// </summary>
        private static void ensurePatchDllLoaded()
        {
            if (!mIsPatchDllLoaded)
            {
                string windowsSdkBin = GetWindowsSdkBin();
                if (string.IsNullOrEmpty(windowsSdkBin))
                {
                    throw new InvalidOperationException(Resources.InvalidOperationException_CannotFindWindowsSDKBin);
                }

                IntPtr patchDllHandle = NativeMethods.LoadLibrary(Path.Combine(windowsSdkBin, "mspatchc.dll"));
                if (patchDllHandle == IntPtr.Zero)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidOperationException_CannotLoadPatchDllFormat, windowsSdkBin), new Win32Exception());
                }

                mIsPatchDllLoaded = true;
            }
        }

        /// <summary>
        /// Tracks the highest percentage seen so each milestone line is written at most once per
        /// patch.
        /// </summary>
        private class PatchProgressHandler
        {
            private IUpdateLog mLog;
            private uint mLoggedPercent;
            private bool mReportProgress;

            public PatchProgressHandler(IUpdateLog log, bool reportProgress)
            {
                this.mLog = log;
                this.mReportProgress = reportProgress;
            }

            /// <summary>
            /// Always returns true, which lets the native operation go on. If progress jumps from
            /// 10 to 80 percent in one callback, the 25, 50 and 75 lines are all written in that
            /// call.
            /// </summary>
            public bool HandleProgress(IntPtr context, uint currentPos, uint maxPos)
            {
                if (mLog == null)
                    return true;

                uint currentPercent;
                if (maxPos > 0)
                {
                    // Widening to ulong keeps currentPos * 100 from overflowing uint. For example,
                    // 300 of 1000 gives 30, and Min caps the result at 100.
                    currentPercent = (uint)Math.Max(0, Math.Min(100, ((ulong)currentPos) * 100 / (ulong)maxPos));
                }
                else
                {
                    currentPercent = 0;
                }

                if (mReportProgress)
                {
                    if (currentPercent >= 25 && mLoggedPercent < 25)
                    {
                        mLog.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.PatchFileActionBuilder_Creating_Format, 25));
                    }
                    if (currentPercent >= 50 && mLoggedPercent < 50)
                    {
                        mLog.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.PatchFileActionBuilder_Creating_Format, 50));
                    }
                    if (currentPercent >= 75 && mLoggedPercent < 75)
                    {
                        mLog.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.PatchFileActionBuilder_Creating_Format, 75));
                    }
                }

                // Updated even when reporting is off, and kept as a maximum, so progress values
                // that move backwards never repeat a milestone.
                mLoggedPercent = Math.Max(mLoggedPercent, currentPercent);
                return true;
            }
        }
    }
}
