/*
 * Runs the client side of an update in three stages that share one state. CheckForUpdateAsync
 * reads Director.Xml from UpdateLocation and picks a chain of updates, DownloadUpdateAsync fetches
 * and verifies each package of that chain, and ApplyUpdate runs the launcher on the downloaded
 * packages. Checks and downloads run on a thread-pool worker and report back through an
 * AsyncOperation, so completion events and changes of CurrentAction come on the caller's
 * synchronization context. Only one operation runs at a time: a call while CurrentAction is not
 * None throws, and after Dispose every operation is refused. Settings raise PropertyChanged only
 * on a real change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Ralbevio.LannoRex.Update.Controller.Properties;

namespace Ralbevio.LannoRex.Update.Controller
{
    /// <summary>
    /// Checks the Director.Xml at UpdateLocation for an update of this application, downloads its
    /// package (checked against Director.Xml and the public key) and starts the launcher on it for
    /// the application's folder.
    /// </summary>
    [DefaultEvent("CheckForUpdateCompleted")]
    [Designer("Ralbevio.LannoRex.Update.Controller.Design.UpdateControllerDesigner, Ralbevio.LannoRex.Update.Controller.Design")]
    public class UpdateController : Component, INotifyPropertyChanged
    {
        /// <summary>
        /// Every element of Director.Xml is looked up in this namespace under the prefix d.
        /// </summary>
        internal const string DirectorNamespace = "http://www.schemas.example/LannoRexUpdate/DirectorSchema";
        /// <summary>
        /// Looked up next to this assembly's own file; ApplyUpdateInternal throws when it is
        /// missing.
        /// </summary>
        internal const string LauncherFileName = "Ralbevio.LannoRex.Update.UpdateLauncher.exe";

        private Guid mApplicationId;
        private string mPublicKeyToken = string.Empty;
        private string mUpdateLocation = string.Empty;
        private string mUpdateLocationUserName = string.Empty;
        private string mUpdateLocationPassword = string.Empty;
        private string mUpdateLocationDomain = string.Empty;
        private bool mUseHostAssemblyVersion;
        private Version mVersion = new Version(1, 0, 0, 0);
        private UpdateElevationType mElevationType = UpdateElevationType.UAC;
        private bool mEnableAutoChaining;
        private bool mEnableTestUpdates;
        private bool mControlledRolloutEnabled;
        private int mControlledRolloutHours = 24;
        private bool mDisableControllerIpc;
        private string mPreferredDownloadPath = string.Empty;

        private UpdateInformation mCurrentUpdate;
        /// <summary>
        /// Never null: it starts empty and only a successful check replaces it. Its last element is
        /// CurrentUpdate, and the download and the launcher runs both go through it in order.
        /// </summary>
        private List<UpdateInformation> mChain = new List<UpdateInformation>();
        private ControllerAction mCurrentAction;
        /// <summary>
        /// Volatile because worker threads read it while CancelAsync or Dispose set it on another
        /// thread.
        /// </summary>
        private volatile bool mCancelPending;
        private bool mIsDisposed;

        public UpdateController()
        {
            // With auto-detection on and no ProxyAddress, openLocation leaves each request's
            // default proxy in place.
            AutoDetectProxy = true;
        }

        public UpdateController(IContainer container)
            : this()
        {
            if (container != null)
            {
                container.Add(this);
            }
        }

        #region Settings

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Uses the type's default equality, so assigning a Version equal to the current one raises
        /// no notice.
        /// </summary>
        private void setValue<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
            }
        }

        public Guid ApplicationId
        {
            get { return mApplicationId; }
            set { setValue(ref mApplicationId, value, "ApplicationId"); }
        }

        /// <summary>The public key (RSA key XML) that checks the packages' signatures.</summary>
        public string PublicKeyToken
        {
            get { return mPublicKeyToken; }
            set { setValue(ref mPublicKeyToken, value, "PublicKeyToken"); }
        }

        /// <summary>The folder or http(s)/ftp/file URL that holds Director.Xml and the packages.</summary>
        public string UpdateLocation
        {
            get { return mUpdateLocation; }
            set { setValue(ref mUpdateLocation, value, "UpdateLocation"); }
        }

        public string UpdateLocationUserName
        {
            get { return mUpdateLocationUserName; }
            set { setValue(ref mUpdateLocationUserName, value, "UpdateLocationUserName"); }
        }

        [PasswordPropertyText(true)]
        public string UpdateLocationPassword
        {
            get { return mUpdateLocationPassword; }
            set { setValue(ref mUpdateLocationPassword, value, "UpdateLocationPassword"); }
        }

        public string UpdateLocationDomain
        {
            get { return mUpdateLocationDomain; }
            set { setValue(ref mUpdateLocationDomain, value, "UpdateLocationDomain"); }
        }

        /// <summary>Version gives the version of the host program's assembly.</summary>
        public bool UseHostAssemblyVersion
        {
            get { return mUseHostAssemblyVersion; }
            set { setValue(ref mUseHostAssemblyVersion, value, "UseHostAssemblyVersion"); }
        }

        /// <summary>The version of the application that is installed now.</summary>
        [Editor("Ralbevio.LannoRex.Update.Controller.Design.VersionUITypeEditor, Ralbevio.LannoRex.Update.Controller.Design", typeof(System.Drawing.Design.UITypeEditor))]
        public Version Version
        {
            get
            {
                // While the flag is on, the setter still stores a value, but the getter ignores
                // it. It falls back to that value when there is no entry assembly, as happens when
                // hosted from unmanaged code.
                if (mUseHostAssemblyVersion)
                {
                    Assembly host = Assembly.GetEntryAssembly();
                    if (host != null)
                    {
                        return host.GetName().Version;
                    }
                }
                return mVersion;
            }
            set { setValue(ref mVersion, value, "Version"); }
        }

        public UpdateElevationType ElevationType
        {
            get { return mElevationType; }
            set { setValue(ref mElevationType, value, "ElevationType"); }
        }

        /// <summary>An update may be reached through updates in between.</summary>
        public bool EnableAutoChaining
        {
            get { return mEnableAutoChaining; }
            set { setValue(ref mEnableAutoChaining, value, "EnableAutoChaining"); }
        }

        /// <summary>Updates published as tests are offered too.</summary>
        public bool EnableTestUpdates
        {
            get { return mEnableTestUpdates; }
            set { setValue(ref mEnableTestUpdates, value, "EnableTestUpdates"); }
        }

        public bool ControlledRolloutEnabled
        {
            get { return mControlledRolloutEnabled; }
            set { setValue(ref mControlledRolloutEnabled, value, "ControlledRolloutEnabled"); }
        }

        public int ControlledRolloutHours
        {
            get { return mControlledRolloutHours; }
            set { setValue(ref mControlledRolloutHours, value, "ControlledRolloutHours"); }
        }

        public bool DisableControllerIpc
        {
            get { return mDisableControllerIpc; }
            set { setValue(ref mDisableControllerIpc, value, "DisableControllerIpc"); }
        }

        /// <summary>The folder the packages are downloaded to; empty for the temporary folder.</summary>
        public string PreferredDownloadPath
        {
            get { return mPreferredDownloadPath; }
            set { setValue(ref mPreferredDownloadPath, value, "PreferredDownloadPath"); }
        }

        /// <summary>
        /// The proxy settings and this key are plain auto-properties and raise no PropertyChanged.
        /// </summary>
        public string ClientAccessKey { get; set; }

        public bool AutoDetectProxy { get; set; }

        public Uri ProxyAddress { get; set; }

        public bool ProxyUseDefaultCredentials { get; set; }

        public bool BypassProxyOnLocal { get; set; }

        public string ProxyDomain { get; set; }

        public string ProxyUserName { get; set; }

        public string ProxyPassword { get; set; }

        /// <summary>Director.Xml's text for "no update", read by the last check.</summary>
        [Browsable(false)]
        public string NoUpdateDisplayText { get; private set; }

        [Browsable(false)]
        public string NoUpdateDisplayHtml { get; private set; }

        #endregion

        #region State

        /// <summary>The update the last check found (the end of the chain), or null.</summary>
        [Browsable(false)]
        public UpdateInformation CurrentUpdate
        {
            get { return mCurrentUpdate; }
        }

        [Browsable(false)]
        public ControllerAction CurrentAction
        {
            get { return mCurrentAction; }
        }

        [Browsable(false)]
        public bool IsBusy
        {
            // Any action other than None counts as busy, including Updating while launchers run.
            get { return mCurrentAction != ControllerAction.None; }
        }

        [Browsable(false)]
        public bool IsDisposed
        {
            get { return mIsDisposed; }
        }

        private void setCurrentAction(ControllerAction action)
        {
            if (mCurrentAction != action)
            {
                mCurrentAction = action;
                OnPropertyChanged("CurrentAction");
            }
        }

        /// <summary>
        /// The updates the current update is reached through, in the order they are applied.
        /// </summary>
        public IEnumerable<UpdateInformation> GetUpdateChain()
        {
            // A copy, so callers cannot change the stored chain.
            return mChain.ToArray();
        }

        protected override void Dispose(bool disposing)
        {
            // Sets the cancel flag too, so a running check or download reports Cancelled and
            // stores no result.
            mIsDisposed = true;
            mCancelPending = true;
            base.Dispose(disposing);
        }

        #endregion

        #region Events

        public event CheckForUpdateCompletedEventHandler CheckForUpdateCompleted;

        public event DownloadUpdateProgressChangedEventHandler DownloadUpdateProgressChanged;

        public event AsyncCompletedEventHandler DownloadUpdateCompleted;

        public event UpdateStartingEventHandler UpdateStarting;

        protected virtual void OnCheckForUpdateCompleted(CheckForUpdateCompletedEventArgs e)
        {
            CheckForUpdateCompletedEventHandler handler = CheckForUpdateCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnDownloadUpdateProgressChanged(DownloadUpdateProgressChangedEventArgs e)
        {
            DownloadUpdateProgressChangedEventHandler handler = DownloadUpdateProgressChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnDownloadUpdateCompleted(AsyncCompletedEventArgs e)
        {
            AsyncCompletedEventHandler handler = DownloadUpdateCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnUpdateStarting(UpdateStartingEventArgs e)
        {
            UpdateStartingEventHandler handler = UpdateStarting;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region Check

        /// <summary>
        /// Reads Director.Xml on a worker thread; CheckForUpdateCompleted comes back on the
        /// caller's synchronization context.
        /// </summary>
        public void CheckForUpdateAsync()
        {
            // Throws at once when disposed or busy; otherwise CurrentAction stays Checking until
            // the posted completion runs.
            beginOperation(ControllerAction.Checking);
            // Captures the calling thread's synchronization context; without one, the completion
            // runs on a thread-pool thread.
            AsyncOperation operation = AsyncOperationManager.CreateOperation(null);
            ThreadPool.QueueUserWorkItem(delegate
            {
                Exception error = null;
                List<UpdateInformation> chain = null;
                string noUpdateText = null, noUpdateHtml = null;
                try
                {
                    XmlElement application = readDirector();
                    noUpdateText = application.GetAttribute("NoUpdateDisplayText");
                    noUpdateHtml = application.GetAttribute("RichNoUpdateDisplayText");
                    // Version is read on the worker; with UseHostAssemblyVersion on, this is the
                    // entry assembly's version.
                    chain = SelectChain(ReadUpdates(application), Version, EnableAutoChaining, EnableTestUpdates);
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                operation.PostOperationCompleted(delegate
                {
                    // A cancel counts only when the read succeeded; an error always wins over a
                    // cancel.
                    bool cancelled = mCancelPending && error == null;
                    // Results are stored only here, on the caller's context, and only on success,
                    // so a failed or cancelled check keeps the previous chain and CurrentUpdate.
                    if (error == null && !cancelled)
                    {
                        mChain = chain;
                        mCurrentUpdate = chain.Count > 0 ? chain[chain.Count - 1] : null;
                        NoUpdateDisplayText = noUpdateText;
                        NoUpdateDisplayHtml = noUpdateHtml;
                    }
                    // CurrentAction is reset before the event, so a handler may start the download
                    // straight away, as ControllerUICore does.
                    setCurrentAction(ControllerAction.None);
                    // Result is true only when this check succeeded and stored an update.
                    OnCheckForUpdateCompleted(new CheckForUpdateCompletedEventArgs(error, cancelled, null, error == null && !cancelled && mCurrentUpdate != null));
                }, null);
            });
        }

        private void beginOperation(ControllerAction action)
        {
            if (mIsDisposed)
            {
                throw new InstanceShutdownException(Resources.Error_Disposed);
            }
            if (IsBusy)
            {
                throw new InvalidOperationException(Resources.Error_Busy);
            }
            // Clears a cancel request left over from an earlier operation.
            mCancelPending = false;
            setCurrentAction(action);
        }

        /// <summary>
        /// The Application element of Director.Xml, after checking it is this application's.
        /// </summary>
        private XmlElement readDirector()
        {
            XmlDocument document = new XmlDocument();
            long length;
            using (Stream stream = openLocation("Director.Xml", out length))
            {
                document.Load(stream);
            }

            XmlNamespaceManager namespaces = new XmlNamespaceManager(document.NameTable);
            namespaces.AddNamespace("d", DirectorNamespace);
            // The path starts at the document node, so the root must be LannoRexUpdate with an
            // Application child, both in the director namespace.
            XmlElement application = document.SelectSingleNode("d:LannoRexUpdate/d:Application", namespaces) as XmlElement;
            if (application == null)
            {
                throw new UpdateException(Resources.Error_InvalidDirector);
            }
            // A missing or malformed AppId makes the Guid constructor throw; the check reports
            // this as its error, the same way it reports an id that does not match.
            if (new Guid(application.GetAttribute("AppId")) != ApplicationId)
            {
                throw new UpdateException(Resources.Error_WrongApplication);
            }
            return application;
        }

        /// <summary>
        /// The versions of Director.Xml's Application element, as 012's publish writes them.
        /// </summary>
        internal static List<UpdateInformation> ReadUpdates(XmlElement application)
        {
            XmlNamespaceManager namespaces = new XmlNamespaceManager(application.OwnerDocument.NameTable);
            namespaces.AddNamespace("d", DirectorNamespace);
            List<UpdateInformation> updates = new List<UpdateInformation>();
            foreach (XmlElement node in application.SelectNodes("d:Versions/d:Version", namespaces))
            {
                // number is required: the Version constructor throws on a missing or malformed
                // value, which fails the whole check.
                UpdateInformation update = new UpdateInformation(new Version(node.GetAttribute("number")));
                update.Signature = node.GetAttribute("signature");
                // fileSize is optional and parsed with the invariant culture. 0 stands for
                // unknown, which both the progress total and VerifyPackage treat specially.
                update.FileSize = node.HasAttribute("fileSize") ? long.Parse(node.GetAttribute("fileSize"), CultureInfo.InvariantCulture) : 0;
                update.IsTest = node.HasAttribute("isTest") && bool.Parse(node.GetAttribute("isTest"));
                // When the attribute is absent, isTest defaults to false and allowChaining to
                // true; a present value must parse as a bool or the check fails.
                update.AllowChaining = !node.HasAttribute("allowChaining") || bool.Parse(node.GetAttribute("allowChaining"));
                XmlNode customData = node.SelectSingleNode("d:CustomData", namespaces);
                update.CustomData = customData != null ? customData.InnerText : string.Empty;
                foreach (XmlElement target in node.SelectNodes("d:Targets/d:Target", namespaces))
                {
                    // Target elements without a number are skipped instead of failing the read.
                    if (target.HasAttribute("number"))
                    {
                        // The pair holds the target version and its includeAllGreater flag (false
                        // when absent), for TargetsMatch to read.
                        update.Targets.Add(new KeyValuePair<Version, bool>(new Version(target.GetAttribute("number")),
                            target.HasAttribute("includeAllGreater") && bool.Parse(target.GetAttribute("includeAllGreater"))));
                    }
                }
                updates.Add(update);
            }
            return updates;
        }

        /// <summary>
        /// From the current version, the highest newer update whose targets match it; with
        /// chaining, then the highest one matching that, and so on. An update that does not allow
        /// chaining is taken only as the first.
        /// </summary>
        internal static List<UpdateInformation> SelectChain(IList<UpdateInformation> updates, Version current, bool autoChaining, bool includeTests)
        {
            List<UpdateInformation> chain = new List<UpdateInformation>();
            Version from = current;
            // The loop always ends, because every chosen update is strictly newer than the last
            // one and the list is finite. For example, from 1.0 with chaining on, if 1.1 and 1.2
            // both match 1.0 and 2.0 matches 1.2, the first pass takes 1.2 and the second takes
            // 2.0, giving [1.2, 2.0]; without chaining the result is [1.2].
            while (true)
            {
                UpdateInformation next = null;
                foreach (UpdateInformation update in updates)
                {
                    // Test updates are left out unless includeTests is set; among the remaining
                    // candidates the highest version wins.
                    if (update.Version > from && (includeTests || !update.IsTest) && (chain.Count == 0 || update.AllowChaining)
                        && update.TargetsMatch(from) && (next == null || update.Version > next.Version))
                    {
                        next = update;
                    }
                }

                if (next == null)
                {
                    return chain;
                }
                chain.Add(next);
                from = next.Version;
                if (!autoChaining)
                {
                    return chain;
                }
            }
        }

        #endregion

        #region Download

        /// <summary>
        /// Downloads the packages of the update chain, reporting DownloadUpdateProgressChanged,
        /// and checks each; DownloadUpdateCompleted ends it.
        /// </summary>
        public void DownloadUpdateAsync()
        {
            // A check that found an update is required; this is tested before beginOperation, so
            // CurrentAction is left untouched when it fails.
            if (mCurrentUpdate == null)
            {
                throw new InvalidOperationException(Resources.Error_NoUpdate);
            }
            beginOperation(ControllerAction.Downloading);
            AsyncOperation operation = AsyncOperationManager.CreateOperation(null);
            // The list is taken on the calling thread, so the worker always uses the chain that
            // belonged to this download.
            List<UpdateInformation> chain = mChain;
            ThreadPool.QueueUserWorkItem(delegate
            {
                Exception error = null;
                try
                {
                    download(chain, operation);
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                operation.PostOperationCompleted(delegate
                {
                    setCurrentAction(ControllerAction.None);
                    // An exception wins over a cancel request; CurrentAction is reset before the
                    // event is raised.
                    OnDownloadUpdateCompleted(new AsyncCompletedEventArgs(error, mCancelPending && error == null, null));
                }, null);
            });
        }

        private void download(List<UpdateInformation> chain, AsyncOperation operation)
        {
            // Without a preferred path, packages go to a temporary subfolder per application,
            // named by the id's 32 hex digits (format N).
            string folder = !string.IsNullOrEmpty(PreferredDownloadPath) ? PreferredDownloadPath
                : Path.Combine(Path.GetTempPath(), Path.Combine("Ralbevio.LannoRex.Update", ApplicationId.ToString("N")));
            Directory.CreateDirectory(folder);

            long total = 0, done = 0;
            foreach (UpdateInformation update in chain)
            {
                // Sizes known from Director.Xml are summed up front. An unknown size is added once
                // its response gives a length, so the total can grow partway through.
                total += update.FileSize;
            }

            int lastPercent = -1;
            byte[] buffer = new byte[65536];
            foreach (UpdateInformation update in chain)
            {
                // Named after the version both locally and at the update location; for example,
                // version 2.1 gives 2.1.zip. An existing file of that name is overwritten.
                string fileName = Path.Combine(folder, update.Version + ".zip");
                long length;
                using (Stream source = openLocation(update.Version + ".zip", out length))
                using (FileStream target = File.Create(fileName))
                {
                    if (update.FileSize == 0 && length > 0)
                    {
                        total += length;
                    }
                    int read;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // Checked after each read; a cancel returns without verifying and without
                        // setting DownloadedFile.
                        if (mCancelPending)
                        {
                            return;
                        }
                        target.Write(buffer, 0, read);
                        done += read;
                        // For example, 65536 of 200000 bytes gives 6553600 / 200000 = 32. The
                        // value is capped at 100 when the total falls short, and a report is sent
                        // only when the percent changes.
                        int percent = total > 0 ? (int)Math.Min(100, done * 100 / total) : 0;
                        if (percent != lastPercent)
                        {
                            lastPercent = percent;
                            DownloadUpdateProgressChangedEventArgs e = new DownloadUpdateProgressChangedEventArgs(percent, done, total, null);
                            // Sent, not posted: reports keep their order even where the context is the thread pool.
                            operation.SynchronizationContext.Send(delegate { OnDownloadUpdateProgressChanged(e); }, null);
                        }
                    }
                }

                // Each package is verified before the next one is fetched, and DownloadedFile is
                // set only once the package passes.
                VerifyPackage(fileName, update, PublicKeyToken);
                update.DownloadedFile = fileName;
            }
        }

        /// <summary>
        /// The package must have Director.Xml's size and carry its signature, made with the key
        /// whose public half is the public key token.
        /// </summary>
        internal static void VerifyPackage(string fileName, UpdateInformation update, string publicKeyToken)
        {
            bool valid;
            byte[] hash;
            try
            {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                using (SHA1 sha1 = new SHA1CryptoServiceProvider())
                using (FileStream stream = File.OpenRead(fileName))
                {
                    // A malformed key raises CryptographicException, which is caught below and
                    // rethrown as ValidationException.
                    rsa.FromXmlString(publicKeyToken);
                    // Hashing reads the file to its end on the same open stream, and its Length is
                    // then compared with the size from Director.Xml.
                    hash = sha1.ComputeHash(stream);
                    // A FileSize of 0 skips the size comparison. A wrong size short-circuits the
                    // check, so the signature is never tested. The signature must be Base64; it is
                    // verified over the SHA-1 hash, identified by its OID.
                    valid = (update.FileSize == 0 || stream.Length == update.FileSize)
                        && rsa.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA1"), Convert.FromBase64String(update.Signature));
                }
            }
            catch (CryptographicException ex)
            {
                throw new ValidationException(Resources.Error_PackageInvalid, ex);
            }
            catch (FormatException ex)
            {
                throw new ValidationException(Resources.Error_PackageInvalid, ex);
            }

            if (!valid)
            {
                // Only a package that was read but failed the size or signature test is deleted
                // here; the exceptions above leave the file in place.
                File.Delete(fileName);
                throw new ValidationException(Resources.Error_PackageInvalid);
            }
            // Kept as Base64 and later passed to the launcher as its third argument.
            update.DownloadedFileHash = Convert.ToBase64String(hash);
        }

        /// <summary>
        /// Opens a file of the update location: a folder path, or a URL through WebRequest with
        /// the location's credentials and the proxy settings.
        /// </summary>
        private Stream openLocation(string name, out long length)
        {
            string location = UpdateLocation;
            if (string.IsNullOrEmpty(location))
            {
                throw new UpdateException(Resources.Error_NoUpdateLocation);
            }

            // Anything without a scheme separator is read as a folder path and opened directly.
            if (!location.Contains("://"))
            {
                FileStream file = File.OpenRead(Path.Combine(location, name));
                length = file.Length;
                return file;
            }

            // Trailing slashes are trimmed, so exactly one slash separates the location from the
            // file name.
            WebRequest request = WebRequest.Create(location.TrimEnd('/') + "/" + name);
            if (!string.IsNullOrEmpty(UpdateLocationUserName))
            {
                request.Credentials = new NetworkCredential(UpdateLocationUserName, UpdateLocationPassword, UpdateLocationDomain);
            }
            // An explicit proxy address takes precedence. Otherwise turning off auto-detection
            // means no proxy at all, and with auto-detection the default proxy is kept, given the
            // user's default credentials if asked.
            if (ProxyAddress != null)
            {
                WebProxy proxy = new WebProxy(ProxyAddress, BypassProxyOnLocal);
                proxy.UseDefaultCredentials = ProxyUseDefaultCredentials;
                if (!ProxyUseDefaultCredentials && !string.IsNullOrEmpty(ProxyUserName))
                {
                    proxy.Credentials = new NetworkCredential(ProxyUserName, ProxyPassword, ProxyDomain);
                }
                request.Proxy = proxy;
            }
            else if (!AutoDetectProxy)
            {
                request.Proxy = null;
            }
            else if (ProxyUseDefaultCredentials && request.Proxy != null)
            {
                request.Proxy.Credentials = CredentialCache.DefaultCredentials;
            }

            WebResponse response = request.GetResponse();
            // ContentLength is -1 when the server sends no length; download then treats the size
            // as unknown.
            length = response.ContentLength;
            return response.GetResponseStream();
        }

        /// <summary>
        /// Stops a running check or download; its completed event reports Cancelled.
        /// </summary>
        public void CancelAsync()
        {
            // Only sets a flag, which the workers check. A call while idle is ignored, and
            // beginOperation clears the flag anyway.
            if (IsBusy)
            {
                mCancelPending = true;
            }
        }

        #endregion

        #region Apply

        /// <summary>
        /// Raises UpdateStarting, then starts the launcher on each downloaded package of the chain
        /// in turn for the application's folder. Without KeepOpen the application is closed.
        /// False when a handler cancelled.
        /// </summary>
        public bool ApplyUpdate(ApplyUpdateOptions options)
        {
            // true marks this controller as the one that began the update in the UpdateStarting
            // arguments.
            return ApplyUpdateInternal(options, null, true);
        }

        /// <summary>
        /// The launcher takes no shared properties, so sharedProperties are not passed on.
        /// </summary>
        internal bool ApplyUpdateInternal(ApplyUpdateOptions options, IDictionary sharedProperties, bool isInitiatingController)
        {
            if (mIsDisposed)
            {
                throw new InstanceShutdownException(Resources.Error_Disposed);
            }
            if (IsBusy)
            {
                throw new InvalidOperationException(Resources.Error_Busy);
            }
            // The last element of the chain must be downloaded; the loop below uses every
            // element's DownloadedFile and DownloadedFileHash.
            if (mCurrentUpdate == null || !mCurrentUpdate.IsDownloaded)
            {
                throw new InvalidOperationException(Resources.Error_NotDownloaded);
            }

            UpdateStartingEventArgs e = new UpdateStartingEventArgs(isInitiatingController);
            // Handlers run before any process starts and may cancel through Response, in which
            // case nothing else changes.
            OnUpdateStarting(e);
            if (e.Response == UpdateStartingResponse.Cancel)
            {
                return false;
            }

            string launcher = Path.Combine(Path.GetDirectoryName(typeof(UpdateController).Assembly.Location), LauncherFileName);
            if (!File.Exists(launcher))
            {
                throw new UpdateException(string.Format(CultureInfo.CurrentCulture, Resources.Error_LauncherNotFound, launcher));
            }
            // Trailing separators are removed so that the quoted folder argument does not end in a
            // backslash, which the command-line parser would read as escaping the closing quote.
            string applicationFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            List<ProcessStartInfo> runs = new List<ProcessStartInfo>();
            foreach (UpdateInformation update in mChain)
            {
                // Each run gets three arguments: the quoted package path, the quoted application
                // folder, and the package hash.
                ProcessStartInfo startInfo = new ProcessStartInfo(launcher,
                    string.Format(CultureInfo.InvariantCulture, "\"{0}\" \"{1}\" {2}", update.DownloadedFile, applicationFolder, update.DownloadedFileHash));
                startInfo.UseShellExecute = false;
                runs.Add(startInfo);
            }

            // Set before the thread starts, so IsBusy refuses new operations while the launchers
            // run.
            setCurrentAction(ControllerAction.Updating);
            AsyncOperation operation = AsyncOperationManager.CreateOperation(null);
            // A foreground thread, so the chain runs to its end after the application has closed.
            Thread runner = new Thread(delegate ()
            {
                try
                {
                    foreach (ProcessStartInfo startInfo in runs)
                    {
                        using (Process process = Process.Start(startInfo))
                        {
                            process.WaitForExit();
                            // An exit code with its lowest bit set, such as 1 or 3, stops the
                            // chain; 0 or 2 moves on to the next package.
                            if ((process.ExitCode & 1) != 0)
                            {
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    // Posted back so that CurrentAction returns to None on the caller's context,
                    // even when starting a process threw.
                    operation.PostOperationCompleted(delegate { setCurrentAction(ControllerAction.None); }, null);
                }
            });
            runner.Start();

            if ((options & ApplyUpdateOptions.KeepOpen) == 0)
            {
                // Without KeepOpen, the Windows Forms application is asked to close right after
                // the launcher thread starts.
                Application.Exit();
            }
            return true;
        }

        /// <summary>
        /// Checks (again with ForceCheck), asks the user, downloads and applies, telling the user
        /// of each outcome.
        /// </summary>
        public void UpdateInteractive(ApplyUpdateOptions options)
        {
            // Each handler removes itself when it runs, so repeated calls do not pile up handlers.
            AsyncCompletedEventHandler downloaded = null;
            downloaded = delegate (object sender, AsyncCompletedEventArgs e)
            {
                DownloadUpdateCompleted -= downloaded;
                if (e.Error != null)
                {
                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.Interactive_Failed, e.Error.Message), Resources.Interactive_Title);
                }
                else if (!e.Cancelled)
                {
                    ApplyUpdate(options);
                }
            };

            // An update that is already downloaded is applied at once, unless ForceCheck asks for
            // a fresh check first.
            if ((options & ApplyUpdateOptions.ForceCheck) == 0 && mCurrentUpdate != null && mCurrentUpdate.IsDownloaded)
            {
                ApplyUpdate(options);
                return;
            }

            CheckForUpdateCompletedEventHandler checkedForUpdate = null;
            checkedForUpdate = delegate (object sender, CheckForUpdateCompletedEventArgs e)
            {
                CheckForUpdateCompleted -= checkedForUpdate;
                if (e.Error != null)
                {
                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.Interactive_Failed, e.Error.Message), Resources.Interactive_Title);
                }
                else if (!e.Cancelled && !e.Result)
                {
                    // Director.Xml's own no-update text, stored by the check, replaces the default
                    // text when present.
                    MessageBox.Show(string.IsNullOrEmpty(NoUpdateDisplayText) ? Resources.Interactive_NoUpdate : NoUpdateDisplayText, Resources.Interactive_Title);
                }
                else if (!e.Cancelled && MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.Interactive_UpdateFound, mCurrentUpdate.Version),
                    Resources.Interactive_Title, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The download handler is attached only after the user agrees; it applies the
                    // update only when the download ends without error or cancellation.
                    DownloadUpdateCompleted += downloaded;
                    DownloadUpdateAsync();
                }
            };
            CheckForUpdateCompleted += checkedForUpdate;
            CheckForUpdateAsync();
        }

        /// <summary>
        /// What the engine wrote about the last update of this application (HKLM, else HKCU), or
        /// null when nothing is recorded.
        /// </summary>
        public LastUpdate ReadLastUpdateInformation()
        {
            // The id is written with braces (format B) as the last key name.
            string keyPath = string.Format(CultureInfo.InvariantCulture, @"Software\TalviNor\LannoRexUpdate\LastUpdate\{0:B}", ApplicationId);
            // LocalMachine is tried first; a key that is missing or has no Result value counts as
            // absent, and the next hive is tried.
            foreach (RegistryKey hive in new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                using (RegistryKey key = hive.OpenSubKey(keyPath))
                {
                    string result = key != null ? key.GetValue("Result") as string : null;
                    if (string.IsNullOrEmpty(result))
                    {
                        continue;
                    }

                    LastUpdate lastUpdate = new LastUpdate();
                    lastUpdate.Result = result;
                    lastUpdate.StartingVersion = readVersion(key, "StartingVersion");
                    lastUpdate.UpdateVersion = readVersion(key, "UpdateVersion");
                    string time = key.GetValue("CompletedTime") as string;
                    if (!string.IsNullOrEmpty(time))
                    {
                        // The time is read as an XML dateTime and converted to UTC.
                        lastUpdate.CompletedTime = XmlConvert.ToDateTime(time, XmlDateTimeSerializationMode.Utc);
                    }
                    lastUpdate.LogPath = key.GetValue("LogPath") as string;
                    lastUpdate.ErrorText = key.GetValue("ErrorText") as string;
                    return lastUpdate;
                }
            }
            return null;
        }

        private static Version readVersion(RegistryKey key, string name)
        {
            string text = key.GetValue(name) as string;
            // A missing value gives null; a malformed one makes the Version constructor throw.
            return string.IsNullOrEmpty(text) ? null : new Version(text);
        }

        #endregion
    }
}
