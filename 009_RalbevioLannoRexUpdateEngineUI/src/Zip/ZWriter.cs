using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Threading;
using Ralbevio.LannoRex.Update.Engine.UI.Properties;

namespace Ralbevio.LannoRex.Update.Engine.UI.Zip
{
    /// <summary>
    /// Reports how many bytes of the file being added have been read, out of its length.
    /// </summary>
    internal delegate void ZProgressCallback(long compressedBytes, long totalBytes);

    /// <summary>
    /// Writes a package in the format ZReader reads: the file header, then one entry per AddFile.
    /// Each entry header is written first as a placeholder and filled in once the stored length and
    /// the MD5 of the stored bytes are known; the entry count is written on Close.
    /// </summary>
    internal sealed class ZWriter : IDisposable
    {
        private FileStream mStream;
        private Dictionary<string, object> mNames = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public ZWriter(string fileName)
        {
            mStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
            new ZFileHeader().Write(mStream, 0);
        }

        /// <summary>
        /// Adds a file as an entry named entryName, GZip-compressed or stored. Entry names use
        /// '\' between folders. cancelCheckCallback is called between blocks and cancels by throwing.
        /// </summary>
        public void AddFile(string sourceFileName, string entryName, bool compress, ZProgressCallback progressCallback, ThreadStart cancelCheckCallback)
        {
            entryName = entryName.Replace('/', '\\');
            if (mNames.ContainsKey(entryName))
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.Zip_Argument_DuplicateEntry, entryName), "entryName");
            }
            mNames.Add(entryName, null);

            FileInfo source = new FileInfo(sourceFileName);
            ZEntryAttributes attributes = ZEntryAttributes.None;
            if ((source.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                attributes |= ZEntryAttributes.ReadOnly;
            }
            if ((source.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
            {
                attributes |= ZEntryAttributes.Hidden;
            }
            ZEntry entry = new ZEntry(entryName, source.LastWriteTimeUtc, !compress, attributes);

            long headerPosition = mStream.Position;
            entry.WriteHeader(mStream, 0, 0, null);
            long dataPosition = mStream.Position;

            long bytesRead = 0;
            using (FileStream input = source.OpenRead())
            {
                Stream output = compress ? new GZipStream(mStream, CompressionMode.Compress, true) : (Stream)mStream;
                try
                {
                    byte[] buffer = new byte[81920];
                    int n;
                    while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (cancelCheckCallback != null)
                        {
                            cancelCheckCallback();
                        }
                        output.Write(buffer, 0, n);
                        bytesRead += n;
                        if (progressCallback != null)
                        {
                            progressCallback(bytesRead, input.Length);
                        }
                    }
                }
                finally
                {
                    if (compress)
                    {
                        output.Close();
                    }
                }
            }

            long storedLength = mStream.Position - dataPosition;
            byte[] hash;
            using (MD5 md5 = MD5.Create())
            {
                hash = md5.ComputeHash(new SegmentStream(mStream, dataPosition, storedLength));
            }

            mStream.Seek(headerPosition, SeekOrigin.Begin);
            entry.WriteHeader(mStream, storedLength, bytesRead, hash);
            mStream.Seek(dataPosition + storedLength, SeekOrigin.Begin);
        }

        public void Close()
        {
            if (mStream != null)
            {
                mStream.Seek(0, SeekOrigin.Begin);
                new ZFileHeader().Write(mStream, mNames.Count);
                mStream.Close();
                mStream = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
