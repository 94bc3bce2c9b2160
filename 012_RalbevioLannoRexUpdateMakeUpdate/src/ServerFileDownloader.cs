using System;
using System.IO;
using System.Net;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Reads files published to a LannoRex server through its retrieveFile endpoint, with the
	/// session of the server the folder belongs to (signed in before).
	/// </summary>
	internal static class ServerFileDownloader
	{
		public static bool CheckFile(string url, Guid applicationId, IWebProxy proxy)
		{
			return getSize(url, applicationId, proxy) != null;
		}

		/// <summary>
		/// A file whose size the server does not tell counts as found.
		/// </summary>
		public static RemoteFileState CheckFileAndSize(string url, Guid applicationId, long expectedSize, IWebProxy proxy)
		{
			long? size = getSize(url, applicationId, proxy);
			if (size == null)
				return RemoteFileState.NotFound;
			return size == expectedSize || size < 0 ? RemoteFileState.Found : RemoteFileState.SizeMismatch;
		}

		/// <summary>
		/// The caller disposes the stream, which also ends the request.
		/// </summary>
		public static Stream GetDownloadStream(string url, Guid applicationId, IWebProxy proxy)
		{
			return createRequest(url, applicationId, proxy).GetResponse().GetResponseStream();
		}

		private static long? getSize(string url, Guid applicationId, IWebProxy proxy)
		{
			try
			{
				using (WebResponse response = createRequest(url, applicationId, proxy).GetResponse())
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
		/// Asks the file's folder for it by name, as the uploader checks files.
		/// </summary>
		private static HttpWebRequest createRequest(string url, Guid applicationId, IWebProxy proxy)
		{
			string folder = url.Substring(0, url.LastIndexOf('/') + 1);
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(folder + "api/publishing/retrieveFile");
			request.CookieContainer = ServerLoginManager.GetLannoRexServer(folder).CookieContainer;
			request.Proxy = proxy;
			request.Headers.Add("ApplicationId", applicationId.ToString());
			request.Headers.Add("FileName", url.Substring(folder.Length));
			return request;
		}
	}
}
