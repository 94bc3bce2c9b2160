using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Path and credential helpers shared by the publishing, checking and downloading code.
	/// </summary>
	internal static class FileTransferHelper
	{
		private const int LOGON32_LOGON_NEW_CREDENTIALS = 9;
		private const int LOGON32_PROVIDER_WINNT50 = 3;

		/// <summary>
		/// Joins a folder (a URL, or a local or UNC path) and a relative path with one separator.
		/// </summary>
		public static string AppendPath(string basePath, string relativePath)
		{
			if (basePath.Contains("://"))
				return basePath.TrimEnd('/', '\\') + "/" + relativePath.TrimStart('/', '\\');
			return Path.Combine(basePath, relativePath.TrimStart('/', '\\'));
		}

		/// <summary>
		/// A user name may carry its domain as "DOMAIN\user".
		/// </summary>
		public static NetworkCredential CreateNetworkCredentials(string userName, string password)
		{
			int separator = userName.IndexOf('\\');
			if (separator > 0)
				return new NetworkCredential(userName.Substring(separator + 1), password, userName.Substring(0, separator));
			return new NetworkCredential(userName, password);
		}

		/// <summary>
		/// Whether the error means that the location wants other credentials.
		/// </summary>
		public static bool IsCredentialsError(Exception error)
		{
			if (error is UnauthorizedAccessException)
				return true;
			WebException webError = error as WebException;
			if (webError == null)
				return false;
			HttpWebResponse httpResponse = webError.Response as HttpWebResponse;
			if (httpResponse != null)
				return httpResponse.StatusCode == HttpStatusCode.Unauthorized || httpResponse.StatusCode == HttpStatusCode.Forbidden;
			FtpWebResponse ftpResponse = webError.Response as FtpWebResponse;
			return ftpResponse != null && ftpResponse.StatusCode == FtpStatusCode.NotLoggedIn;
		}

		/// <summary>
		/// Whether the error means that the file or folder is not there.
		/// </summary>
		public static bool IsNotFoundError(Exception error)
		{
			if (error is FileNotFoundException || error is DirectoryNotFoundException)
				return true;
			WebException webError = error as WebException;
			if (webError == null)
				return false;
			HttpWebResponse httpResponse = webError.Response as HttpWebResponse;
			if (httpResponse != null)
				return httpResponse.StatusCode == HttpStatusCode.NotFound;
			FtpWebResponse ftpResponse = webError.Response as FtpWebResponse;
			return ftpResponse != null && ftpResponse.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable;
		}

		/// <summary>
		/// On Windows, acts as the given user for network access to a file path until the result is
		/// disposed. Returns null (nothing to undo) without a user name, and on other systems, where
		/// the path is reached with the process's own rights.
		/// </summary>
		public static IDisposable LogonForFileAccess(string path, string userName, string password)
		{
			if (string.IsNullOrEmpty(userName) || Environment.OSVersion.Platform != PlatformID.Win32NT)
				return null;
			NetworkCredential credentials = CreateNetworkCredentials(userName, password);
			IntPtr token;
			if (!LogonUser(credentials.UserName, credentials.Domain, credentials.Password, LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER_WINNT50, out token))
				throw new UnauthorizedAccessException(new System.ComponentModel.Win32Exception().Message);
			try
			{
				using (WindowsIdentity identity = new WindowsIdentity(token))
					return identity.Impersonate();
			}
			finally
			{
				CloseHandle(token);
			}
		}

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

		[DllImport("kernel32.dll")]
		private static extern bool CloseHandle(IntPtr handle);
	}
}
