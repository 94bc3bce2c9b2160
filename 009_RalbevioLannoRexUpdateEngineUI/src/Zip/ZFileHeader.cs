/*
 * Reads and writes the header at the start of a package file: a fixed ASCII signature, a
 * compatible version and a version as Single values, a length, then the entry count. Read rejects
 * a wrong signature, a compatible version above 1.11 and a length below four, and skips any extra
 * header bytes. The Version it stores tells ZEntry.Read which entry fields exist.
 */
using System;
using System.IO;
using System.Text;
using Ralbevio.LannoRex.Update.Engine.UI.Properties;

namespace Ralbevio.LannoRex.Update.Engine.UI.Zip
{
    internal sealed class ZFileHeader
    {
        private static readonly byte[] mHeader = Encoding.ASCII.GetBytes("ralbevio.auz");
        /// <summary>
        /// Written into new files as their version. Read compares a file's compatible version with
        /// this value, so files that need a newer reader are refused.
        /// </summary>
        private const float CurrentVersion = 1.11F;
        private const float CurrentCompatibleVersion = 1.0F;

        private int mEntryCount;
        private float mVersion;
        private float mCompatibleVersion;

        internal ZFileHeader()
        {
        }

        internal int EntryCount
        {
            get { return mEntryCount; }
        }

        internal float Version
        {
            get { return mVersion; }
        }

        internal float CompatibleVersion
        {
            get { return mCompatibleVersion; }
        }

        private int Length
        {
            get { return sizeof(Int32); /* Length itself. Changing the file header definition (a later version adds something to the header) will increase the field size. */ }
        }

        internal void Read(Stream input)
        {
            BinaryReader reader = new BinaryReader(input);

            byte[] fileHeader = reader.ReadBytes(mHeader.Length);
            if (fileHeader.Length != mHeader.Length)
            {
                throw new InvalidOperationException(Resources.Zip_InvalidOperation_InvalidFileHeader);
            }

            for (int i = 0; i < fileHeader.Length; i++)
            {
                if (fileHeader[i] != mHeader[i])
                {
                    throw new InvalidOperationException(Resources.Zip_InvalidOperation_InvalidFileHeader);
                }
            }

            mCompatibleVersion = reader.ReadSingle();
            mVersion = reader.ReadSingle();

            if (CompatibleVersion > CurrentVersion)
            {
                throw new InvalidOperationException(Resources.Zip_InvalidOperation_IncompatibleVersion);
            }

            // The stored length counts the bytes that follow it, of which the entry count takes
            // the first four. For example, a stored 10 means the entry count plus 6 unknown bytes,
            // which are skipped.
            int headerLength = reader.ReadInt32(); // length of this header (to support future enhancements to this header).
            if (headerLength < Length)
            {
                throw new InvalidOperationException(Resources.Zip_InvalidOperation_InvalidHeaderFormat);
            }
            mEntryCount = reader.ReadInt32();

            headerLength -= Length;
            if (headerLength > 0)
            {
                // Read extra headers.
                input.Seek(headerLength, SeekOrigin.Current);
            }
        }

        /// <summary>
        /// Writes a current-version header with no extra header bytes at the output's position.
        /// </summary>
        internal void Write(Stream output, int entryCount)
        {
            BinaryWriter writer = new BinaryWriter(output);
            writer.Write(mHeader);
            writer.Write(CurrentCompatibleVersion);
            writer.Write(CurrentVersion);
            // Length writes 4, which covers only the entry count, so Read finds nothing extra to
            // skip.
            writer.Write(Length);
            writer.Write(entryCount);
        }
    }
}
