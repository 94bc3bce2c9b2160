using System;
using System.IO;
using System.Net;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Reads published files from http(s), ftp, and local or UNC locations.
	/// </summary>
	internal static class FileDownloader
	{
		public static bool CheckFile(string path, string userName, string password, IWebProxy proxy, bool useKeepAlive)
		{
			return getSize(path, userName, password, proxy, useKeepAlive) != null;
		}

		/// <summary>
		/// A file whose size the location does not tell counts as found.
		/// </summary>
		public static RemoteFileState CheckFileAndSize(string path, long expectedSize, string userName, string password, IWebProxy proxy, bool useKeepAlive)
		{
			long? size = getSize(path, userName, password, proxy, useKeepAlive);
			if (size == null)
				return RemoteFileState.NotFound;
			return size == expectedSize || size < 0 ? RemoteFileState.Found : RemoteFileState.SizeMismatch;
		}

		/// <summary>
		/// The caller disposes the stream, which also ends the request.
		/// </summary>
		public static Stream GetDownloadStream(string path, string userName, string password, IWebProxy proxy, bool useKeepAlive)
		{
			string localPath = getLocalPath(path);
			if (localPath != null)
			{
				using (FileTransferHelper.LogonForFileAccess(localPath, userName, password))
					return File.OpenRead(localPath);
			}
			WebRequest request = createRequest(path, userName, password, proxy, useKeepAlive, WebRequestMethods.Http.Get, WebRequestMethods.Ftp.DownloadFile);
			return request.GetResponse().GetResponseStream();
		}

		/// <summary>
		/// The size of the file, -1 when the location does not tell it, or null when it is not there.
		/// </summary>
		private static long? getSize(string path, string userName, string password, IWebProxy proxy, bool useKeepAlive)
		{
			string localPath = getLocalPath(path);
			if (localPath != null)
			{
				using (FileTransferHelper.LogonForFileAccess(localPath, userName, password))
				{
					FileInfo file = new FileInfo(localPath);
					return file.Exists ? file.Length : (long?)null;
				}
			}
			// Mono sends SIZE before "TYPE I", which servers refuse in ASCII mode: there the file is opened instead, its size not told.
			WebRequest request = createRequest(path, userName, password, proxy, useKeepAlive, WebRequestMethods.Http.Head, Type.GetType("Mono.Runtime") != null ? WebRequestMethods.Ftp.DownloadFile : WebRequestMethods.Ftp.GetFileSize);
			try
			{
				using (WebResponse response = request.GetResponse())
					return response.ContentLength;
			}
			catch (WebException ex)
			{
				if (FileTransferHelper.IsNotFoundError(ex))
					return null;
				throw;
			}
		}

		/// <summary>
		/// The file path of a local or UNC location, or null for a URL.
		/// </summary>
		private static string getLocalPath(string path)
		{
			Uri uri;
			if (!Uri.TryCreate(path, UriKind.Absolute, out uri))
				return path;
			return uri.IsFile ? uri.LocalPath : null;
		}

		private static WebRequest createRequest(string path, string userName, string password, IWebProxy proxy, bool useKeepAlive, string httpMethod, string ftpMethod)
		{
			WebRequest request = WebRequest.Create(path);
			request.Proxy = proxy;
			if (!string.IsNullOrEmpty(userName))
				request.Credentials = FileTransferHelper.CreateNetworkCredentials(userName, password);
			HttpWebRequest httpRequest = request as HttpWebRequest;
			FtpWebRequest ftpRequest = request as FtpWebRequest;
			if (httpRequest != null)
			{
				httpRequest.Method = httpMethod;
				httpRequest.KeepAlive = useKeepAlive;
			}
			else if (ftpRequest != null)
			{
				ftpRequest.Method = ftpMethod;
				ftpRequest.KeepAlive = useKeepAlive;
			}
			return request;
		}
	}
}
