using System;
using System.Collections.Generic;
using System.IO;
using Ralbevio.LannoRex.Update.Engine.UI.Properties;

namespace Ralbevio.LannoRex.Update.Engine.UI.Zip
{
    /// <summary>
    /// Reads a package: the file header at the stream's position, then the entries one after
    /// another. The entries are read once and kept; each reads its data back through its own
    /// window of the stream, so they can be used in any order. A stream given by the caller is left
    /// open by Close; a file opened by name is closed.
    /// </summary>
    internal sealed class ZReader : IDisposable
    {
        private Stream mStream;
        private bool mOwnsStream;
        private List<ZEntry> mEntries;

        public ZReader(Stream input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            if (!input.CanRead || !input.CanSeek)
            {
                throw new ArgumentException(Resources.Zip_Argument_MustReadSeek, "input");
            }
            mStream = input;
        }

        public ZReader(string fileName)
            : this(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            mOwnsStream = true;
        }

        public IEnumerable<ZEntry> Entries
        {
            get
            {
                if (mEntries == null)
                {
                    ReadHeader();
                }
                return mEntries;
            }
        }

        public void ReadHeader()
        {
            if (mStream == null)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }

            ZFileHeader header = new ZFileHeader();
            header.Read(mStream);

            List<ZEntry> entries = new List<ZEntry>();
            for (int i = 0; i < header.EntryCount; i++)
            {
                ZEntry entry = new ZEntry(mStream);
                entry.Read(header);
                entries.Add(entry);
            }
            mEntries = entries;
        }

        public void ExtractAll(string directory)
        {
            foreach (ZEntry entry in Entries)
            {
                entry.ExtractToDirectory(directory);
            }
        }

        public void Close()
        {
            if (mOwnsStream && mStream != null)
            {
                mStream.Close();
            }
            mStream = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
