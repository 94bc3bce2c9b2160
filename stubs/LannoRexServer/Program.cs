// Stand-in for the LannoRex server, the maker's server that keeps the editor's projects, signs its
// users in and holds what they publish; it cannot be had. A small HttpListener program on
// 127.0.0.1 that serves the calls of 012's LannoRexServer, ServerLoginManager,
// ServerFileDownloader, ServerAccessListRetriever and the HTTP uploader, with the shapes they read.
// Sign-in is a plain stand-in: accounts come from accounts.txt in the data folder, and the
// verification code it "sends" is written to the console.
//
// Data folder: accounts.txt     "<user> <password> [verify] [unconfirmed] [locked] [<CLI token>]"
//              applications.txt "<application id> <owner> <name>"
//              accesslists.txt  "<application id> <list id> <name>"
//              <application id>/ project.aup (deflated, as pushed), project.aupl, manager.json,
//                                published/ (Director.Xml and the packages)
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Ralbevio.LannoRex.Update.MakeUpdate;

namespace LannoRexServer
{
	internal static class Program
	{
		private const string AppCookie = ".AspNet.ApplicationCookie";
		private const string TwoFactorCookie = ".AspNet.TwoFactorCookie";
		private const string ServerVersion = "1.1.0.0";

		private static string sData;
		private static readonly Dictionary<string, string> sSessions = new Dictionary<string, string>();
		private static readonly Dictionary<string, string[]> sPending = new Dictionary<string, string[]>();
		private static readonly Random sRandom = new Random();
		private static readonly JsonSerializerSettings sJson = new JsonSerializerSettings { Converters = { new VersionConverter() } };

