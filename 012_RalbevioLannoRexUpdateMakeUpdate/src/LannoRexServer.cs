/*
 * Wraps one HttpClient, bound to a server root and to a cookie container filled from saved cookie
 * state, and uses it to call the LannoRex builder, manager and CLI endpoints. The login and
 * verification-code methods post form data to Account endpoints. The handler keeps the returned
 * cookies in the container, where IsLoggedIn looks for the authentication cookie, and the builder
 * calls that follow send those cookies with each request. Project files travel as raw Deflate
 * data, unpacked into or packed from <ApplicationId>.aup in the temp directory, with an optional
 * uncompressed .aupl log beside them. The CLI methods put a username and token in each request
 * body and block on their results. Default headers live on the shared client, so a method that
 * does not reset them sends whatever the previous call left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ralbevio.LannoRex.Update.MakeUpdate.ServerApi;
using System.Net.Http;
using System.Net;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Ralbevio.LannoRex.Update.Engine;
using System.IO;
using System.Net.Http.Formatting;
using System.Windows.Forms;
using System.Web;
using System.Reflection;
using System.IO.Compression;
using api = Ralbevio.LannoRex.Update.MakeUpdate.ServerApi;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	
	/// <summary>
	/// Keeps one HttpClient for its lifetime. The constructor needs an absolute URL, since both
	/// BaseAddress and the cookie lookup parse it as a Uri.
	/// </summary>
	internal class LannoRexServer
	{
		/// <summary>
		/// Intializes an instance of the LannoRexServer class
		/// </summary>
		/// <param name="url">The root web address of the destination server including the http protocol</param>
		public LannoRexServer( string url, IWebProxy proxy )
		{
			// The container is created and filled by CookieContainerEx.LoadCookieState for this
			// server URL before the handler takes it, so requests carry those cookies from the
			// first call.
			if( CookieContainer == null )
			{
				CookieContainer = new System.Net.CookieContainer();
				CookieContainerEx.LoadCookieState( CookieContainer, new Uri(url) );
			}
 
			// A null proxy leaves the handler on the system default proxy.
			HttpClientHandler httpHandler = new HttpClientHandler { CookieContainer = CookieContainer, Proxy = proxy };

			mClient = new HttpClient( httpHandler );
			mClient.BaseAddress = new Uri( url );
		}

		#region Properties

		public CookieContainer CookieContainer { get; set; }

		/// <summary>
		/// Stays null until set by a caller or by LoginAsync from the "LannoRex" response header.
		/// </summary>
		public Version Version { get; set; }

		public string Root
		{
			get
			{
				return mClient.BaseAddress.ToString();
			}
		}

		public string SubPath { get; set; }

		public string Url
		{
			get
			{
				if( this.mClient == null )
				{
					return string.Empty;
				}
				else
				{
					return mClient.BaseAddress.OriginalString;
				}
			}
		}

		/// <summary>
		/// True only when the container holds an unexpired ".AspNet.ApplicationCookie" for the base
		/// address. A missing container or a missing cookie gives false.
		/// </summary>
		public bool IsLoggedIn
		{
			get
			{
				var cookie = CookieContainer != null ? CookieContainer.GetCookies( mClient.BaseAddress )[".AspNet.ApplicationCookie"] : null;

				if( cookie == null )
					return false;

				return !cookie.Expired;


			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Saves an UpdateProject file to the server
		/// </summary>
		/// <param name="project"></param>
		/// <returns></returns>
		public async Task<api.ServerApiResponse<bool>> SaveProjectAsync( UpdateProject project )
		{
			// Clearing every default header also drops any ApplicationId header left behind by the
			// CLI methods.
			mClient.DefaultRequestHeaders.Clear();
			mClient.DefaultRequestHeaders.Accept.Add( new MediaTypeWithQualityHeaderValue( "application/json" ) );

			// When nothing has changed since the last successful push, no upload is made and the
			// call reports success.
			if( !project.SavedSincePushed )
			{
				return new api.ServerApiResponse<bool> { Result = true };
			}

			// The log path is built from the temp .aup path before SaveLocation may replace that
			// path below. The log is therefore always looked for in the temp directory as
			// <ApplicationId>.aupl.
			string localAupLocation = Path.Combine( Path.GetTempPath(), string.Format( "{0}.aup", project.ApplicationId ) );
			string localLogLocation = Path.Combine( Path.GetDirectoryName( localAupLocation ), string.Format( "{0}.aupl", project.ApplicationId ) );
			try
			{
				// The upload reads the project back from disk, so it is saved first. It goes to
				// temp when SaveLocation is empty, otherwise to SaveLocation, which then becomes
				// the file uploaded.
				if( project.SaveLocation == string.Empty )
				{
					project.SaveUpdateProject( localAupLocation );
				}
				else
				{
					project.SaveUpdateProject( project.SaveLocation );
					localAupLocation = project.SaveLocation;
				}

				project.CloseFile();


			}
			catch( Exception )
			{
				throw;
			}

			api.ServerApiResponse<bool> saveResult;
			// Syncs the application name. If the server's name differs from the project's, it is
			// PUT back, and a failed PUT throws ServerApiException before any upload. A failed GET
			// is passed over and the upload goes ahead.
			HttpResponseMessage response = await mClient.GetAsync(string.Format( "api/builder/getapplicationinfo/{0}", project.ApplicationId ));

			if( response.IsSuccessStatusCode )
			{
				var appSettings = await response.Content.ReadAsAsync<api.ApplicationSettingsPayload>();

				if( appSettings.Name != project.ApplicationName )
				{
					appSettings.Name = project.ApplicationName;
					var updateResult = await mClient.PutAsJsonAsync( string.Format( "api/builder/saveapplicationinfo/{0}", project.ApplicationId ), appSettings );

					if( !updateResult.IsSuccessStatusCode )
					{
						throw new api.ServerApiException( updateResult.ReasonPhrase );
					}
				}
			}

			using( var content = new MultipartFormDataContent() )
			{

				// The application id is sent as its own form field ahead of the file parts.
				StringContent appIdContent = new StringContent( project.ApplicationId.ToString() );
				appIdContent.Headers.Add( "Content-Disposition", "form-data; name=\"ApplicationId\"" );
				content.Add( appIdContent, "ApplicationId" );

				using( var fs = File.OpenRead( localAupLocation ) )
				{
					using (var compressedStream = new MemoryStream())
					{
						// leaveOpen is true, so closing the compressor flushes the last Deflate
						// block without closing compressedStream. The stream is then rewound so
						// StreamContent sends it from the start.
						using (DeflateStream compressor = new DeflateStream( compressedStream, CompressionMode.Compress, true ))
						{
							fs.CopyTo( compressor );
							compressor.Close();
							compressedStream.Seek( 0, SeekOrigin.Begin );
							var streamContent = new StreamContent( compressedStream );
							streamContent.Headers.Add( "Content-Type", "application/octet-stream" );
							streamContent.Headers.Add( "Content-Disposition", "form-data; name=\"file\"; filename=\"project.aup\"" );

							content.Add( streamContent, "file", "project.aup" );

							FileStream logFs = null;
							try
							{
								// The log is optional and is sent uncompressed, only when the
								// temp-directory log file exists.
								if( File.Exists( localLogLocation ) )
								{
									logFs = File.OpenRead( localLogLocation );
									StreamContent logContent = new StreamContent( logFs );
									logContent.Headers.Add( "Content-Type", "application/octet-stream" );
									logContent.Headers.Add( "Content-Disposition", "form-data; name=\"file\"; filename=\"project.aupl\"" );

									content.Add( logContent, "logfile", "project.aupl" );

								}

								// The POST runs inside the using blocks, so the project,
								// compressed and log streams are all still open while the body is
								// sent. A non-success status comes back as Result false with the
								// reason phrase; it is not thrown.
								response = await mClient.PostAsync( "api/builder/SaveAup", content );
								saveResult = new api.ServerApiResponse<bool> { Result = response.IsSuccessStatusCode, Message = response.ReasonPhrase };
							}
							finally
							{
								if( logFs != null )
								{
									logFs.Close();
									logFs.Dispose();
								}
							}
						}
					}

				}


			}
			// Saves again after the upload, even when the upload failed. SavedSincePushed is
			// cleared only when the upload succeeded, so a failed push is retried by a later call.
			project.SaveUpdateProject( localAupLocation );
			if( saveResult.Result )
				project.SavedSincePushed = false;
			return saveResult;
		}

		/// <summary>
		/// Blocks on the POST. The multipart body carries, in order: the form-encoded id, username
		/// and token; the raw update file; the JSON of updateInfo.Update; and, when given, the JSON
		/// access lists.
		/// </summary>
		public api.ServerApiResponse<bool> PublishPackageForCLI(Guid appId, string username, Guid cliToken, BuiltUpdateInfo updateInfo, List<string> accessLists)
		{
			mClient.DefaultRequestHeaders.Accept.Clear();
			mClient.DefaultRequestHeaders.Accept.Add( new MediaTypeWithQualityHeaderValue( "application/json" ) );
			mClient.DefaultRequestHeaders.Add( "ApplicationId", appId.ToString());

			var content = new MultipartFormDataContent();
			using (FileStream publishFs = File.OpenRead(updateInfo.UpdateFilePath))
			{
				Dictionary<string, string> values = new Dictionary<string, string>();
				values.Add("id", appId.ToString());
				values.Add("username", username);
				values.Add("token", cliToken.ToString());

				content.Add(new FormUrlEncodedContent(values));

				content.Add(new StreamContent(publishFs));
				content.Add(new StringContent(JsonConvert.SerializeObject(updateInfo.Update)));

				if (accessLists != null)
				{
					content.Add(new StringContent(JsonConvert.SerializeObject(accessLists)));
				}

				HttpResponseMessage response = mClient.PostAsync("api/cli/publish", content).Result;

				// Only status 200 counts as success, so another 2xx status such as 204 yields
				// false.
				return new api.ServerApiResponse<bool> { Result = response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK, Message = response.ReasonPhrase };
			}
		}

		/// <summary>
		/// Follows the same download flow as GetProjectAsync, but posts credentials as form data
		/// and blocks on each call. The response is raw Deflate data, inflated into
		/// &lt;appId&gt;.aup in the temp directory, and that path is returned.
		/// </summary>
		public api.ServerApiResponse<string> GetProjectForCLI(Guid appId, string username, Guid cliToken)
		{
			mClient.DefaultRequestHeaders.Accept.Clear();
			mClient.DefaultRequestHeaders.Accept.Add( new MediaTypeWithQualityHeaderValue( "application/json" ) );
			mClient.DefaultRequestHeaders.Add( "ApplicationId", appId.ToString() );


			MultipartFormDataContent content = new MultipartFormDataContent();

				Dictionary<string, string> values = new Dictionary<string, string>();
				values.Add( "id", appId.ToString() );
				values.Add( "username", username );
				values.Add( "token", cliToken.ToString() );

				content.Add( new FormUrlEncodedContent( values ) );
				HttpResponseMessage response = mClient.PostAsync("api/cli/getaup", content).Result;

				if (response.IsSuccessStatusCode)
				{
					string localAupLocation = Path.Combine(Path.GetTempPath(), string.Format("{0}.aup", appId));
				// An existing temp copy is deleted first. An IOException from the delete, such as
				// when the file is held open, becomes a ServerApiException.
				if (File.Exists(localAupLocation))
				{
					try
					{
						File.Delete(localAupLocation);
					}
					catch (IOException)
					{
						throw new Ralbevio.LannoRex.Update.MakeUpdate.ServerApi.ServerApiException("The project appears to be open in another instance.");
					}
				}

					using (var stream = response.Content.ReadAsStreamAsync().Result)
					{
						stream.Seek(0, SeekOrigin.Begin);
						using (FileStream fs = new FileStream(localAupLocation, FileMode.Create))
						{
							using (DeflateStream compressor = new DeflateStream(stream, CompressionMode.Decompress))
							{
								try
								{
									compressor.CopyTo(fs);
									compressor.Close();
								}
								catch (Exception)
								{
									throw;
								}
							}
					}
					}
					// The log is requested with the same credential values in a new body and
					// written as received, uncompressed. A failed log request is ignored and the
					// project path is still returned.
					MultipartFormDataContent sendContent = new MultipartFormDataContent();
				sendContent.Add(new FormUrlEncodedContent(values));

				HttpResponseMessage logResponse = mClient.PostAsync("api/cli/getaupl", sendContent).Result;
				if (logResponse.IsSuccessStatusCode)
					{
						string localLogLocation = Path.Combine(Path.GetDirectoryName(localAupLocation), string.Format("{0}.aupl", appId));
						using (FileStream logFs = new FileStream(localLogLocation, FileMode.Create))
						{
							var buff = logResponse.Content.ReadAsByteArrayAsync().Result;
							logFs.Write(buff, 0, buff.Length);
						}
					}
					return new api.ServerApiResponse<string> { Result = localAupLocation };
				}
				else
				{
					// Failure is reported through an empty Result and the reason phrase in
					// Message; nothing is thrown.
					return new api.ServerApiResponse<string> { Result = string.Empty, Message = response.ReasonPhrase };
				}


		}

		/// <summary>
		/// Uploads the file at logPath as-is, with no compression, after the form-encoded
		/// credentials. Success again requires exactly status 200.
		/// </summary>
		public api.ServerApiResponse<bool> SaveProjectLogForCLI(Guid appId, string username, Guid cliToken, string logPath)
		{
			mClient.DefaultRequestHeaders.Accept.Clear();
			mClient.DefaultRequestHeaders.Accept.Add( new MediaTypeWithQualityHeaderValue( "application/json" ) );
			mClient.DefaultRequestHeaders.Add( "ApplicationId", appId.ToString() );

			var content = new MultipartFormDataContent();
			using (FileStream publishFs = File.OpenRead(logPath))
			{
				Dictionary<string, string> values = new Dictionary<string, string>();
				values.Add("id", appId.ToString());
				values.Add("username", username);
				values.Add("token", cliToken.ToString());

				content.Add(new FormUrlEncodedContent(values));

				content.Add(new StreamContent(publishFs));

				HttpResponseMessage response = mClient.PostAsync("api/cli/publishaupl", content).Result;

				return new api.ServerApiResponse<bool> { Result = response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK, Message = response.ReasonPhrase };
			}
		}

		/// <summary>
		/// Downloads by application id through the cookie-authenticated builder endpoints and
		/// returns the temp .aup path. A non-success status returns an empty Result with the reason
		/// phrase.
		/// </summary>
		public async Task<api.ServerApiResponse<string>> GetProjectAsync( Guid appId )
		{
			mClient.DefaultRequestHeaders.Accept.Clear();
			mClient.DefaultRequestHeaders.Accept.Add( new MediaTypeWithQualityHeaderValue( "application/json" ) );
			HttpResponseMessage response = await mClient.GetAsync(string.Format( "api/builder/getaup/{0}", appId )).ConfigureAwait(false);

			if( response.IsSuccessStatusCode )
			{
				string localAupLocation = Path.Combine( Path.GetTempPath(), string.Format( "{0}.aup", appId ) );
				if( File.Exists( localAupLocation ) )
				{
					try
					{
						File.Delete( localAupLocation );
					}
					catch( IOException )
					{
						throw new Ralbevio.LannoRex.Update.MakeUpdate.ServerApi.ServerApiException( "The project appears to be open in another instance." );
					}
				}

				using( var stream = await response.Content.ReadAsStreamAsync() )
				{
					stream.Seek( 0, SeekOrigin.Begin );
					using( FileStream fs = new FileStream( localAupLocation, FileMode.Create ) )
					{
						// DeflateStream reads raw Deflate with no zlib or gzip header, the same
						// format SaveProjectAsync produces for upload.
						using( DeflateStream compressor = new DeflateStream( stream, CompressionMode.Decompress ) )
						{
							try
							{
								compressor.CopyTo( fs );
								compressor.Close();
							}
							catch( Exception )
							{
								throw;
							}
						}
					}

				}

				// The log is optional: when its request fails the project path is still returned,
				// and no .aupl file is written.
				HttpResponseMessage logResponse = await mClient.GetAsync( string.Format( "api/builder/getaupl/{0}", appId ) );
				if( logResponse.IsSuccessStatusCode )
				{
					string localLogLocation = Path.Combine( Path.GetDirectoryName( localAupLocation ), string.Format("{0}.aupl", appId ) );
					using( FileStream logFs = new FileStream( localLogLocation, FileMode.Create ) )
					{

						await logResponse.Content.CopyToAsync( logFs );
					}
				}

				return new api.ServerApiResponse<string> { Result = localAupLocation };
			}
			else
			{
				return new api.ServerApiResponse<string> { Result = string.Empty, Message = response.ReasonPhrase };
			}
		}

		
		/// <summary>
		/// A non-success status throws ServerApiException with the reason phrase instead of
		/// returning an empty list.
		/// </summary>
		public async Task<List<api.MyApplicationListItem>> GetMyProjects()
		{
			mClient.DefaultRequestHeaders.Clear();
			mClient.DefaultRequestHeaders.Accept.Add( new MediaTypeWithQualityHeaderValue( "application/json" ) );

			var response = await mClient.GetAsync( "api/builder/GetMyApplicationsList" );

			if( response.IsSuccessStatusCode )
			{
				return await response.Content.ReadAsAsync<List<api.MyApplicationListItem>>();
			}
			else
			{
				throw new api.ServerApiException( response.ReasonPhrase );
			}
		}


		/// <summary>
		/// The endpoint takes the application id from the ApplicationId header, which is added
		/// after the headers are cleared. A body that cannot be parsed as a list has its exception
		/// swallowed and gives an empty list. A non-success status throws.
		/// </summary>
		public async Task<List<ServerAccessList>> GetAppAccessListsAsync(Guid applicationId)
		{
			mClient.DefaultRequestHeaders.Clear();
			mClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

			mClient.DefaultRequestHeaders.Add("ApplicationId", applicationId.ToString());

			var response = await mClient.GetAsync("api/publishing/RetrieveApplicationAccessLists");

			if (response.IsSuccessStatusCode)
			{
				string content = await response.Content.ReadAsStringAsync();
				List<ServerAccessList> lists = new List<ServerAccessList>();
				try
				{
					lists = JsonConvert.DeserializeObject<List<ServerAccessList>>(content);
				}
				catch(Exception)
				{

				}
				return lists;
			}
			else
			{
				throw new api.ServerApiException(response.ReasonPhrase);
			}
		}

		public async Task<PublishedUpdateInfo> GetLatestPublishedUpdateInfoAsync(Guid applicationId)
		{
			mClient.DefaultRequestHeaders.Clear();
			mClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

			var response = await mClient.GetAsync(string.Format("api/builder/GetLatestPublishedUpdateInfo/{0}", applicationId));


			if (response.IsSuccessStatusCode)
			{
				return await response.Content.ReadAsAsync<PublishedUpdateInfo>();
			}
			else
			{
				throw new api.ServerApiException(response.ReasonPhrase);
			}
		}

		/// <summary>
		/// The status code is not checked. The body is parsed as SendCodeResult whatever it holds,
		/// so a non-JSON body throws from JsonConvert.
		/// </summary>
		public async Task<SendCodeResult> RequestVerificationCode()
		{
			var res = await mClient.GetAsync( "Account/RemoteSendCode" );

			var resultText = await res.Content.ReadAsStringAsync();

			return JsonConvert.DeserializeObject<SendCodeResult>( resultText );
		}

		/// <summary>
		/// Returns the server's Result string as it stands for any response that parses. Only
		/// HttpRequestException is mapped: to "ServerNotFound" for a failed connection and to
		/// "UnknownError" otherwise. Other exceptions, such as parse errors, propagate.
		/// </summary>
		public async Task<string> SendVerificationCode( string code, string provider, bool rememberMe, bool rememberBrowser )
		{
			try
			{
				var formContent = new FormUrlEncodedContent( new[]
			{
				new KeyValuePair<string, string>( "Provider", provider ),
				new KeyValuePair<string, string>( "Code", code ),
				new KeyValuePair<string, string>( "RememberMe", rememberMe.ToString() ),
				new KeyValuePair<string, string>( "RememberBrowser", rememberBrowser.ToString() ),
			} );
				var response = await mClient.PostAsync( "Account/RemoteVerifyCode", formContent );

				var resultText = await response.Content.ReadAsStringAsync();

				VerifyCodeResult login = JsonConvert.DeserializeObject<VerifyCodeResult>( resultText );
				return login.Result;

			}
			catch( HttpRequestException hex )
			{
				// Mono's handler reports a refused connection as a SocketException.
				if( hex.InnerException is System.Net.Sockets.SocketException )
					return "ServerNotFound";
				// Under the .NET Framework handler, a failed connection arrives as a WebException
				// whose status is ConnectFailure.
				if( hex.InnerException != null )
				{
					WebException ex = hex.InnerException as WebException;
					if( ex != null )
					{
						if( ex.Status == WebExceptionStatus.ConnectFailure )
						{
							return "ServerNotFound";

						}
					}
				}
				return "UnknownError";
			}
		}

		/// <summary>
		/// Posts the credentials as form data with RememberMe fixed to false, and the handler
		/// stores any authentication cookie in CookieContainer. Every exception is turned into a
		/// ServerLoginResult, so network and parsing failures never throw from here.
		/// </summary>
		public async Task<ServerLoginResult> LoginAsync(string username, string password)
		{
			try
			{
				var formContent = new FormUrlEncodedContent(new[]
				{
					new KeyValuePair<string, string>("Username", username),
					new KeyValuePair<string, string>("Password", password),
					new KeyValuePair<string, string>("RememberMe", "false")
				});

				var response = await mClient.PostAsync("Account/RemoteLogin", formContent);

				var resultText = await response.Content.ReadAsStringAsync();

				LoginResult result = JsonConvert.DeserializeObject<LoginResult>(resultText);

				// The OPTIONS call records the server Version from the "LannoRex" header. It is
				// made whatever the login result was, and a malformed header throws and ends up as
				// UnknownError.
				HttpRequestMessage req = new HttpRequestMessage( HttpMethod.Options, "api/builder/options");
				HttpResponseMessage resOptions = await mClient.SendAsync(req);


				if (resOptions.IsSuccessStatusCode)
				{
					IEnumerable<string> vals;
					if (resOptions.Headers.TryGetValues("LannoRex", out vals))
					{
						this.Version = new Version(vals.First());
					}


				}

				// Maps the server's numeric code; for example, 4 becomes VerificationRequired. Any
				// code outside 0 to 5 is treated as Unauthorized.
				switch( result.Result )
				{
					case 0:
						return ServerLoginResult.Unauthorized;
					case 1:
						return ServerLoginResult.Success;
					case 2:
						return ServerLoginResult.LockedOut;
					case 3:
						return ServerLoginResult.UnConfirmed;
					case 4:
						return ServerLoginResult.VerificationRequired;
					case 5:
						return ServerLoginResult.UnknownError;
					default:
						return ServerLoginResult.Unauthorized;
				}

			}
			catch( UnauthorizedAccessException )
			{
				return ServerLoginResult.Unauthorized;

			}
			catch( HttpRequestException hex )
			{
				// Mono's handler reports a refused connection as a SocketException.
				if( hex.InnerException is System.Net.Sockets.SocketException )
					return ServerLoginResult.ServerNotFound;

				// A WebException with any status other than ConnectFailure counts as UnknownError.
				if( hex.InnerException != null )
				{
					WebException ex = hex.InnerException as WebException;
					if( ex != null )
					{
						if( ex.Status == WebExceptionStatus.ConnectFailure )
						{
							return ServerLoginResult.ServerNotFound;

						}
						else
						{
							return ServerLoginResult.UnknownError;
						}
					}
				}

				return ServerLoginResult.UnknownError;
			}
			catch( Exception )
			{

				// unhandled error
				return ServerLoginResult.UnknownError;
			}

		}

		/// <summary>
		/// Guid.Empty is rejected up front. Any other failure, a non-success status included, is
		/// rethrown as ServerApiException with the message "getapplicationsettings" and the
		/// original exception as InnerException.
		/// </summary>
		public async Task<api.ApplicationSettingsPayload> GetApplicationSettings( Guid id )
		{
			if( id == Guid.Empty )
			{
				throw new ArgumentNullException( "id" );
			}

			try
			{
				var response = await mClient.GetAsync( string.Format( @"api/builder/getapplicationinfo/{0}", id ) );
				if( response.IsSuccessStatusCode )
				{
					return await response.Content.ReadAsAsync<Ralbevio.LannoRex.Update.MakeUpdate.ServerApi.ApplicationSettingsPayload>();
				}
				else
				{
					throw new Exception( response.ReasonPhrase );

				}



			}
			catch( Exception ex )
			{
				throw new api.ServerApiException( "getapplicationsettings", ex );


			}
		}

		/// <summary>
		/// PUTs to putapplicationsettings keyed by payload.Id, a different endpoint from the
		/// saveapplicationinfo call in SaveProjectAsync. A non-success status throws
		/// ServerApiException.
		/// </summary>
		public async Task UpdateApplicationSettings( api.ApplicationSettingsPayload payload )
		{
			if( payload == null )
			{
				throw new ArgumentNullException( "payload" );
			}

			var request = await mClient.PutAsJsonAsync( string.Format( @"api/builder/putapplicationsettings/{0}", payload.Id ), payload );
			if( !request.IsSuccessStatusCode )
			{
				throw new api.ServerApiException( request.ReasonPhrase );
			}


		}

		/// <summary>
		/// Keyed by payload.ApplicationId; a non-success status throws ServerApiException.
		/// </summary>
		public async Task UpdateManagerSettings( ManagerSettingsPayload payload )
		{
			if( payload == null )
			{
				throw new ArgumentNullException( "payload" );
			}

			var request = await mClient.PutAsJsonAsync( string.Format( @"api/manager/putmanagersettings/{0}", payload.ApplicationId ), payload );
			if( !request.IsSuccessStatusCode )
			{
				throw new api.ServerApiException( request.ReasonPhrase );
			}


		}

		/// <summary>
		/// A non-success status throws a plain Exception rather than ServerApiException, so
		/// handlers that catch only ServerApiException will not see it.
		/// </summary>
		public async Task<ManagerSettingsPayload> GetManagerSettings( Guid id )
		{
			if( id == Guid.Empty )
			{
				throw new ArgumentNullException( "id" );
			}

			var request = await mClient.GetAsync( string.Format( @"api/manager/getmanagersettings/{0}", id ) );
			if( request.IsSuccessStatusCode )
			{
				return request.Content.ReadAsAsync<ManagerSettingsPayload>().Result;
			}
			else
			{
				throw new Exception( request.ReasonPhrase );
			}
		}

		#endregion



		/// <summary>
		/// Created once in the constructor. Its default headers are changed by the request methods
		/// and persist from one call to the next.
		/// </summary>
		private HttpClient mClient;
	}

	/// <summary>
	/// JSON shape of the RemoteLogin reply. LoginAsync reads only Result, the numeric code it
	/// switches on.
	/// </summary>
	[global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class LoginResult
	{
		public int Result { get; set; }
		public string Provider { get; set; }
		
		public bool RememberMe { get; set; }

		public LoginResult()
		{

		}


	}

	/// <summary>
	/// JSON shape of the RemoteSendCode reply, returned to the caller as parsed.
	/// </summary>
	[global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class SendCodeResult
	{
		public int Result { get; set; }

		public string Provider { get; set; }

		public SendCodeResult()
		{

		}
	}

	/// <summary>
	/// JSON shape of the RemoteVerifyCode reply. SendVerificationCode returns its Result string
	/// directly.
	/// </summary>
	[global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class VerifyCodeResult
	{
		public string Result { get; set; }

		public VerifyCodeResult()
		{


		}
	}
}
