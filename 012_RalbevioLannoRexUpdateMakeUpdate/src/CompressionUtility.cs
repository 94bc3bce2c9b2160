/*
 * Zips every file under a folder, recursing into subfolders, into a temporary file, copies that
 * file to the output path and then deletes it. The full file list and total byte count are
 * gathered before writing starts, so progress can be reported against the overall total. Each
 * archive entry is named relative to the folder, and compression can be forced for all files or
 * for chosen relative names. The cancel callback runs between steps and, since it returns nothing,
 * can stop the work only by throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Zip = Ralbevio.LannoRex.Update.Engine.UI.Zip;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    internal static class CompressionUtility
    {
        /// <summary>
        /// The output file is checked before any work starts, and the final copy applies the same
        /// overwrite rule.
        /// </summary>
        public static FileInfo CompressFolder(string path, string outputFileName, bool overwrite, Zip.ZProgressCallback progressCallback, ThreadStart cancelCheckCallback, bool forceCompressAll, params string[] forceCompressedFileNames)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            if (path.Length == 0)
                throw new ArgumentException(Properties.Resources.PathIsEmpty, "path");

            DirectoryInfo folderInfo = new DirectoryInfo(path);
            if (!folderInfo.Exists)
                throw new DirectoryNotFoundException(Properties.Resources.PathDoesNotExist);

            FileInfo outputFileInfo = new FileInfo(outputFileName);
            if (outputFileInfo.Exists && !overwrite)
                throw new InvalidOperationException(Properties.Resources.OutputFileExists);

            if (cancelCheckCallback != null)
                cancelCheckCallback();

            // GetTempFileName creates an empty file on disk. The finally block deletes it whether
            // compression finishes, fails or is cancelled.
            FileInfo tempFile = new FileInfo(Path.GetTempFileName());
            try
            {
                List<string> fileNames = new List<string>();
                long totalSize = 0;
                addFileNamesRecursive(folderInfo, fileNames, ref totalSize);

                if (cancelCheckCallback != null)
                    cancelCheckCallback();

                using (Zip.ZWriter zWriter = new Zip.ZWriter(tempFile.FullName))
                {
                    addFiles(zWriter, fileNames, folderInfo.FullName, totalSize, progressCallback, cancelCheckCallback, forceCompressAll, forceCompressedFileNames);
                }

                if (cancelCheckCallback != null)
                    cancelCheckCallback();
                // Because the archive is built in the temporary file, a failure or cancellation
                // before this copy leaves the output path untouched.
                tempFile.CopyTo(outputFileName, overwrite);
                if (cancelCheckCallback != null)
                    cancelCheckCallback();

                return new FileInfo(outputFileName);
            }
            finally
            {
                tempFile.Delete();
            }
        }

        /// <summary>
        /// Adds the files of each folder before recursing into its subfolders, depth first, and
        /// adds up their lengths into totalSize.
        /// </summary>
        private static void addFileNamesRecursive(DirectoryInfo directoryInfo, List<string> fileNames, ref long totalSize)
        {
            foreach (FileInfo fileInfo in directoryInfo.GetFiles())
            {
                fileNames.Add(fileInfo.FullName);
                totalSize += fileInfo.Length;
            }

            foreach (DirectoryInfo subDirectoryInfo in directoryInfo.GetDirectories())
            {
                addFileNamesRecursive(subDirectoryInfo, fileNames, ref totalSize);
            }
        }

        private static void addFiles(Zip.ZWriter zWriter, IEnumerable<string> fileNames, string baseDirectory, long totalSize, Zip.ZProgressCallback progressCallback, ThreadStart cancelCheckCallback, bool forceCompressAll, params string[] forceCompressedFileNames)
        {
            // Trims one trailing separator, for example "C:\data\" becomes "C:\data", so later
            // offsets point at the separator after the base path.
            if (!string.IsNullOrEmpty(baseDirectory))
            {
                if (baseDirectory[baseDirectory.Length - 1] == Path.DirectorySeparatorChar)
                    baseDirectory = baseDirectory.Substring(0, baseDirectory.Length - 1);
            }
            else
            {
                baseDirectory = null;
            }

            if (cancelCheckCallback != null)
                cancelCheckCallback();

            // Names are matched against relative entry paths, ignoring case. A name repeated in
            // forceCompressedFileNames, even with different case, makes Add throw
            // ArgumentException.
            Dictionary<string, object> forceCompressedFileNameDictionary = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (forceCompressedFileNames != null)
            {
                foreach (string fileName in forceCompressedFileNames)
                    forceCompressedFileNameDictionary.Add(fileName, null);
            }

            if (cancelCheckCallback != null)
                cancelCheckCallback();

            long fileTotalSize = 0;
            long previousFilesTotal = 0;
            // Converts per-file progress into overall progress. For example, with files of 100 and
            // 50 bytes (total 150), reaching 20 bytes of the second file reports 120 of 150.
            // fileTotalSize takes the last totalBytes the writer reported for the current file,
            // clamped to at least 0.
            Zip.ZProgressCallback progress = progressCallback == null ? null : delegate(long compressedBytes, long totalBytes)
            {
                fileTotalSize = Math.Max(0, totalBytes);
                progressCallback(previousFilesTotal + compressedBytes, totalSize);
            };

            foreach (string fileName in fileNames)
            {
                if (cancelCheckCallback != null)
                    cancelCheckCallback();

                string relativePath;
                if (baseDirectory != null)
                {
                    // For base "C:\data" and file "C:\data\sub\a.txt", the entry name is
                    // "sub\a.txt". Files outside the base are stored under their bare file name.
                    if (Path.GetDirectoryName(fileName).StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
                    {
                        if (fileName[baseDirectory.Length] == Path.DirectorySeparatorChar)
                            relativePath = fileName.Substring(baseDirectory.Length + 1);
                        else
                            relativePath = fileName.Substring(baseDirectory.Length);
                    }
                    else
                    {
                        relativePath = Path.GetFileName(fileName);
                    }
                }
                else
                {
                    relativePath = Path.GetFileName(fileName);
                }

                // Reset for each file, so a file that reports no progress adds nothing to the
                // running total.
                fileTotalSize = 0;
                zWriter.AddFile(fileName, relativePath, forceCompressAll || forceCompressedFileNameDictionary.ContainsKey(relativePath), progress, cancelCheckCallback);
                previousFilesTotal += fileTotalSize;
            }
        }
    }
}