		private static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("Usage: LannoRexServer.exe <port> <data folder>");
				return 1;
			}
			sData = Directory.CreateDirectory(args[1]).FullName;
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", args[0]));
			listener.Start();
			Console.WriteLine("LannoRex server on http://127.0.0.1:{0}/, data in {1}", args[0], sData);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					handle(context.Request, context.Response);
				}
				catch (Exception ex)
				{
					Console.WriteLine("{0} {1}: {2}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, ex);
					try
					{
						reply(context.Response, 500, "Server error");
					}
					catch (Exception)
					{
						context.Response.Abort();
					}
				}
			}
		}

		private static void handle(HttpListenerRequest request, HttpListenerResponse response)
		{
			string[] segments = request.Url.AbsolutePath.Trim('/').Split('/');
			Guid id = Guid.Empty;
			// An id at the end of the path (api/builder/getaup/{id}), else in a header.
			bool hasId = segments.Length > 1 && Guid.TryParse(segments[segments.Length - 1], out id);
			if (!hasId)
				Guid.TryParse(request.Headers["ApplicationId"], out id);
			string route = request.HttpMethod + " " + string.Join("/", segments, 0, segments.Length - (hasId ? 1 : 0)).ToLowerInvariant();
			string user = signedInUser(request);

			if (request.HttpMethod == "OPTIONS")
			{
				if (route != "OPTIONS api/builder/options" && route != "OPTIONS api/publishing/options")
				{
					reply(response, 404, "Not Found");
					return;
				}
				response.AddHeader("LannoRex", ServerVersion);
				reply(response, 200, "OK");
				return;
			}

			// The published files, as a controller reads them: /{application id}/{file}
			if (request.HttpMethod == "GET" && segments.Length == 2 && Guid.TryParse(segments[0], out id))
			{
				sendFile(response, Path.Combine(publishedFolder(id), Path.GetFileName(segments[1])));
				return;
			}

			switch (route)
			{
				case "POST account/remotelogin":
					login(request, response);
					return;
				case "GET account/remotesendcode":
					sendCode(request, response);
					return;
				case "POST account/remoteverifycode":
					verifyCode(request, response);
					return;
				case "GET api/builder/getlatestpublishedupdateinfo":
					// Read without sign-in (anonymous access).
					UpdateDirectoryUpdate latest = latestUpdate(id);
					json(response, latest == null ? null : new { latest.Version, PostedDateUTC = latest.PostedDateUtc });
					return;
			}

			if (route.StartsWith("POST api/cli/"))
			{
				cli(route.Substring("POST api/cli/".Length), request, response);
				return;
			}

			if (user == null)
			{
				reply(response, 401, "Not signed in");
				return;
			}
			if (route == "GET api/builder/getmyapplicationslist")
			{
				List<object> items = new List<object>();
				foreach (string[] app in applications().Where(a => a[1] == user))
				{
					Guid appId = new Guid(app[0]);
					UpdateDirectoryUpdate update = latestUpdate(appId);
					items.Add(new
					{
						ApplicationId = appId,
						Name = app[2],
						Version = update == null ? null : update.Version,
						LastPublishedDateUTC = update == null ? DateTime.MinValue : update.PostedDateUtc,
						HasAup = File.Exists(Path.Combine(sData, app[0], "project.aup"))
					});
				}
				json(response, items);
				return;
			}

			List<Part> parts = null;
			if (route == "POST api/builder/saveaup")
			{
				parts = multipart(request);
				id = new Guid(Encoding.UTF8.GetString(parts.First(p => p.Name == "ApplicationId").Data));
			}
			string[] application = applications().FirstOrDefault(a => new Guid(a[0]) == id);
			if (application == null || application[1] != user)
			{
				reply(response, 403, "The application is not one of this account's");
				return;
			}
			string folder = Directory.CreateDirectory(Path.Combine(sData, id.ToString())).FullName;
			switch (route)
			{
				case "GET api/builder/getapplicationinfo":
					json(response, new { Id = id, Name = application[2] });
					return;
				case "PUT api/builder/saveapplicationinfo":
				case "PUT api/builder/putapplicationsettings":
					rename(id, (string)JObject.Parse(readText(request))["Name"]);
					reply(response, 200, "OK");
					return;
				case "POST api/builder/saveaup":
					foreach (Part part in parts)
					{
						if (part.Name == "file" || part.Name == "logfile")
							File.WriteAllBytes(Path.Combine(folder, part.Name == "file" ? "project.aup" : "project.aupl"), part.Data);
					}
					reply(response, 200, "OK");
					return;
				case "GET api/builder/getaup":
					sendFile(response, Path.Combine(folder, "project.aup"));
					return;
				case "GET api/builder/getaupl":
					sendFile(response, Path.Combine(folder, "project.aupl"));
					return;
				case "PUT api/manager/putmanagersettings":
					File.WriteAllText(Path.Combine(folder, "manager.json"), readText(request));
					reply(response, 200, "OK");
					return;
				case "GET api/manager/getmanagersettings":
					string settings = Path.Combine(folder, "manager.json");
					json(response, File.Exists(settings) ? JObject.Parse(File.ReadAllText(settings)) : new JObject { { "ApplicationId", id } });
					return;
				case "GET api/publishing/retrieveapplicationaccesslists":
					json(response, accessLists(id).Select(l => new { Id = long.Parse(l[1], CultureInfo.InvariantCulture), Name = l[2], IsSelected = false }));
					return;
				case "GET api/publishing/verify":
					reply(response, 200, "OK");
					return;
				case "GET api/publishing/retrievefile":
					sendFile(response, Path.Combine(publishedFolder(id), Path.GetFileName(request.Headers["FileName"])));
					return;
				case "POST api/publishing/post":
					foreach (Part part in multipart(request).Where(p => p.FileName != null))
						File.WriteAllBytes(Path.Combine(publishedFolder(id), Path.GetFileName(part.FileName)), part.Data);
					reply(response, 200, "OK");
					return;
				case "DELETE api/publishing/delete":
					string file = Path.Combine(publishedFolder(id), Path.GetFileName(request.Headers["FileName"]));
					if (!File.Exists(file))
					{
						reply(response, 404, "Not Found");
						return;
					}
					File.Delete(file);
					reply(response, 200, "OK");
					return;
			}
			reply(response, 404, "Not Found");
		}

		#region Sign-in

		private static void login(HttpListenerRequest request, HttpListenerResponse response)
		{
			NameValueCollection form = HttpUtility.ParseQueryString(readText(request));
			string[] account = accounts().FirstOrDefault(a => a[0] == form["Username"] && a[1] == form["Password"]);
			if (account == null)
			{
				// LoginAsync reads the code 0; the uploader's sign-in sees the refused credentials.
				json(response, new { Result = 0 }, 401);
				return;
			}
			int result = 1;
			if (account.Skip(2).Contains("locked"))
				result = 2;
			else if (account.Skip(2).Contains("unconfirmed"))
				result = 3;
			else if (account.Skip(2).Contains("verify"))
			{
				result = 4;
				string token = Guid.NewGuid().ToString("N");
				sPending[token] = new[] { account[0], null };
				response.AppendCookie(new Cookie(TwoFactorCookie, token, "/"));
			}
			else
				startSession(response, account[0]);
			json(response, new { Result = result, Provider = result == 4 ? "Email" : null, RememberMe = false });
		}

		private static void sendCode(HttpListenerRequest request, HttpListenerResponse response)
		{
			string[] pending = pendingSignIn(request);
			if (pending == null)
			{
				json(response, new { Result = 0 });
				return;
			}
			pending[1] = sRandom.Next(100000, 1000000).ToString(CultureInfo.InvariantCulture);
			Console.WriteLine("Verification code for {0}: {1}", pending[0], pending[1]);
			json(response, new { Result = 1, Provider = "Email" });
		}

		private static void verifyCode(HttpListenerRequest request, HttpListenerResponse response)
		{
			NameValueCollection form = HttpUtility.ParseQueryString(readText(request));
			string[] pending = pendingSignIn(request);
			if (pending == null || pending[1] == null || pending[1] != form["Code"])
			{
				json(response, new { Result = "invalidCode" });
				return;
			}
			sPending.Remove(request.Cookies[TwoFactorCookie].Value);
			startSession(response, pending[0]);
			json(response, new { Result = "success" });
		}

		private static string[] pendingSignIn(HttpListenerRequest request)
		{
			Cookie cookie = request.Cookies[TwoFactorCookie];
			string[] pending;
			return cookie != null && sPending.TryGetValue(cookie.Value, out pending) ? pending : null;
		}

		private static void startSession(HttpListenerResponse response, string user)
		{
			string token = Guid.NewGuid().ToString("N");
			sSessions[token] = user;
			response.AppendCookie(new Cookie(AppCookie, token, "/"));
		}

		private static string signedInUser(HttpListenerRequest request)
		{
			Cookie cookie = request.Cookies[AppCookie];
			string user;
			return cookie != null && sSessions.TryGetValue(cookie.Value, out user) ? user : null;
		}

		#endregion

		#region The command-line builder's calls (user name and CLI token in the first part)

		private static void cli(string call, HttpListenerRequest request, HttpListenerResponse response)
		{
			List<Part> parts = multipart(request);
			NameValueCollection values = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(parts[0].Data));
			Guid id = new Guid(values["id"]);
			string[] account = accounts().FirstOrDefault(a => a[0] == values["username"] && a.Skip(2).Contains(values["token"]));
			string[] application = applications().FirstOrDefault(a => new Guid(a[0]) == id);
			if (account == null || application == null || application[1] != account[0])
			{
				reply(response, 403, "Unknown user, token or application");
				return;
			}
			string folder = Directory.CreateDirectory(Path.Combine(sData, id.ToString())).FullName;
			switch (call)
			{
				case "getaup":
					sendFile(response, Path.Combine(folder, "project.aup"));
					return;
				case "getaupl":
					sendFile(response, Path.Combine(folder, "project.aupl"));
					return;
				case "publishaupl":
					File.WriteAllBytes(Path.Combine(folder, "project.aupl"), parts[1].Data);
					reply(response, 200, "OK");
					return;
				case "publish":
					JObject update = JObject.Parse(Encoding.UTF8.GetString(parts[2].Data));
					List<string> lists = parts.Count > 3 ? JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(parts[3].Data)) : null;
					publish(id, parts[1].Data, update, lists);
					reply(response, 200, "OK");
					return;
			}
			reply(response, 404, "Not Found");
		}

		/// <summary>
		/// Stores the package as "&lt;version&gt;.zip" and lists it in the application's Director.Xml.
		/// </summary>
		private static void publish(Guid id, byte[] package, JObject u, List<string> lists)
		{
			List<ServerAccessList> chosen = accessLists(id).Where(l => lists != null && (lists.Contains(l[1]) || lists.Contains(l[2])))
				.Select(l => new ServerAccessList { Id = long.Parse(l[1], CultureInfo.InvariantCulture), Name = l[2], IsSelected = true }).ToList();
			UpdateDirectoryUpdate update = new UpdateDirectoryUpdate(version(u["Version"]), (string)u["PlainSummaryText"],
				translations(u["TranslatedPlainSummaryTexts"]), (string)u["RichSummary"], translations(u["TranslatedRichSummaries"]),
				(string)u["CustomData"], u["TargetVersions"].Select(t => new TargetVersion(version(t["Version"]), (bool)t["IncludeAllGreater"])).ToList(),
				(bool)u["IsTest"], (bool)u["AllowChaining"], u["ForceElevationMode"].ToObject<ForceElevationMode>(), (DateTime)u["PostedDateUtc"],
				(string)u["Signature"], (long)u["FileSize"], (string)u["UacLauncherHash"],
				chosen.Count > 0 ? AccessMode.VersionSetting : u["VersionAccessMode"].ToObject<AccessMode>(), chosen);
			File.WriteAllBytes(Path.Combine(publishedFolder(id), update.Version + ".zip"), package);
			string directorFile = Path.Combine(publishedFolder(id), "Director.Xml");
			UpdateDirectory director = File.Exists(directorFile) ? loadDirector(directorFile)
				: UpdateDirectory.CreateNew(new UpdateDirectoryGlobalData(id, string.Empty, null, string.Empty, null));
			director.AddOrReplaceUpdate(update);
			using (FileStream stream = File.Create(directorFile))
				director.Save(stream, true);
		}

		private static Version version(JToken token)
		{
			if (token.Type == JTokenType.String)
				return new Version((string)token);
			int build = (int)token["Build"], revision = (int)token["Revision"];
			return build < 0 ? new Version((int)token["Major"], (int)token["Minor"])
				: revision < 0 ? new Version((int)token["Major"], (int)token["Minor"], build)
				: new Version((int)token["Major"], (int)token["Minor"], build, revision);
		}

		private static List<TranslatedTextItem> translations(JToken token)
		{
			return token == null || token.Type != JTokenType.Array ? null
				: token.Select(t => new TranslatedTextItem(new CultureInfo((string)t["CultureName"]), (string)t["Text"])).ToList();
		}

		#endregion

		#region Data folder

		private static IEnumerable<string[]> lines(string name, int count)
		{
			string file = Path.Combine(sData, name);
			if (!File.Exists(file))
				return new string[0][];
			return File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))
				.Select(l => l.Split(new[] { ' ', '\t' }, count, StringSplitOptions.RemoveEmptyEntries)).ToList();
		}

		private static IEnumerable<string[]> accounts()
		{
			return lines("accounts.txt", 8);
		}

		private static IEnumerable<string[]> applications()
		{
			return lines("applications.txt", 3);
		}

		private static IEnumerable<string[]> accessLists(Guid id)
		{
			return lines("accesslists.txt", 3).Where(l => new Guid(l[0]) == id);
		}

		private static void rename(Guid id, string name)
		{
			File.WriteAllLines(Path.Combine(sData, "applications.txt"),
				applications().Select(a => a[0] + " " + a[1] + " " + (new Guid(a[0]) == id ? name : a[2])));
		}

		private static string publishedFolder(Guid id)
		{
			return Directory.CreateDirectory(Path.Combine(sData, id.ToString(), "published")).FullName;
		}

		private static UpdateDirectory loadDirector(string file)
		{
			using (FileStream stream = File.OpenRead(file))
				return UpdateDirectory.Load(stream);
		}

		/// <summary>
		/// The highest version in the application's Director.Xml, or null.
		/// </summary>
		private static UpdateDirectoryUpdate latestUpdate(Guid id)
		{
			string file = Path.Combine(sData, id.ToString(), "published", "Director.Xml");
			return File.Exists(file) ? loadDirector(file).Updates.OrderByDescending(u => u.Version).FirstOrDefault() : null;
		}

		#endregion

		#region HTTP

		private class Part
		{
			public string Name;
			public string FileName;
			public byte[] Data;
		}

		private static byte[] readBody(HttpListenerRequest request)
		{
			using (MemoryStream memory = new MemoryStream())
			{
				request.InputStream.CopyTo(memory);
				return memory.ToArray();
			}
		}

		private static string readText(HttpListenerRequest request)
		{
			return Encoding.UTF8.GetString(readBody(request));
		}

		/// <summary>
		/// The parts of a multipart/form-data body, in their order.
		/// </summary>
		private static List<Part> multipart(HttpListenerRequest request)
		{
			byte[] body = readBody(request);
			string boundary = Regex.Match(request.ContentType, "boundary=\"?([^\";]+)").Groups[1].Value;
			byte[] delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary);
			List<Part> parts = new List<Part>();
			int start = indexOf(body, Encoding.ASCII.GetBytes("--" + boundary), 0) + delimiter.Length - 2;
			while (start >= delimiter.Length - 2 && start + 2 <= body.Length && body[start] != '-')
			{
				int headersEnd = indexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
				int end = indexOf(body, delimiter, headersEnd);
				string headers = Encoding.UTF8.GetString(body, start + 2, headersEnd - start - 2);
				Match name = Regex.Match(headers, "[;\\s]name=\"?([^\";\r\n]*)"), fileName = Regex.Match(headers, "filename=\"?([^\";\r\n]*)");
				parts.Add(new Part
				{
					Name = name.Success ? name.Groups[1].Value : null,
					FileName = fileName.Success ? fileName.Groups[1].Value : null,
					Data = body.Skip(headersEnd + 4).Take(end - headersEnd - 4).ToArray()
				});
				start = end + delimiter.Length;
			}
			return parts;
		}

		private static int indexOf(byte[] data, byte[] value, int from)
		{
			for (int i = from; i <= data.Length - value.Length; i++)
			{
				int j = 0;
				while (j < value.Length && data[i + j] == value[j])
					j++;
				if (j == value.Length)
					return i;
			}
			return -1;
		}

		private static void json(HttpListenerResponse response, object value, int status = 200)
		{
			response.ContentType = "application/json; charset=utf-8";
			reply(response, status, null, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, sJson)));
		}

		private static void sendFile(HttpListenerResponse response, string file)
		{
			if (!File.Exists(file))
				reply(response, 404, "Not Found");
			else
			{
				response.ContentType = "application/octet-stream";
				reply(response, 200, null, File.ReadAllBytes(file));
			}
		}

		private static void reply(HttpListenerResponse response, int status, string description, byte[] body = null)
		{
			response.StatusCode = status;
			if (description != null)
				response.StatusDescription = description;
			body = body ?? new byte[0];
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		#endregion
	}
}
