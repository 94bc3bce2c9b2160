/*
 * Reads an assembly's version from its file. The file is tried first with
 * AssemblyName.GetAssemblyName. On a BadImageFormatException whose HResult is 0x8013101B, it falls
 * back to an embedded helper executable. The helper is written to a temp file and run with the
 * quoted assembly path, and its standard output is parsed as a Version. Results from the helper
 * are cached by full path, case-insensitively, together with the file's last write time. A cached
 * value is reused only while that time is unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using System.Reflection;
using System.IO;
using System.Diagnostics;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal static class AssemblyVersionFinder
	{
		private struct CachedVersionInfo
		{
			public DateTime ModifiedTimeUtc;
			public Version AssemblyVersion;

			public CachedVersionInfo(DateTime modifiedTimeUtc, Version assemblyVersion)
			{
				ModifiedTimeUtc = modifiedTimeUtc;
				AssemblyVersion = assemblyVersion;
			}
		}

		private class ProcessLogger : IDisposable
		{
			private Object mLock;
			private Process mProcess;
			private StringBuilder mBuilder;

			public ProcessLogger(Process process)
			{
				mLock = new Object();

				mProcess = process;
				mBuilder = new StringBuilder();

				mProcess.OutputDataReceived += new DataReceivedEventHandler(mProcess_OutputDataReceived);
			}

			public String GetText()
			{
				return mBuilder.ToString();
			}

			/// <summary>
			/// Lines are added with no separator, so the helper is expected to print the version as
			/// a single line.
			/// </summary>
			void mProcess_OutputDataReceived(Object sender, DataReceivedEventArgs e)
			{
				lock (mLock)
				{
					if (e.Data != null)
					{
						String currentLine = e.Data;
						mBuilder.Append(currentLine);
					}
				}
			}

			public void Dispose()
			{
				mProcess.OutputDataReceived -= mProcess_OutputDataReceived;
			}
		}

		private static Dictionary<String, CachedVersionInfo> mCache = new Dictionary<String, CachedVersionInfo>(StringComparer.OrdinalIgnoreCase);

		public static Version ReadPublishAssemblyVersionFromFile(String path)
		{
			Exception exception;

			return ReadPublishAssemblyVersionFromFile(path, out exception);
		}

		public static Version ReadPublishAssemblyVersionFromFile(String path, out Exception error)
		{
			error = null;

			try
			{
				// The path is made full first, so the cache keys are normalized. A failure here
				// skips the version read and returns null, with the exception in error.
				path = Path.GetFullPath(path);
			}
			catch (ArgumentException ex)
			{
				error = ex;
			}
			catch (System.Security.SecurityException ex)
			{
				error = ex;
			}
			catch (NotSupportedException ex)
			{
				error = ex;
			}
			catch (IOException ex)
			{
				error = ex;
			}

			if (error == null)
			{
				try
				{
					return AssemblyName.GetAssemblyName(path).Version;
				}
				catch (ArgumentException ex)
				{
					error = ex;
				}
				catch (IOException ex)
				{
					error = ex;
				}
				catch (System.Security.SecurityException ex)
				{
					error = ex;
				}
				catch (BadImageFormatException ex)
				{
					// HResult is read through reflection, including non-public members. If it
					// cannot be read as an Int32, hr defaults to 0x8013101B, so the helper
					// fallback is still tried.
					PropertyInfo hrProperty = typeof(Exception).GetProperty("HResult", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

					uint hr;
					if (hrProperty != null && hrProperty.PropertyType == typeof(Int32)) hr = unchecked((uint)(Int32)hrProperty.GetValue(ex, null));
					else hr = 0x8013101B;

					if (hr == 0x8013101B)
					{
						Version nonCLR2Version = readFutureAssemblyVersionFromFile(path);
						if (nonCLR2Version != null) return nonCLR2Version;
					}

					error = ex;
				}
				catch (OutOfMemoryException ex)
				{
					error = ex;
				}
			}

			return null;
		}

		private static Version readFutureAssemblyVersionFromFile(String path)
		{
			if (path == null) return null;

			DateTime modifiedTimeUtc;
			try
			{
				modifiedTimeUtc = File.GetLastWriteTimeUtc(path);
			}
			catch (UnauthorizedAccessException)
			{
				return null;
			}
			catch (ArgumentException)
			{
				return null;
			}
			catch (IOException)
			{
				return null;
			}
			catch (NotSupportedException)
			{
				return null;
			}

			CachedVersionInfo info;
			// A cache hit needs the same path and an identical last write time. If the file is
			// rewritten, the helper runs again.
			if (mCache.TryGetValue(path, out info) && info.ModifiedTimeUtc == modifiedTimeUtc) return info.AssemblyVersion;

			using (Process process = new Process())
			{
				String filePath = null;

				try
				{
					filePath = Path.GetTempFileName();

					using (Stream stream = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
					{
						Byte[] content = Resources.Net40VersionChecker;
						stream.Write(content, 0, content.Length);
					}

					process.StartInfo.FileName = filePath;
					process.StartInfo.Arguments = "\"" + path + "\"";

					process.StartInfo.UseShellExecute = false;
					process.StartInfo.CreateNoWindow = true;

					process.StartInfo.RedirectStandardOutput = true;

					String outputText;
					using (ProcessLogger logger = new ProcessLogger(process))
					{
						process.Start();
						process.BeginOutputReadLine();

						// The process is awaited before the text is read, and the logger is
						// disposed only after that, so no output handler is detached too early.
						process.WaitForExit();

						outputText = logger.GetText();
					}

					// The helper's output is accepted only when it exits with code 0 and prints
					// something. Parse failures fall through to a null return, and nothing is
					// cached for them.
					if (process.ExitCode == 0 && !String.IsNullOrEmpty(outputText))
					{
						try
						{
							Version version = new Version(outputText);

							info = new CachedVersionInfo(modifiedTimeUtc, version);
							mCache[path] = info;

							return version;
						}
						catch (ArgumentException)
						{
						}
						catch (FormatException)
						{
						}
						catch (OverflowException)
						{
						}
					}
				}
				finally
				{
					// The temp helper file is always deleted, and any error during deletion is
					// ignored.
					if (filePath != null)
					{
						try
						{
							File.Delete(filePath);
						}
						catch (ArgumentException)
						{
						}
						catch (NotSupportedException)
						{
						}
						catch (UnauthorizedAccessException)
						{
						}
						catch (System.Security.SecurityException)
						{
						}
						catch (IOException)
						{
						}
					}
				}
			}

			return null;
		}
	}
}
