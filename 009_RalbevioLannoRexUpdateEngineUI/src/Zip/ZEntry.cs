/*
 * One entry of a package file in a custom binary format, used in two ways. A linked entry is built
 * over the package stream and filled by Read, which parses the entry header, records where the
 * stored data starts and skips past it so the next entry can be read. GetStream and Extract then
 * read that data, checking its MD5 hash against the stored one on first use and gunzipping it
 * unless it was stored uncompressed. An unlinked entry is built from metadata and only serves
 * WriteHeader. On a linked entry, Read must run before GetStream or Extract, since the data
 * position, lengths and hash come from it.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.IO.Compression;
using Ralbevio.LannoRex.Update.Engine.UI.Properties;

namespace Ralbevio.LannoRex.Update.Engine.UI.Zip
{
    internal sealed class ZEntry
    {
        /// <summary>
        /// Byte length of an MD5 hash, which is both the stored field size and what validate's
        /// length check expects.
        /// </summary>
        private const int HashSize = 16;
        /// <summary>
        /// Name lengths in the header count UTF-8 bytes, not characters; a name of four ASCII
        /// letters and one accented Latin letter takes six bytes.
        /// </summary>
        private static Encoding mEncoding = Encoding.UTF8;

        private HashAlgorithm mHashProvider;

        private long mCompressedLength;
        private long mUncompressedLength;
        private DateTime mLastWriteTimeUtc;
        private bool mIsUncompressed;
        private ZEntryAttributes mAttributes;
        private string mName;
        private byte[] mNameBytes;
        private byte[] mHash;

        private Stream mBaseStream;
        private long mDataStartPosition;
        private bool mValidated;

        internal ZEntry(Stream input)
        {
            mHashProvider = new MD5CryptoServiceProvider();
            mBaseStream = input;
        }

        /// <summary>
        /// An entry that is not linked to a package stream, for ZWriter to write.
        /// </summary>
        internal ZEntry(string name, DateTime lastWriteTimeUtc, bool isUncompressed, ZEntryAttributes attributes)
        {
            mName = name;
            mLastWriteTimeUtc = lastWriteTimeUtc;
            mIsUncompressed = isUncompressed;
            mAttributes = attributes;
        }

        public string Name
        {
            get { return mName; }
        }

        public DateTime LastWriteTimeUtc
        {
            get { return mLastWriteTimeUtc; }
        }

        public bool IsUncompressed
        {
            get { return mIsUncompressed; }
        }

        public ZEntryAttributes Attributes
        {
            get { return mAttributes; }
        }

        internal bool IsLinked
        {
            get { return mBaseStream != null; }
        }

        /// <summary>
        /// A version 1.0 header with an empty name: 28 + 0 + 16 = 44.
        /// </summary>
        private static int MinimumHeaderLength
        {
            get { return 44; }
        }

        /// <summary>
        /// Header length as stored, counting the bytes after the leading Int32 length field. That
        /// is three Int64 values plus the name-length Int32 (28), the name bytes, the hash, the
        /// uncompressed flag and the Int32 attributes. For a five-byte name this gives 28 + 5 + 16
        /// + 1 + 4 = 54. The two variants below drop the fields older versions lack.
        /// </summary>
        private int HeaderLength
        {
            get { return 28 + NameBytes.Length + HashSize + 1 + 4; }
        }

        private int HeaderLength1_1
        {
            get { return 28 + NameBytes.Length + HashSize + 1; }
        }

        private int HeaderLength1_0
        {
            get { return 28 + NameBytes.Length + HashSize; }
        }

        private byte[] NameBytes
        {
            get
            {
                if (mNameBytes == null)
                {
                    mNameBytes = mEncoding.GetBytes(mName);
                }
                return mNameBytes;
            }
        }

        public Stream GetStream()
        {
            if (mBaseStream == null)
            {
                throw new InvalidOperationException(Resources.Zip_InvalidOperation_EntryNotInitialized);
            }

            // The segment exposes only this entry's stored bytes, from the recorded data start for
            // the compressed length.
            SegmentStream ss = new SegmentStream(mBaseStream, mDataStartPosition, mCompressedLength);

            if (!mValidated)
            {
                validate(ss);
            }

            if (IsUncompressed)
            {
                return ss;
            }

            return createDecompressionStream(ss);
        }

        /// <summary>
        /// The hash covers the stored bytes, compressed or not, and computing it consumes the
        /// segment, so it is rewound before the caller gets it. A mismatch in length or in any byte
        /// throws, and mValidated then stays false, so the next GetStream checks again.
        /// </summary>
        private void validate(SegmentStream segment)
        {
            byte[] hashComputed = mHashProvider.ComputeHash(segment);
            segment.Seek(0, SeekOrigin.Begin);

            if (hashComputed.Length != mHash.Length)
            {
                throw new InvalidOperationException(
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Zip_InvalidOperation_EntryCorrupt, Name));
            }

            for (int i = 0; i < hashComputed.Length; i++)
            {
                if (hashComputed[i] != mHash[i])
                {
                    throw new InvalidOperationException(
                        string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Zip_InvalidOperation_EntryCorrupt, Name));
                }
            }

            // Only validate it once per ZEntry instance.
            mValidated = true;
        }

        public void ExtractToDirectory(string directory)
        {
            // If mName is rooted, Path.Combine returns it unchanged, and names with .. segments
            // can point elsewhere. isInsideDirectory rejects both before any directory is created.
            string destinationFile = Path.Combine(directory, mName);
            if (!isInsideDirectory(directory, destinationFile))
            {
                throw new InvalidOperationException(Resources.Zip_InvalidEntryFormat);
            }
            string destinationDirectory = Path.GetDirectoryName(destinationFile);

            if (!Directory.Exists(destinationDirectory))
            {
                Directory.CreateDirectory(destinationDirectory);
            }

            Extract(destinationFile);
        }

        public void Extract(string fileName)
        {
            using (Stream stream = GetStream())
            {
                bool fileAlreadyExists = File.Exists(fileName);
                string tempFileName = null;
                // A separate file leaves the existing one untouched if reading or writing the
                // entry throws.
                if (fileAlreadyExists)
                {
                    // Write to a temp file first.
                    tempFileName = Path.GetTempFileName();
                }
                else
                {
                    tempFileName = fileName;
                }

                FileAttributes originalAttributes;
                FileAttributes desiredAttributes;

                using (FileStream file = File.Create(tempFileName, 4096))
                {
                    byte[] buffer = new byte[4096];
                    int n = 0;
                    // Copies in 4096-byte chunks until Read returns 0 at the end of the entry's
                    // data.
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        file.Write(buffer, 0, n);
                    }
                }

                // Timestamp and attributes go on the new file after its handle is closed. The
                // attributes only add ReadOnly or Hidden and never clear ones the file already
                // has.
                File.SetLastWriteTimeUtc(tempFileName, LastWriteTimeUtc);

                originalAttributes = File.GetAttributes(tempFileName);
                desiredAttributes = originalAttributes;
                if ((Attributes & ZEntryAttributes.ReadOnly) == ZEntryAttributes.ReadOnly)
                {
                    desiredAttributes = desiredAttributes | FileAttributes.ReadOnly;
                }
                if ((Attributes & ZEntryAttributes.Hidden) == ZEntryAttributes.Hidden)
                {
                    desiredAttributes = desiredAttributes | FileAttributes.Hidden;
                }
                if (desiredAttributes != originalAttributes)
                {
                    File.SetAttributes(tempFileName, desiredAttributes);
                }

                if (fileAlreadyExists)
                {
                    originalAttributes = File.GetAttributes(fileName);
                    desiredAttributes = originalAttributes;
                    // ReadOnly and Hidden are cleared on the existing file so that File.Copy may
                    // overwrite it.
                    desiredAttributes &= ~(FileAttributes.ReadOnly | FileAttributes.Hidden);

                    if (desiredAttributes != originalAttributes)
                    {
                        File.SetAttributes(fileName, desiredAttributes);
                    }

                    File.Copy(tempFileName, fileName, true);
                    // The temp file may have been made read-only from the entry's attributes,
                    // which would block deleting it.
                    File.SetAttributes(tempFileName, FileAttributes.Normal);
                    File.Delete(tempFileName);
                }
            }
        }

        internal void Read(ZFileHeader fileHeader)
        {
            // Expects mBaseStream to be positioned at the start of this entry's header.
            if (mBaseStream == null)
            {
                throw new InvalidOperationException(Resources.Zip_InvalidOperation_EntryUnlinked);
            }

            BinaryReader reader = new BinaryReader(mBaseStream);
            // Each length, count and timestamp read below is range-checked, and any bad value or
            // short read throws InvalidOperationException.
            int headerLength = reader.ReadInt32();

            if (headerLength < MinimumHeaderLength)
            {
                throw new InvalidOperationException(Resources.Zip_InvalidEntryFormat);
            }

            mCompressedLength = reader.ReadInt64();
            if (mCompressedLength < 0)
            {
                throw new InvalidOperationException(Resources.Zip_InvalidEntryFormat);
            }

            mUncompressedLength = reader.ReadInt64();
            if (mUncompressedLength < 0)
            {
                throw new InvalidOperationException(Resources.Zip_InvalidEntryFormat);
            }

            try
            {
                mLastWriteTimeUtc = new DateTime(reader.ReadInt64(), DateTimeKind.Utc);
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new InvalidOperationException(Resources.Zip_InvalidEntryFormat, e);
            }

            mHash = reader.ReadBytes(HashSize);
            if (mHash.Length < HashSize)
            {
                throw new InvalidOperationException(Resources.Zip_InvalidEntryFormat);
            }

            int nameBytesLength = reader.ReadInt32();
            if (nameBytesLength < 0)
            {
                throw new InvalidOperationException(Resources.Zip_InvalidEntryFormat);
            }

            mNameBytes = reader.ReadBytes(nameBytesLength);
            if (mNameBytes.Length < nameBytesLength)
            {
                throw new InvalidOperationException(Resources.Zip_InvalidEntryFormat);
            }

            mName = mEncoding.GetString(mNameBytes);

            // Which fields exist depends on the package version from the file header: 1.1 added
            // the uncompressed flag and 1.11 the attributes, and before 1.1 entries are always
            // compressed. The known header length for that version is subtracted, leaving the size
            // of any extra fields.
            if (fileHeader.Version >= 1.1F)
            {
                mIsUncompressed = reader.ReadBoolean();
                if (fileHeader.Version >= 1.11F)
                {
                    mAttributes = (ZEntryAttributes)reader.ReadInt32();
                    headerLength = headerLength - HeaderLength;
                }
                else
                {
                    headerLength = headerLength - HeaderLength1_1;
                }
            }
            else
            {
                mIsUncompressed = false;
                headerLength = headerLength - HeaderLength1_0;
            }

            if (headerLength < 0)
            {
                throw new InvalidOperationException(Resources.Zip_InvalidEntryFormat);
            }
            // A positive leftover means fields this code does not know, which are skipped. For
            // example, a stored length of 60 for a five-byte name in a 1.11 package leaves 60 - 54
            // = 6 bytes to skip.
            if (headerLength > 0)
            {
                // Read extra headers.
                mBaseStream.Seek(headerLength, SeekOrigin.Current);
            }
            // The data starts right after the header, and skipping it leaves the stream at the
            // next entry's header.
            mDataStartPosition = mBaseStream.Position;
            mBaseStream.Seek(mCompressedLength, SeekOrigin.Current);
        }

        /// <summary>
        /// Writes the version 1.11 entry header at the output's position; the stored data follows
        /// it. A null hash writes zeros, as a placeholder until the data is written.
        /// </summary>
        internal void WriteHeader(Stream output, long compressedLength, long uncompressedLength, byte[] hash)
        {
            BinaryWriter writer = new BinaryWriter(output);
            writer.Write(HeaderLength);
            writer.Write(compressedLength);
            writer.Write(uncompressedLength);
            writer.Write(mLastWriteTimeUtc.Ticks);
            // A non-null hash must be exactly 16 bytes, or the data would no longer start where
            // the written header length says.
            writer.Write(hash ?? new byte[HashSize]);
            writer.Write(NameBytes.Length);
            writer.Write(NameBytes);
            writer.Write(mIsUncompressed);
            writer.Write((int)mAttributes);
        }

        private static bool isInsideDirectory(string directory, string path)
        {
            // An empty directory means the current directory. The root gets a trailing separator
            // so that a sibling sharing its prefix, such as out2 next to out, fails the prefix
            // test. The comparison ignores case.
            string root = Path.GetFullPath(string.IsNullOrEmpty(directory) ? Directory.GetCurrentDirectory() : directory);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private static Stream createDecompressionStream(Stream baseStream)
        {
            // leaveOpen is true, so disposing the decompression stream does not dispose the
            // segment under it.
            return new GZipStream(baseStream, CompressionMode.Decompress, true);
        }
    }
}
