using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Keeps the cookies of a server (the sign-in to the LannoRex server) for the current user
	/// between runs of the editor, one file per host.
	/// </summary>
	internal static class CookieContainerEx
	{
		public static void LoadCookieState(CookieContainer container, Uri uri)
		{
			string fileName = getStateFileName(uri);
			if (!File.Exists(fileName))
				return;
			foreach (string line in File.ReadAllLines(fileName))
			{
				// name, value, path, domain, expiry in UTC ticks (0 for a session cookie)
				string[] parts = line.Split('\t');
				Cookie cookie = new Cookie(parts[0], parts[1], parts[2], parts[3]);
				long expires = long.Parse(parts[4], CultureInfo.InvariantCulture);
				if (expires != 0)
					cookie.Expires = new DateTime(expires, DateTimeKind.Utc).ToLocalTime();
				if (!cookie.Expired)
					container.Add(cookie);
			}
		}

		public static void SaveCookieState(CookieContainer container, Uri uri)
		{
			List<string> lines = new List<string>();
			foreach (Cookie cookie in container.GetCookies(uri))
			{
				long expires = cookie.Expires == DateTime.MinValue ? 0 : cookie.Expires.ToUniversalTime().Ticks;
				lines.Add(string.Join("\t", cookie.Name, cookie.Value, cookie.Path, cookie.Domain, expires.ToString(CultureInfo.InvariantCulture)));
			}
			string fileName = getStateFileName(uri);
			Directory.CreateDirectory(Path.GetDirectoryName(fileName));
			File.WriteAllLines(fileName, lines);
		}

		private static string getStateFileName(Uri uri)
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
				"Northwind Labs", "LannoRex Update", "Cookies", uri.Host + ".txt");
		}
	}
}
