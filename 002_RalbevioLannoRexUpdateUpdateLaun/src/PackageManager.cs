/*
 * Opens an update package file and reads it as a ZReader archive, checks its SHA-1 hash, and
 * extracts either the UI core files, a single launcher file or every entry. The constructor opens
 * one shared read-only stream. CheckHash and GetStream go through ensureStream, which rewinds that
 * stream to the start, and GetStream creates the reader on first use. The three extract methods
 * read mReader directly, so GetStream must have run first. Every extraction first checks that each
 * entry path resolves inside the target directory.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Ralbevio.LannoRex.Update.Engine.UI.Zip;
using Ralbevio.LannoRex.Update.UpdateLauncher.Properties;
using Microsoft.Win32;

#endregion

namespace Ralbevio.LannoRex.Update.UpdateLauncher
{
    class PackageManager : IDisposable
    {
        #region Extracting the UpdateCore

        static Dictionary<string, bool> mCoreFileNameTable;
        /// <summary>
        /// Built once on first read and kept for the process. The key is a bare file name, compared
        /// case-insensitively. The value says whether the entry must sit in a subfolder (true) or
        /// at the package root (false).
        /// </summary>
        static Dictionary<string, bool> CoreFileNameTable
        {
            get
            {
                if (mCoreFileNameTable == null)
                {
                    mCoreFileNameTable = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                    mCoreFileNameTable.Add("Ralbevio.LannoRex.Update.Engine.UI.exe", false);
                    // The .config file only joins the table when one of the registry checks below
                    // finds .NET 3.5 SP1 or .NET 4. Otherwise a packaged config is not extracted.
                    if (PackageManager.isFramework35SP1Installed() || PackageManager.isFramework4Installed())
                    {
                        mCoreFileNameTable.Add("Ralbevio.LannoRex.Update.Engine.UI.exe.config", false);
                    }
                    mCoreFileNameTable.Add("Ralbevio.LannoRex.Update.Engine.dll", false);
                    mCoreFileNameTable.Add("Ralbevio.LannoRex.Update.Engine.Core.dll", false);
                    mCoreFileNameTable.Add("Ralbevio.LannoRex.Update.Engine.resources.dll", true);
                    mCoreFileNameTable.Add("Ralbevio.LannoRex.Update.Engine.UI.resources.dll", true);
                    mCoreFileNameTable.Add("System.Resources.Extensions.dll", false);
                    mCoreFileNameTable.Add("System.Memory.dll", false);
                    mCoreFileNameTable.Add("System.Runtime.CompilerServices.Unsafe.dll", false);
                }
                return mCoreFileNameTable;
            }
        }

        /// <summary>
        /// Returns true only when the v3.5 client key has Install equal to 1 and SP at least 1,
        /// both stored as integers. A missing key, a wrong value type or a registry access error
        /// all yield false.
        /// </summary>
        internal static bool isFramework35SP1Installed()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\NET Framework Setup\DotNetClient\v3.5", false))
                {
                    if (key != null)
                    {
                        object install = key.GetValue("Install");
                        if (install is int && (int)install == 1)
                        {
                            object servicePack = key.GetValue("SP");
                            if (servicePack is int && (int)servicePack >= 1)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (System.Security.SecurityException) { }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return false;
        }

        /// <summary>
        /// The Full key is tried first and the Client key second, and either one with an integer
        /// Install of 1 is enough. If the first read throws, the shared catch returns false without
        /// trying the Client key.
        /// </summary>
        internal static bool isFramework4Installed()
        {
            try
            {
                using (RegistryKey fullKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\NET Framework Setup\NDP\v4\Full", false))
                {
                    if (fullKey != null)
                    {
                        object fullInstall = fullKey.GetValue("Install");
                        if (fullInstall is int && (int)fullInstall == 1)
                        {
                            return true;
                        }
                    }
                }
                using (RegistryKey clientKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\NET Framework Setup\NDP\v4\Client", false))
                {
                    if (clientKey != null)
                    {
                        object clientInstall = clientKey.GetValue("Install");
                        if (clientInstall is int && (int)clientInstall == 1)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (System.Security.SecurityException) { }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return false;
        }

        #endregion

        #region Tracking the package stream

        /// <summary>
        /// Shared by the hash check and the archive reader. Null after Dispose, which ensureStream
        /// turns into ObjectDisposedException.
        /// </summary>
        Stream mStream;

        internal PackageManager(string packageFileName)
        {
            mStream = File.Open(packageFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        #endregion

        #region Implementing IDisposable

        /// <summary>
        /// The reader is closed before the stream it reads from. Nulling both fields makes a second
        /// Dispose do nothing.
        /// </summary>
        public void Dispose()
        {
            if (mReader != null)
            {
                mReader.Close();
                mReader = null;
            }
            if (mStream != null)
            {
                mStream.Close();
                mStream = null;
            }
        }

        #endregion

        #region Verifying the package XML file hash property

        /// <summary>
        /// ensureStream runs before the null check, so a disposed manager throws even when
        /// expectedHash is null. The hash covers the whole file from the rewound position.
        /// </summary>
        public bool CheckHash(byte[] expectedHash)
        {
            ensureStream();

            if (expectedHash == null)
            {
                return false;
            }

            byte[] hash = SHA1.Create().ComputeHash(mStream);
            if (hash.Length != expectedHash.Length)
            {
                return false;
            }
            // Compared byte by byte after the lengths match, so a 20-byte SHA-1 needs all 20 bytes
            // to be equal.
            for (int i = 0; i < hash.Length; i++)
            {
                if (hash[i] != expectedHash[i])
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Reading from the package

        ZReader mReader;

        /// <summary>
        /// Matches the full entry name, including any folder part, ignoring case. It throws instead
        /// of returning null when nothing matches.
        /// </summary>
        public Stream GetStream(string entryName)
        {
            ensureReader();
            foreach (ZEntry entry in mReader.Entries)
            {
                if (String.Compare(entryName, entry.Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return entry.GetStream();
                }
            }
            throw new InvalidOperationException(Resources.Error_UIDataNotFound_PackageDoesNotContainUpdate);
        }

        /// <summary>
        /// The header is read only once, on first creation. Later calls reuse the same reader over
        /// the same stream.
        /// </summary>
        void ensureReader()
        {
            ensureStream();
            if (mReader == null)
            {
                mReader = new ZReader(mStream);
                mReader.ReadHeader();
            }
        }

        void ensureStream()
        {
            if (mStream == null)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
            // Rewinding is needed because ComputeHash leaves the stream at its end, and the reader
            // has to start at offset zero.
            mStream.Seek(0, SeekOrigin.Begin);
        }

        #endregion

        #region Extracting from the package

        /// <summary>
        /// The target folder is emptied and recreated first. updateXmlHash stays null if the
        /// package has no root "update.xml" entry.
        /// </summary>
        public void ExtractUICore(string targetDirectory, out byte[] updateXmlHash)
        {
            if (Directory.Exists(targetDirectory))
            {
                try
                {
                    Directory.Delete(targetDirectory, true);
                }
                catch (System.UnauthorizedAccessException)
                {
                    // Falls back to a manual delete that clears read-only flags, which
                    // Directory.Delete does not do.
                    this.deleteRecursive(new DirectoryInfo(targetDirectory));                    
                }
            }
            Directory.CreateDirectory(targetDirectory);

            updateXmlHash = null;

            foreach (ZEntry entry in mReader.Entries)
            {
                string fileName = entry.Name;
                // Only the text before the first backslash is stripped.
                // "de\Ralbevio.LannoRex.Update.Engine.resources.dll" becomes the bare file name,
                // with substringStart 2.
                int substringStart = fileName.IndexOf('\\');
                if (substringStart >= 0)
                {
                    fileName = fileName.Substring(substringStart + 1);
                }

                bool isFromSubfolder;
                if (CoreFileNameTable.TryGetValue(fileName, out isFromSubfolder))
                {
                    // An entry is extracted only when its location matches the table. A root
                    // "Ralbevio.LannoRex.Update.Engine.dll" gives false == false and is extracted,
                    // while a root "Ralbevio.LannoRex.Update.Engine.resources.dll" gives false !=
                    // true and is skipped.
                    if ((substringStart >= 0) == isFromSubfolder)
                    {
                        ensureInsideDirectory(targetDirectory, entry.Name);
                        entry.ExtractToDirectory(targetDirectory);
                    }
                }
                else if (String.Compare(entry.Name, "update.xml", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    ensureInsideDirectory(targetDirectory, entry.Name);
                    // The hash comes from the entry's own stream before the file is written, so
                    // the caller can compare it with a value it expects.
                    updateXmlHash = SHA1.Create().ComputeHash(entry.GetStream());
                    entry.ExtractToDirectory(targetDirectory);
                }
            }
        }

        /// <summary>
        /// Returns the combined target path when the entry is found, or an empty string when no
        /// entry name matches. Nothing is deleted beforehand.
        /// </summary>
        public string ExtractUacLauncher(string targetDirectory, string fileName)
        {
            foreach (ZEntry entry in mReader.Entries)
            {
                if (String.Compare(entry.Name, fileName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    ensureInsideDirectory(targetDirectory, entry.Name);
                    entry.ExtractToDirectory(targetDirectory);
                    return Path.Combine(targetDirectory, fileName);
                }
            }
            return String.Empty;
        }

        public void ExtractAll(string targetDirectory)
        {
            if (Directory.Exists(targetDirectory))
            {
                try
                {
                    Directory.Delete(targetDirectory, true);
                }
                catch (System.UnauthorizedAccessException)
                {
                    this.deleteRecursive(new DirectoryInfo(targetDirectory)); 
                }
            }
            Directory.CreateDirectory(targetDirectory);
            // Every entry is validated before any of them is extracted, so one bad path stops the
            // whole extraction with nothing written.
            foreach (ZEntry entry in mReader.Entries)
            {
                ensureInsideDirectory(targetDirectory, entry.Name);
            }
            mReader.ExtractAll(targetDirectory);
        }

        private static void ensureInsideDirectory(string targetDirectory, string entryName)
        {
            string root = Path.GetFullPath(targetDirectory);
            // The trailing separator stops a sibling folder from passing the prefix test, for
            // example "C:\t2\x" against the root "C:\t".
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(root, entryName));
            // GetFullPath resolves ".." parts first, so "..\x" under "C:\t\" becomes "C:\x" and is
            // rejected. The comparison ignores case.
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("The package entry '" + entryName + "' lies outside the target directory.");
            }
        }

        /// <summary>
        /// Files are deleted before subfolders, and each folder is deleted only once it is empty.
        /// </summary>
        private void deleteRecursive(DirectoryInfo directoryInfo)
        {
            foreach (FileInfo fileInfo in directoryInfo.GetFiles())
            {
                // Clearing ReadOnly first avoids the UnauthorizedAccessException that deleting a
                // read-only file raises.
                fileInfo.Attributes &= ~FileAttributes.ReadOnly;
                fileInfo.Delete();
            }
            foreach (DirectoryInfo subDirInfo in directoryInfo.GetDirectories())
            {
                this.deleteRecursive(subDirInfo);
            }
            directoryInfo.Delete();
        }

        #endregion
    }
}
