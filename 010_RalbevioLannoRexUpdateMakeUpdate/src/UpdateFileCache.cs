/*
 * Downloads update archives from a publish location and keeps each one, keyed by version, as a
 * locked temporary file so later requests reuse it instead of downloading again. Each download is
 * a DownloadUpdateFileTask run inside a single- or multi-task progress dialog, or handed out
 * through a loader for a caller's own background processor. A task writes the archive to a temp
 * file, checks its RSA signature over a SHA1 hash against the project's public key, and stores the
 * file in the processor's shared properties under its PropertyName, where the cache picks it up.
 * Disposing the cache closes and deletes every cached file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.MakeUpdate.Tasks;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// Caches any update files that are being downloaded from a publish location.
	/// </summary>
	internal class UpdateFileCache : IDisposable
	{
		private UpdateProject mProject;
		private PublishLocation mLocation;
		/// <summary>
		/// Filled only from task output properties, so an entry exists only for a download that
		/// finished and passed the signature check.
		/// </summary>
		private System.Collections.Generic.Dictionary<Version, LockedFile> mUpdateFiles;

		public UpdateFileCache(UpdateProject project, PublishLocation location)
		{
			mProject = project;
			mLocation = location;
			mUpdateFiles = new System.Collections.Generic.Dictionary<Version,LockedFile>();
		}

		/// <summary>
		/// Gets whether an update version file has been downloaded.
		/// </summary>
		/// <param name="updateVersion">Update version.</param>
		/// <returns>Whether the file has been downloaded.</returns>
		public bool HasFile(Version updateVersion)
		{
			return mUpdateFiles.ContainsKey(updateVersion);
		}

		/// <summary>
		/// Gets an update file loader for use with a background task processor.
		/// </summary>
		/// <param name="updateVersion">Update version.</param>
		/// <param name="signature">Signature.</param>
		/// <returns><see cref="UpdateFileCacheLoader"/>.</returns>
		public UpdateFileCacheLoader GetLoader(Version updateVersion, string signature)
		{
			// With no file index the task stores its result under the plain "File" property, which
			// the callback reads back to cache the file.
			DownloadUpdateFileTask task = new DownloadUpdateFileTask(mLocation, updateVersion, signature, null);
			return new UpdateFileCacheLoader(task, (properties) =>
			{
				mUpdateFiles.Add(updateVersion, (LockedFile)properties[task.PropertyName]);
				return;
			});
		}

		/// <summary>
		/// Gets a stream for the specified update version file, downloading the
		/// file if necessary.
		/// </summary>
		/// <param name="dialogOwner">Dialog owner.</param>
		/// <param name="updateVersion">Update version.</param>
		/// <param name="signature">Signature (for download verification).</param>
		/// <returns><see cref="Stream"/> for reading the update file.</returns>
		public Stream GetFileStream(IWin32Window dialogOwner, Version updateVersion, string signature)
		{
			LockedFile file;
			// A cached version skips the download dialog entirely.
			if (!mUpdateFiles.TryGetValue(updateVersion, out file))
			{
				DownloadUpdateFileTask task = new DownloadUpdateFileTask(mLocation, updateVersion, signature, null);
				using (SingleBackgroundTaskForm form = new SingleBackgroundTaskForm(mProject, Properties.Resources.SingleTaskForm_Title_DownloadingUpdate, true, task))
				{
					form.ShowDialog(dialogOwner);
					// When the dialog ends without completing, for example after a cancel or a
					// failed signature check, nothing is cached and the caller gets null instead
					// of a stream.
					if (form.Completed)
					{
						file = (LockedFile)form.Properties[task.PropertyName];
						mUpdateFiles.Add(updateVersion, file);
					}
					else
						return null;
				}
			}
			// Every call opens a fresh stream on the cached file, and closing it is up to the
			// caller; the file itself stays cached until the cache is disposed.
			return file.OpenReadableStream();
		}

		/// <summary>
		/// Gets multiple streams for the specified update version files, downloading the
		/// files if necessary.
		/// </summary>
		/// <param name="dialogOwner">Dialog owner.</param>
		/// <param name="updateVersions">Update versions.</param>
		/// <param name="signatures">Signatures (for download verification).</param>
		/// <returns>Set of <see cref="Stream"/> for reading the update files.</returns>
		public Stream[] GetFileStreams(IWin32Window dialogOwner, System.Collections.Generic.IList<Version> updateVersions, System.Collections.Generic.IList<string> signatures)
		{
			if (updateVersions == null)
				throw new ArgumentNullException("updateVersions");
			if (signatures == null)
				throw new ArgumentNullException("signatures");
			if (updateVersions.Count != signatures.Count)
				throw new ArgumentException("Version and signature count mismatch.");

			// Slots line up by index with updateVersions; cached versions are filled now, and
			// missing ones are filled after their downloads.
			LockedFile[] files = new LockedFile[updateVersions.Count];

			System.Collections.Generic.List<BackgroundTask> tasks = new System.Collections.Generic.List<BackgroundTask>();
			for (int i = 0; i < updateVersions.Count; i++)
			{
				LockedFile file;
				// Each missing version's task carries its index i, which names its result property
				// (index 2 gives "File2") and tells which slot to fill afterwards.
				if (!mUpdateFiles.TryGetValue(updateVersions[i], out file))
					tasks.Add(new DownloadUpdateFileTask(mLocation, updateVersions[i], signatures[i], i));
				else
					files[i] = file;
			}

			// If every version is already cached, no dialog is shown.
			if (tasks.Count > 0)
			{
				using (BackgroundTasksForm form = new BackgroundTasksForm(mProject, Properties.Resources.MultiTaskForm_Title_DownloadingUpdates, null, tasks, true))
				{
					form.ShowDialog(dialogOwner);
					foreach (DownloadUpdateFileTask task in tasks)
					{
						// A task that failed or was cancelled leaves no property, so its slot
						// stays null; files that did download are still cached even when others
						// did not.
						if (form.Properties.ContainsKey(task.PropertyName))
						{
							LockedFile file = form.Properties[task.PropertyName] as LockedFile;
							if (file != null)
							{
								files[task.FileIndex.Value] = file;
								mUpdateFiles.Add(updateVersions[task.FileIndex.Value], file);
							}
						}
					}
				}
			}

			// Any empty slot makes the whole call return null rather than a partial array.
			for (int i = 0; i < files.Length; i++)
			{
				if (files[i] == null)
					return null;
			}

			Stream[] streams = new Stream[files.Length];
			try
			{
				for (int i = 0; i < files.Length; i++)
				{
					streams[i] = files[i].OpenReadableStream();
				}
				return streams;
			}
			catch
			{
				// If opening any stream throws, the streams opened so far are closed before
				// rethrowing.
				for (int i = 0; i < streams.Length; i++)
				{
					if (streams[i] != null)
						streams[i].Close();
				}
				throw;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~UpdateFileCache()
		{
			Dispose(false);
		}

		private void Dispose(bool disposing)
		{
			// Closes and deletes every cached temp file.
			if (mUpdateFiles != null)
			{
				foreach (LockedFile file in mUpdateFiles.Values)
				{
					if (file != null)
						file.CloseAndDelete();
				}
			}
		}
		#endregion

		#region DownloadUpdateFileTask

		private class DownloadUpdateFileTask : BackgroundTask
		{
			private PublishLocation mLocation;
			private Version mVersion;
			private string mSignature;
			private string mPropertyName;
			private int? mFileIndex;

			public DownloadUpdateFileTask(PublishLocation location, Version version, string signature, int? fileIndex)
				: base(string.Format(CultureInfo.CurrentCulture, Properties.Resources.DownloadUpdateFileTask_TitleFormat, version), true)
			{
				mLocation = location;
				mVersion = version;
				mSignature = signature;
				mFileIndex = fileIndex;

				// Indexed names keep several tasks sharing one properties dictionary from
				// overwriting each other's results.
				if (!mFileIndex.HasValue)
					mPropertyName = "File";
				else
					mPropertyName = "File" + System.Xml.XmlConvert.ToString(mFileIndex.Value);
			}

			public int? FileIndex
			{
				get { return mFileIndex; }
			}

			public string PropertyName
			{
				get { return mPropertyName; }
			}

			protected override bool PerformCore(UpdateProject project, System.Collections.Generic.Dictionary<object, object> properties, IUpdateLog log)
			{
				// Reports -1 before the length is known; 0 follows only once the stream reports a
				// length.
				this.ReportProgress(-1);
				// The archive URL is the upload directory plus the version and ".zip" (version 1.2
				// gives "1.2.zip"); a LannoRex server is read with the project's application id,
				// any other location with its user name, password and keep-alive setting.
				using (Stream downloadStream = ServerLoginManager.IsLannoRexServer(mLocation.GetUploadDirectory(project), Utilities.UserPreferences.WebProxy)
					? ServerFileDownloader.GetDownloadStream(FileTransferHelper.AppendPath(mLocation.GetUploadDirectory(project), mVersion + ".zip"), project.ApplicationId, Utilities.UserPreferences.WebProxy)
					: Ralbevio.LannoRex.Update.Engine.FileDownloader.GetDownloadStream(FileTransferHelper.AppendPath(mLocation.GetUploadDirectory(project), mVersion + ".zip"),
						mLocation.GetUserName(null), mLocation.GetPassword(null), Utilities.UserPreferences.WebProxy, mLocation.UseKeepAlive))
				{
					long? totalLength;
					try
					{
						// Streams that cannot report Length throw NotSupportedException, and then
						// no percentages are reported.
						totalLength = downloadStream.Length;
						this.ReportProgress(0);
					}
					catch (NotSupportedException)
					{
						totalLength = null;
					}

					LockedFile tempFile = null;
					try
					{
						tempFile = new LockedFile(Path.GetTempFileName(), FileAccess.ReadWrite, false, true);
						using (Stream tempStream = tempFile.OpenReadWriteStream())
						{
							byte[] temp = new byte[4096];
							int read;
							long totalRead = 0;
							int lastPercent = -1;
							while ((read = downloadStream.Read(temp, 0, temp.Length)) > 0)
							{
								// Checking cancellation between 4 KB chunks lets a cancel stop a
								// long download part way.
								this.CheckCancel();
								tempStream.Write(temp, 0, read);
								if (totalLength.HasValue)
								{
									totalRead += read;

									// 2048 of 8192 bytes read gives 2048 * 100 / 8192 = 25; the
									// clamp keeps the value within 0 to 100 even if more bytes
									// arrive than Length reported.
									int percent = (int)Math.Max(0, Math.Min(100, totalRead * 100 / totalLength.Value));
									// Only reports when the whole percent rises, so small chunks
									// do not repeat the same value.
									if (percent > lastPercent)
									{
										lastPercent = percent;
										this.ReportProgress(percent);
									}
								}
							}
						}

						this.CheckCancel();

						// The signature must match the project's public key over the SHA1 hash of
						// the whole downloaded file.
						using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
						{
							rsa.FromXmlString(project.PublicKey);
							byte[] signature = Convert.FromBase64String(mSignature);
							byte[] hash;
							using (Stream tempFileStream = tempFile.OpenReadableStream())
							{
								using (SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider())
								{
									hash = sha.ComputeHash(tempFileStream);
								}
							}

							// A mismatch throws, so the property is never set and the finally
							// block deletes the temp file.
							if (!rsa.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA1"), signature))
								throw new InvalidOperationException(Properties.Resources.DownloadUpdateFileTask_Error_SignatureValidationFailed);
						}

						properties[this.PropertyName] = tempFile;
						// Clearing the local hands ownership to the properties dictionary, so the
						// finally block does not delete a file that passed.
						tempFile = null;
					}
					finally
					{
						if (tempFile != null)
							tempFile.CloseAndDelete();
					}
				}
				return true;
			}
		}

		#endregion
	}
}
