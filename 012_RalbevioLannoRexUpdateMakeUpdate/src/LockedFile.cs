/*
 * Holds an open FileStream on a file for its whole lifetime, so other processes cannot write to
 * it, or cannot open it at all unless keepAvailableForReading is set. It hands out at most one
 * stream or transaction at a time over that handle. The constructor and MakeWritable both open the
 * file through SetFileName, which falls back to a read-only handle when write access is refused.
 * Each read stream, read/write stream or transaction registers itself as the active sub-item, and
 * the other operations throw until it is released. A transaction writes into a temporary file and
 * copies it over the locked file only on Commit.
 */
using System;
using System.IO;
using System.Data;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    /// <summary>
    /// Encapsulates a file that may be locked for further access
    /// </summary>
    internal sealed class LockedFile : IDisposable
    {
        /// <summary>
        /// Set by SetFileName only after a stream has opened. MakeWritable clears it so that the
        /// same path is opened again.
        /// </summary>
        private FileInfo mFile;
        /// <summary>
        /// The single handle that holds the lock; every stream and every transaction commit reads
        /// or writes through it.
        /// </summary>
        private FileStream mStream;
        /// <summary>
        /// The one outstanding stream wrapper or transaction. While it is non-null,
        /// throwIfSubItemOpen blocks other operations, and clearSubItem resets it.
        /// </summary>
        private IDisposable mActiveSubItem;
        /// <summary>
        /// The access that was requested, which MakeWritable may widen; mIsReadOnly records whether
        /// write access was actually granted.
        /// </summary>
        private FileAccess mAccess;
        private bool mKeepAvailableForReading;
        /// <summary>
        /// True when the open handle lacks write access, either because none was requested or
        /// because a ReadWrite open fell back to Read.
        /// </summary>
        private bool mIsReadOnly;

        /// <summary>
        /// Initializes a new instance of <see cref="LockedFile" />
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="access"></param>
        /// <param name="createIfNotPresent"></param>
        /// <param name="keepAvailableForReading"></param>
        public LockedFile(string fileName, FileAccess access, bool createIfNotPresent, bool keepAvailableForReading)
        {
            // The access and share inputs must be stored before SetFileName, which reads them to
            // open the file.
            mAccess = access;
            mKeepAvailableForReading = keepAvailableForReading;
            SetFileName(fileName, createIfNotPresent);
        }

        /// <summary>
        /// Gets the name of the locked file
        /// </summary>
        public string FileName
        {
            get
            {
                return mFile.FullName;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the file is known to be read-only
        /// </summary>
        public bool IsReadOnly
        {
            get { return mIsReadOnly; }
        }

        /// <summary>
        /// Attempts to make the file writable
        /// </summary>
        /// <param name="force"></param>
        /// <returns><b>true</b> if the file was writable, otherwise <b>false</b></returns>
        public bool MakeWritable(bool force)
        {
            // Reopening replaces the handle that an outstanding stream wraps, so this is refused
            // while one exists.
            throwIfSubItemOpen();

            if (mIsReadOnly)
            {
                if (force)
                {
                    // With force, the read-only attribute is cleared first so that the
                    // write-enabled open below can succeed.
                    mFile.Attributes &= ~FileAttributes.ReadOnly;
                }
                FileAccess oldAccess = mAccess;
                mAccess |= FileAccess.Write;
                if (mStream != null)
                {
                    // The old handle is closed before reopening because its share mode does not
                    // admit another writer on the same path.
                    mStream.Close();
                }
                string name = FileName;
                FileInfo oldFile = mFile;
                // Clearing mFile makes SetFileName treat the path as new; otherwise its same-path
                // check would skip the reopen.
                mFile = null;
                try
                {
                    // If ReadWrite is refused, SetFileName quietly falls back to a read handle, so
                    // success is reported through mIsReadOnly below rather than by an exception.
                    SetFileName(name, false);
                }
                catch
                {
                    // Try to take the lock again with the previous access before rethrowing.
                    mAccess = oldAccess;
                    // Tries to take the lock back with the previous access; failures of this retry
                    // are swallowed so that the original exception is the one rethrown.
                    try
                    {
                        SetFileName(name, false);
                    }
                    catch (IOException)
                    {
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                    if (mFile == null)
                        mFile = oldFile;
                    throw;
                }
                // For example, when the attribute is read-only and force is false, the reopen
                // falls back to Read and this returns false.
                return !mIsReadOnly;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Opens the locked file as a read-only stream.
        /// </summary>
        /// <returns>A read-only <see cref="Stream" /> accessing the file.</returns>
        public Stream OpenReadableStream()
        {
            throwIfSubItemOpen();

            // Rewinds the shared handle so each new stream starts at offset 0; with canWrite
            // false, Write and SetLength on the wrapper throw NotSupportedException.
            mStream.Seek(0, SeekOrigin.Begin);
            IDisposable subItem = new
                SimpleWrapperStream(this, mStream, true, false);
            mActiveSubItem = subItem;
            return (Stream)subItem;
        }

        /// <summary>
        /// Opens the locked file as a read/write stream.
        /// </summary>
        /// <returns>A read/write <see cref="Stream" /> accessing the file.</returns>
        public Stream OpenReadWriteStream()
        {
            throwIfSubItemOpen();
            // Requires a handle opened with write access; a read-only instance throws
            // ReadOnlyException.
            throwIfReadOnly();

            mStream.Seek(0, SeekOrigin.Begin);
            IDisposable subItem = new
                SimpleWrapperStream(this, mStream, true, true);
            mActiveSubItem = subItem;
            return (Stream)subItem;
        }

        /// <summary>
        /// Begins a write transaction, obtaining a <see cref="Stream" /> that can be used to modify
        /// the data and ensure that changes are only effective when successfully committed.
        /// </summary>
        /// <returns>A <see cref="Stream" /> that can be used to modify the locked file and
        /// retains the original data until the file is committed.</returns>
        internal IFileTransaction BeginTransaction()
        {
            throwIfSubItemOpen();
            throwIfReadOnly();

            // The transaction creates its temporary file in its constructor; the locked file is
            // not touched until Commit.
            IDisposable subItem = new
                LockedFileTransaction(this);
            mActiveSubItem = subItem;
            return (IFileTransaction)subItem;
        }

        /// <summary>
        /// Opens a handle only when the path differs, compared ordinally and case-insensitively,
        /// from the current one; the same path is a no-op. createIfNotPresent selects OpenOrCreate
        /// over Open.
        /// </summary>
        internal void SetFileName(string fileName, bool createIfNotPresent)
        {
            throwIfSubItemOpen();

            FileInfo newFileInfo = new FileInfo(fileName);
            if ((mFile == null) || string.Compare(mFile.FullName, newFileInfo.FullName,
                StringComparison.OrdinalIgnoreCase) != 0)
            {
                FileMode openMode;
                if (createIfNotPresent)
                    openMode = FileMode.OpenOrCreate;
                else
                    openMode = FileMode.Open;

                FileShare shareMode;
                if (mKeepAvailableForReading)
                    shareMode = FileShare.Read;
                else
                    shareMode = FileShare.None;

                FileStream newStream;
                try
                {
                    // mIsReadOnly follows the requested access, so a FileAccess.Read request
                    // produces a read-only instance without any error.
                    newStream = File.Open(newFileInfo.FullName, openMode, mAccess, shareMode);
                    mIsReadOnly = ((mAccess & FileAccess.Write) == 0);
                }
                catch (UnauthorizedAccessException)
                {
                    // file could be read-only or administrator-only
                    if (mAccess == FileAccess.ReadWrite)
                    {
                        // try a read-only lock instead
                        newStream = File.Open(newFileInfo.FullName, openMode, FileAccess.Read, shareMode);
                        mIsReadOnly = true;
                    }
                    else
                        throw;
                }

                // The previous stream is closed only after the new one has opened, so a failed
                // open leaves the earlier lock in place.
                if (mStream != null)
                {
                    mStream.Close();
                }
                mFile = newFileInfo;
                mStream = newStream;
            }
        }

        private void throwIfSubItemOpen()
        {
            if (mActiveSubItem != null)
                throw new InvalidOperationException(Properties.Resources.InvalidOperationException_LockedFileHasOpenStream);
        }

        private void throwIfReadOnly()
        {
            if (mIsReadOnly)
                throw new ReadOnlyException();
        }

        /// <summary>
        /// Clears the slot only if the same object is still registered, so an older item that
        /// closes later cannot release a newer one.
        /// </summary>
        private void clearSubItem(IDisposable subItem)
        {
            if (object.ReferenceEquals(mActiveSubItem, subItem))
                mActiveSubItem = null;
        }

        /// <summary>
        /// Closes the locked file and attempts to delete it.
        /// </summary>
        public void CloseAndDelete()
        {
            // Close releases the handle first, since an open handle would block the delete. The
            // read-only attribute is cleared because deleting a read-only file fails. Listed
            // errors are swallowed, so the file may remain on disk.
            Close();
            try
            {
                // clear read-only attribute
                mFile.Attributes &= ~FileAttributes.ReadOnly;
                mFile.Delete();
            }
            catch (ArgumentException)
            {
                return;
            }
            catch (NotSupportedException)
            {
                return;
            }
            catch (UnauthorizedAccessException)
            {
                return;
            }
            catch (System.Security.SecurityException)
            {
                return;
            }
            catch (IOException)
            {
                return;
            }
        }

        /// <summary>
        /// Closes the file handle to this locked file.
        /// </summary>
        public void Close()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes this class.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the active sub-item before the handle; for a pending transaction this runs
        /// Rollback, discarding its temporary file.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                IDisposable subItem = mActiveSubItem;
                if (subItem != null)
                    subItem.Dispose();

                Stream stream = mStream;
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// Tracks one write transaction in mState: 0 means pending, 1 committed, and -1 rolled
        /// back.
        /// </summary>
        private class LockedFileTransaction : IFileTransaction, IDisposable
        {
            private LockedFile mOwner;
            private string mFileName;
            private FileStream mStream;
            private SimpleWrapperStream mStreamWrapper;
            private bool mKeepTempFile;
            private int mState;

            public LockedFileTransaction(LockedFile owner)
            {
                mOwner = owner;
                // GetTempFileName creates an empty file, so it is reopened with Truncate and no
                // sharing.
                mFileName = Path.GetTempFileName();
                mStream = File.Open(mFileName, FileMode.Truncate, FileAccess.ReadWrite, FileShare.None);
                // Caller writes go into this wrapper over the temporary file, never straight into
                // the locked file.
                mStreamWrapper = new SimpleWrapperStream(mOwner, mStream, true, true);
            }

            public Stream Stream
            {
                get { return mStreamWrapper; }
            }

            public void Commit()
            {
                throwIfResolved();
                commitCore();
                // The state is set only after commitCore returns.
                mState = 1;
            }

            public void Rollback()
            {
                throwIfResolved();
                rollbackCore();
                mState = -1;
            }

            private void commitCore()
            {
                try
                {
                    // Kept true during the copy so that, if the copy throws, the close in finally
                    // leaves the temporary file with the new data. It is reset only after the copy
                    // and SetLength succeed, so the file is deleted on success.
                    mKeepTempFile = true;
                    LockedFile file = mOwner;
                    file.mStream.Seek(0, SeekOrigin.Begin);
                    mStream.Seek(0, SeekOrigin.Begin);
                    // Copies in 4096-byte chunks; for example, 10000 bytes are read as 4096, 4096
                    // and 1808.
                    byte[] buffer = new byte[4096];
                    int count;
                    while ((count = mStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        file.mStream.Write(buffer, 0, count);
                    }
                    // Truncates the locked file to the new length so that, when the new data is
                    // shorter, no old bytes remain at the end.
                    file.mStream.SetLength(mStream.Length);
                    mKeepTempFile = false;
                }
                finally
                {
                    close();
                }
            }

            protected void rollbackCore()
            {
                close();
            }

            private void throwIfResolved()
            {
                if (mState == 1)
                    throw new InvalidOperationException(Properties.Resources.InvalidOperationException_LockedFileCommitted);
                else if (mState == -1)
                    throw new InvalidOperationException(Properties.Resources.InvalidOperationException_LockedFileRolledBack);
            }

            /// <summary>
            /// The wrapper and the temporary stream are closed before the delete, since their
            /// unshared handle would block it. Delete errors are ignored so cleanup does not hide
            /// an earlier exception.
            /// </summary>
            private void close()
            {
                mStreamWrapper.Close();
                mStream.Close();
                mOwner.clearSubItem(this);
                if (!mKeepTempFile)
                {
                    // suppress exceptions when cleaning up the temp file
                    try
                    {
                        File.Delete(mFileName);
                    }
                    catch (DirectoryNotFoundException)
                    { }
                    catch (IOException)
                    { }
                    catch (UnauthorizedAccessException)
                    { }
                }
            }

            /// <summary>
            /// Disposing without Commit or Rollback rolls back; once resolved, this does nothing.
            /// </summary>
            void IDisposable.Dispose()
            {
                if (mState == 0)
                {
                    this.Rollback();
                }
            }
        }

        /// <summary>
        /// A stream view over a handle it does not own. Disposing it only detaches it from its
        /// owner and never closes the base stream; the flags narrow which operations are allowed.
        /// </summary>
        private class SimpleWrapperStream : Stream
        {
            LockedFile mOwner;
            Stream mBaseStream;
            bool mCanRead;
            bool mCanWrite;

            public SimpleWrapperStream(LockedFile owner, Stream baseStream, bool canRead, bool canWrite)
            {
                mOwner = owner;
                mBaseStream = baseStream;
                mCanRead = canRead;
                mCanWrite = canWrite;
            }

            /// <summary>
            /// Readable only if both the wrapper flag and the base stream allow it.
            /// </summary>
            public override bool CanRead
            {
                get { return mCanRead && mBaseStream.CanRead; }
            }

            public override bool CanSeek
            {
                get { return mBaseStream.CanSeek; }
            }

            public override bool CanWrite
            {
                get { return mCanWrite && mBaseStream.CanWrite; }
            }

            /// <summary>
            /// When writes are disabled, Flush does nothing instead of throwing.
            /// </summary>
            public override void Flush()
            {
                if (mCanWrite)
                    mBaseStream.Flush();
            }

            public override long Length
            {
                get { throwIfDisposed(); return mBaseStream.Length; }
            }

            public override long Position
            {
                get { throwIfDisposed(); return mBaseStream.Position; }
                set { throwIfDisposed(); mBaseStream.Position = value; }
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                throwIfDisposed();
                if (!mCanRead)
                    throw new NotSupportedException();
                return mBaseStream.Read(buffer, offset, count);
            }

            public override long Seek(long offset, System.IO.SeekOrigin origin)
            {
                throwIfDisposed();
                return mBaseStream.Seek(offset, origin);
            }

            public override void SetLength(long value)
            {
                throwIfDisposed();
                if (!mCanWrite)
                    throw new NotSupportedException();
                mBaseStream.SetLength(value);
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                throwIfDisposed();
                if (!mCanWrite)
                    throw new NotSupportedException();
                mBaseStream.Write(buffer, offset, count);
            }

            /// <summary>
            /// Setting mOwner to null marks the wrapper disposed, which throwIfDisposed then
            /// enforces; a second dispose skips the owner step.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                try
                {
                    if (disposing)
                    {
                        var owner = mOwner;
                        if (owner != null)
                        {
                            owner.clearSubItem(this);
                            mOwner = null;
                        }
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }

            private void throwIfDisposed()
            {
                if (mOwner == null)
                    throw new ObjectDisposedException(this.GetType().Name);
            }
        }
    }
}
