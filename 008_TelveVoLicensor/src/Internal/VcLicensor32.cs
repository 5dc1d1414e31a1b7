/*
 * Wires licensing services together through MEF. Exported factories build borrow-code requests and
 * License objects, StorageService reads and writes per-version settings files, and Tracing
 * forwards trace settings to a native settings API. Each factory chain adds one imported
 * dependency per inheritance level, so the exported CreateInstance can build its object with no
 * arguments once the container has filled the Import fields. A License keeps its handle and
 * validity under a lock on itself. It turns Test, Release, Reacquire and teardown into request
 * objects that an IRequestHandler runs or queues, and most of these are gated by the renewal
 * service's grace period.
 */
namespace TelveVo.Licensor.Internal {
    using API;
    using System;

    /// <summary>
    /// Request that stores the result of CreateBorrowedFeatureLicenseOfflineCode for the feature in
    /// LicenseInfo, the target lock code and the borrow days. Callers set the three inputs before
    /// the request runs, and RemoteBorrowedLicense stays null until DoRequest has completed.
    /// </summary>
    internal class IssueRemoteBorrowedLicenseRequest : Request, IIssueRemoteBorrowedLicenseRequest {
        private INativeBorrowApi _nativeBorrowApi;

        private IServerConnectionManager _serverConnectionManager;

        private ILicenseInfo _licenseInfo;

        private string _targetComputerLockCode;

        private string _remoteBorrowedLicense;

        private int _borrowTimeDays;

        /// <summary>
        /// Only stores the two services and resets the inputs. LicenseInfo stays null, so it must
        /// be assigned before DoRequest, which dereferences it.
        /// </summary>
        public IssueRemoteBorrowedLicenseRequest(INativeBorrowApi nativeBorrowApi, IServerConnectionManager serverConnectionManager) {
            bool succeeded = false;
            try {
                this._nativeBorrowApi = nativeBorrowApi;
                this._serverConnectionManager = serverConnectionManager;
                this._licenseInfo = null;
                this._targetComputerLockCode = null;
                this._borrowTimeDays = 0;
                succeeded = true;
            } finally {
                if (!succeeded) {
                    this.Dispose(true);
                }
            }
        }

        public virtual ILicenseInfo LicenseInfo {
            set {
                this._licenseInfo = value;
            }

            get {
                return this._licenseInfo;
            }
        }

        public virtual string TargetComputerLockCode {
            set {
                this._targetComputerLockCode = value;
            }

            get {
                return this._targetComputerLockCode;
            }
        }

        /// <summary>
        /// No range is enforced here, so zero or negative values reach the native call as given.
        /// </summary>
        public virtual System.Int32 BorrowTimeDays {
            set {
                this._borrowTimeDays = value;
            }

            get {
                return this._borrowTimeDays;
            }
        }

        public virtual string RemoteBorrowedLicense {
            get {
                return this._remoteBorrowedLicense;
            }
        }

        protected override void DoRequest() {
            // Issuing needs a network license store. When UseLocalStore is true the condition
            // short-circuits and TryUseNetworkLicenseStore is never called; otherwise that call
            // must succeed, or the else branch throws InvalidOperationException with a localized
            // message.
            if (!this._serverConnectionManager.UseLocalStore && this._serverConnectionManager.TryUseNetworkLicenseStore(true)) {
                System.String featureName;
                System.String featureVersion;
                System.String lockCode;
                System.Int32 borrowDays;
                INativeBorrowApi borrowApi = this._nativeBorrowApi;
                borrowDays = this._borrowTimeDays;
                lockCode = this._targetComputerLockCode;
                // Both values come from LicenseInfo, so an unset LicenseInfo fails here with
                // NullReferenceException before the native call is made.
                featureVersion = this._licenseInfo.FeatureVersion;
                featureName = this._licenseInfo.FeatureName;
                // The field is assigned only when the native call returns; if it throws,
                // RemoteBorrowedLicense keeps its previous value.
                this._remoteBorrowedLicense = borrowApi.CreateBorrowedFeatureLicenseOfflineCode(featureName, featureVersion, lockCode, borrowDays);
            }
            else {
                throw new InvalidOperationException(I18n.GetString(120U));
            }
        }
    }

    /// <summary>
    /// First link of a factory chain. Each subclass imports one dependency through MEF and adds an
    /// overload with one fewer parameter that forwards to the longer one, ending in the
    /// argument-free exported CreateInstance.
    /// </summary>
    internal class IssueRemoteBorrowedLicenseRequestFactoryBase {

        protected IssueRemoteBorrowedLicenseRequest CreateIssueRemoteBorrowedLicenseRequest(INativeBorrowApi nativeBorrowApi, IServerConnectionManager serverConnectionManager) {
            return new IssueRemoteBorrowedLicenseRequest(nativeBorrowApi, serverConnectionManager);
        }
    }

    internal class IssueRemoteBorrowedLicenseRequestFactoryWithConnection : IssueRemoteBorrowedLicenseRequestFactoryBase {

        /// <summary>
        /// Filled by MEF when the factory is composed and null until then, so the overloads that
        /// read it only work on a composed instance.
        /// </summary>
        [System.ComponentModel.Composition.Import(typeof(IServerConnectionManager))]
        private IServerConnectionManager _serverConnectionManager;

        protected IssueRemoteBorrowedLicenseRequest CreateIssueRemoteBorrowedLicenseRequest(INativeBorrowApi nativeBorrowApi) {
            return this.CreateIssueRemoteBorrowedLicenseRequest(nativeBorrowApi, this._serverConnectionManager);
        }
    }

    internal class IssueRemoteBorrowedLicenseRequestFactoryWithApi : IssueRemoteBorrowedLicenseRequestFactoryWithConnection {

        [System.ComponentModel.Composition.Import(typeof(INativeBorrowApi))]
        private INativeBorrowApi _nativeBorrowApi;

        protected IssueRemoteBorrowedLicenseRequest CreateDefaultIssueRemoteBorrowedLicenseRequest() {
            return this.CreateIssueRemoteBorrowedLicenseRequest(_nativeBorrowApi);
        }
    }

    /// <summary>
    /// Exported as the container's IFactory&lt;IIssueRemoteBorrowedLicenseRequest&gt;. Each
    /// CreateInstance call returns a new request wired to the imported connection manager and
    /// borrow API.
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(IFactory<IIssueRemoteBorrowedLicenseRequest>))]
    internal class IssueRemoteBorrowedLicenseRequestFactory : IssueRemoteBorrowedLicenseRequestFactoryWithApi, IFactory<IIssueRemoteBorrowedLicenseRequest> {

        public virtual IIssueRemoteBorrowedLicenseRequest CreateInstance() {
            return CreateDefaultIssueRemoteBorrowedLicenseRequest();
        }
    }
}

namespace vc.cppcli.attributes.at {
    [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute : System.Attribute {
        public CppInlineNamespaceAttribute(string name) {
        }
    }
}

namespace TelveVo.Licensor.Internal {
    using System;
    using TelveVo.Licensor.Internal.API;
    using System.ComponentModel.Composition;

    /// <summary>
    /// Maps settings file names to paths under a per-user or machine-wide store folder, opens them
    /// with retries and hands the open stream to a caller-supplied callback.
    /// </summary>
    [Export(typeof(IStorageService))]
    internal class StorageService : IStorageService {
        private INativeInfoApi _nativeInfoApi;

        [ImportingConstructor]
        public StorageService([Import]INativeInfoApi nativeInfoApi) {
            this._nativeInfoApi = nativeInfoApi;
        }

        /// <summary>
        /// A null or empty name resolves to the store folder itself, for which File.Exists returns
        /// false, so only a real file name can yield true.
        /// </summary>
        public virtual System.Boolean DoesFileExist(string fileName, System.Boolean useSharedScope) {
            System.String filePath;
            System.String storePath;
            storePath = this.GetStorePath(useSharedScope);
            if (string.IsNullOrEmpty(fileName)) {
                filePath = storePath;
            }
            else {
                filePath = System.IO.Path.Combine(storePath, fileName);
            }
            return System.IO.File.Exists(filePath);
        }

        /// <summary>
        /// Opens the file up to five times, sleeping between failures, then calls processStream
        /// once with the stream and processArg and closes the stream afterwards. Exceptions thrown
        /// by processStream are not retried; they propagate after the stream is closed.
        /// </summary>
        public virtual void AccessSettings(string fileName, System.Boolean useSharedScope, System.IO.FileMode mode, System.IO.FileAccess access, IStorageService.ProcessFunc processStream, object processArg) {
            System.Int32 attempt;
            System.Security.AccessControl.DirectorySecurity security;
            System.IO.Stream stream;
            System.IO.DirectoryInfo directory;
            System.String storePath;
            System.String directoryName;
            System.String filePath;
            System.String basePath;
            System.Security.Principal.SecurityIdentifier everyone;
            // Random.Next(100, 200) yields 100 to 199, so each retry waits between 100 and 199
            // milliseconds.
            System.Random random = new System.Random();

            basePath = this.GetStorePath(useSharedScope);
            System.String combinedPath;
            if (string.IsNullOrEmpty(fileName)) {
                combinedPath = basePath;
            }
            else {
                combinedPath = System.IO.Path.Combine(basePath, fileName);
            }
            filePath = combinedPath;
            attempt = 0;
            // attempt counts failed opens. Failures on attempts 0 through 3 sleep and retry, and a
            // failure on attempt 4 is rethrown, so at most five opens are tried.
            while (attempt < 5) {
                stream = null;
                try {
                    // Only modes that may create the file prepare folders. Other modes, such as
                    // Open, go straight to the FileStream constructor.
                    switch (mode) {
                        case System.IO.FileMode.Create:
                        case System.IO.FileMode.CreateNew:
                        case System.IO.FileMode.OpenOrCreate:
                        directoryName = System.IO.Path.GetDirectoryName(filePath);
                        storePath = this.GetStorePath(useSharedScope);
                        // The shared store is created first and given an inheritable rule, so
                        // folders and files created inside it later pick that rule up. The
                        // per-user store gets no extra rule and is created by the CreateDirectory
                        // call below.
                        if (useSharedScope && !System.IO.Directory.Exists(storePath)) {
                            directory = System.IO.Directory.CreateDirectory(storePath);
                            try {
                                security = directory.GetAccessControl();
                                // WorldSid is the well-known Everyone group. The rule grants it
                                // Modify and, through ContainerInherit and ObjectInherit, passes
                                // it on to subfolders and files.
                                everyone = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
                                security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(everyone, System.Security.AccessControl.FileSystemRights.Modify, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));
                                // Leaving protection off keeps the rules inherited from the parent
                                // folder in effect next to the new one.
                                security.SetAccessRuleProtection(false, true);
                                directory.SetAccessControl(security);
                            }
                            catch (System.PlatformNotSupportedException) {
                                // Without access control lists (Mono on Unix) the folder keeps the
                                // file system's default permissions.
                            }
                        }
                        // Creates the file's own folder, which covers the per-user store and any
                        // subfolder named inside fileName. CreateDirectory does nothing when the
                        // folder already exists.
                        if (!string.IsNullOrEmpty(directoryName)) {
                            System.IO.Directory.CreateDirectory(directoryName);
                        }
                        break;
                    }
                    stream = new System.IO.FileStream(filePath, mode, access);
                }
                catch (System.IO.FileNotFoundException) {
                    // A missing file ends the loop at once, without a retry and without calling
                    // processStream, so the caller gets neither an error nor a callback.
                    break;
                }
                catch (System.Exception) {
                    if (attempt == (5  - 1)) {
                        throw;
                    }
                    System.Threading.Thread.Sleep(random.Next(100, 200));
                    attempt++;
                    continue;
                }
                // Reached only after a successful open. The break after the callback ends the
                // retry loop, and the finally closes the stream even when the callback throws.
                try {
                    processStream.Invoke(stream, processArg);
                    break;
                }
                finally {
                    stream.Close();
                }
            }
        }

        private string GetStorePath(System.Boolean useSharedScope) {
            Environment.SpecialFolder folder;
            if (!useSharedScope) {
                folder = Environment.SpecialFolder.LocalApplicationData;
            }
            else {
                folder = Environment.SpecialFolder.CommonApplicationData;
            }
            System.Version version = typeof(StorageService).Assembly.GetName().Version;
            System.String assemblyVersion = version.ToString(3);
            System.String versionFolder;
            System.String codeVersion = this._nativeInfoApi.GetCodeVersion();
            versionFolder = assemblyVersion + "-" + codeVersion;
            return System.IO.Path.Combine(Environment.GetFolderPath(folder), "TelveVo", "Licensor", versionFolder);
        }

        private string GetFilePath(string fileName, System.Boolean useSharedScope) {
            System.String filePath;
            System.String storePath;
            storePath = this.GetStorePath(useSharedScope);
            if (string.IsNullOrEmpty(fileName)) {
                filePath = storePath;
            }
            else {
                filePath = System.IO.Path.Combine(storePath, fileName);
            }
            return filePath;
        }
    }
}

namespace vc.cppcli.attributes.ao {
    [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute : System.Attribute {
        public CppInlineNamespaceAttribute(string name) {
        }
    }
}

namespace TelveVo.Licensor.Internal {
    using TelveVo.Licensor.Internal.API;

    /// <summary>
    /// Forwards trace file and trace level settings to the imported native settings API.
    /// </summary>
    [System.ComponentModel.Composition.ExportAttribute(typeof(ITracing))]
    internal class Tracing : ITracing {
        private INativeSettingsApi _nativeSettingsApi;

        [System.ComponentModel.Composition.ImportingConstructorAttribute()]
        public Tracing([System.ComponentModel.Composition.ImportAttribute()] INativeSettingsApi nativeSettingsApi) {
            this._nativeSettingsApi = nativeSettingsApi;
        }

        /// <summary>
        /// Returns the path it was given, not a value read back from the native side.
        /// </summary>
        public virtual string SetTraceFilePath(string traceFilePath) {
            this._nativeSettingsApi.SetTraceFile(traceFilePath);
            return traceFilePath;
        }

        public virtual TraceLevels SetTraceLevel(TraceLevels traceLevel) {
            // The enum is passed to the native call as its integer value, and the argument is
            // returned unchanged.
            this._nativeSettingsApi.SetTraceLevel((System.Int32)traceLevel);
            return traceLevel;
        }
    }
}

namespace vc.cppcli.attributes.bj {
    [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute : System.Attribute {
        public CppInlineNamespaceAttribute(string name) {
        }
    }
}

namespace TelveVo.Licensor {
    using TelveVo.Licensor.Internal;
    using TelveVo.Licensor.Internal.API;

    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.ExceptionServices;

    /// <summary>
    /// Client-side object for one feature license. Initialize registers it with the client manager;
    /// Test, Release and Reacquire run requests synchronously through the request handler, while
    /// teardown queues its release. _handle and _isValid are changed under a Monitor lock on this
    /// instance, and that lock is released before any request runs.
    /// </summary>
    internal class License : ILicenseImpl, ILicenseClient {
        private IClientManager _clientManager;

        private IRenewalService _renewalService;

        private IRequestHandler _requestHandler;

        private IServerConnectionManager _serverConnectionManager;

        private IFactory<IReleaseLicenseRequest> _releaseLicenseRequestFactory;

        private IFactory<IRequestLicenseRequest> _requestLicenseRequestFactory;

        private IFactory<IUpdateLicenseRequest> _updateLicenseRequestFactory;

        /// <summary>
        /// Makes teardown run once: doStop only acts after Initialize and clears this flag at its
        /// end.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Zero means no license is held. UpdateHandle only accepts a new handle while this is
        /// zero.
        /// </summary>
        private uint _handle;

        private bool _isValid;

        private string _featureName;

        private string _featureVersion;

        public License(IClientManager clientManager, IRenewalService renewalService, IRequestHandler requestHandler, IServerConnectionManager serverConnectionManager, IFactory<IReleaseLicenseRequest> releaseLicenseRequestFactory, IFactory<IRequestLicenseRequest> requestLicenseRequestFactory, IFactory<IUpdateLicenseRequest> updateLicenseRequestFactory) {
            this._isInitialized = false;
            this._clientManager = clientManager;
            this._renewalService = renewalService;
            this._requestHandler = requestHandler;
            this._serverConnectionManager = serverConnectionManager;
            this._releaseLicenseRequestFactory = releaseLicenseRequestFactory;
            this._requestLicenseRequestFactory = requestLicenseRequestFactory;
            this._updateLicenseRequestFactory = updateLicenseRequestFactory;
        }

        /// <summary>
        /// If a license is still held, it is released through QueueRequest rather than
        /// ExecuteRequest, and only while the grace period has not expired. The handle and validity
        /// are cleared either way, then the client is unregistered; a second call does nothing
        /// because _isInitialized is false by then.
        /// </summary>
        private void doStop() {
            if (this._isInitialized) {
                if (this._isValid) {
                    if (!this._renewalService.HasGracePeriodExpired) {
                        IReleaseLicenseRequest request = this._releaseLicenseRequestFactory.CreateInstance();

                        request.LicenseHandle = this._handle;
                        this._requestHandler.QueueRequest(request, true);
                    }
                    this._handle = 0U;
                    this._isValid = false;
                }
                this._clientManager.UnregisterClient(this._featureName, this._featureVersion, this);
                this._isInitialized = false;
            }
        }

        private void doDeinitialize() {
            this.doStop();
        }

        /// <summary>
        /// Unlike the other state changes, this takes no lock. The registration made under
        /// featureName and featureVersion is undone by doStop.
        /// </summary>
        public virtual void Initialize(uint handle, string featureName, string featureVersion) {
            this._isInitialized = true;
            this._handle = handle;
            this._featureName = featureName;
            this._featureVersion = featureVersion;
            this._isValid = true;
            this._clientManager.RegisterClient(featureName, featureVersion, this);
        }

        /// <summary>
        /// Fills an empty slot only. With _handle 0 and newHandle 7 the handle becomes 7, IsValid
        /// becomes true and the result is true; with newHandle 0 the handle stays 0, IsValid
        /// becomes false and the result is still true; with _handle already 5 nothing changes and
        /// the result is false.
        /// </summary>
        public virtual bool UpdateHandle(uint newHandle) {
            System.Threading.Monitor.Enter(this);
            try {
                if (this._handle == 0U) {
                    this._handle = newHandle;

                    int p0;
                    if (newHandle == 0U) {
                        p0 = 0;
                    }
                    else {
                        p0 = 1;
                    }
                    int p1 = p0;

                    this._isValid = p1 != 0;
                    return true;
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
            return false;
        }

        public virtual bool IsValid {
            get {
                System.Threading.Monitor.Enter(this);
                try {
                    return this._isValid;
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }

        public virtual string FeatureName {
            get {
                return this._featureName;
            }
        }

        public virtual string FeatureVersion {
            get {
                return this._featureVersion;
            }
        }

        public virtual uint Handle {
            get {
                return this._handle;
            }
        }

        /// <summary>
        /// Throws LicenseSystemException once the grace period has expired and
        /// InvalidOperationException when no valid license is held. The handle is copied under the
        /// lock, and the update request then runs outside it, so the lock is not held while the
        /// request executes.
        /// </summary>
        public virtual void Test(string challenge, out string response) {
            if (this._renewalService.HasGracePeriodExpired) {
                throw new LicenseSystemException(I18n.GetString(152U));
            }
            System.Threading.Monitor.Enter(this);
            uint handle;
            IUpdateLicenseRequest request;
            try {
                if (!this._isValid) {
                    throw new InvalidOperationException(I18n.GetString(132U));
                }
                handle = this._handle;
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
            response = "";
            request = this._updateLicenseRequestFactory.CreateInstance();
            request.Handle = handle;
            request.Challenge = challenge;
            this._requestHandler.ExecuteRequest(request);
            response = request.Response;
        }

        /// <summary>
        /// After the grace period has expired this returns silently and leaves the state unchanged.
        /// Otherwise handle and validity are cleared under the lock before the release request is
        /// sent, so a second Release on the same instance throws InvalidOperationException instead
        /// of releasing twice.
        /// </summary>
        public virtual void Release() {
            if (!this._renewalService.HasGracePeriodExpired) {
                System.Threading.Monitor.Enter(this);
                uint handle;
                IReleaseLicenseRequest request;
                try {
                    if (!this._isValid) {
                        throw new InvalidOperationException(I18n.GetString(132U));
                    }
                    handle = this._handle;
                    this._handle = 0U;
                    this._isValid = false;
                }
                finally {
                    System.Threading.Monitor.Exit(this);
                }
                request = this._releaseLicenseRequestFactory.CreateInstance();
                request.LicenseHandle = handle;
                this._requestHandler.ExecuteRequest(request);
            }
        }

        /// <summary>
        /// Requests a new license for the same feature when none is held. It throws if a license is
        /// still valid or the grace period has expired.
        /// </summary>
        public virtual void Reacquire(string challenge, out string response) {
            if (this._renewalService.HasGracePeriodExpired) {
                throw new LicenseSystemException(I18n.GetString(152U));
            }
            System.Threading.Monitor.Enter(this);
            try {
                if (this._isValid) {
                    throw new InvalidOperationException(I18n.GetString(144U));
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
            IRequestLicenseRequest request = this._requestLicenseRequestFactory.CreateInstance();

            request.NetworkServerMode = NetworkServerMode.Client;
            request.FeatureName = this._featureName;
            request.FeatureVersion = this._featureVersion;
            request.BackgroundLicenseInstance = this;
            request.Challenge = challenge;
            this._requestHandler.ExecuteRequest(request);
            response = request.Response;
            // Handle and validity are set only after ExecuteRequest returns; if the request
            // throws, the instance stays invalid.
            System.Threading.Monitor.Enter(this);
            try {
                this._handle = request.Handle;
                this._isValid = true;
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }

        public virtual event EventHandler<QueryOperationEventArgs> QueryingOperation;

        protected virtual void raise_QueryingOperation(object sender, QueryOperationEventArgs e) {
            // Copying the delegate first means a handler removed by another thread between the
            // null check and the call cannot cause a NullReferenceException.
            EventHandler<QueryOperationEventArgs> snap = this.QueryingOperation;
            if (snap != null) {
                snap(sender, e);
            }
        }

        public virtual event EventHandler<OperationEventArgs> StartingOperation;

        protected virtual void raise_StartingOperation(object sender, OperationEventArgs e) {
            EventHandler<OperationEventArgs> snap = this.StartingOperation;
            if (snap != null) {
                snap(sender, e);
            }
        }

        public virtual event EventHandler<OperationEventArgs> OperationCompleted;

        protected virtual void raise_OperationCompleted(object sender, OperationEventArgs e) {
            EventHandler<OperationEventArgs> snap = this.OperationCompleted;
            if (snap != null) {
                snap(sender, e);
            }
        }

        /// <summary>
        /// Raises QueryingOperation and returns AllowOperation as the handlers left it. All
        /// handlers share one args object, so each one sees the changes made by the handlers before
        /// it.
        /// </summary>
        public virtual bool QueryOperation(string featureName, string featureVersion, LicenseOperation operation) {
            QueryOperationEventArgs args = new QueryOperationEventArgs(operation);

            this.raise_QueryingOperation(this, args);
            return args.AllowOperation;
        }

        public virtual void DoOperation(string featureName, string featureVersion, LicenseOperation operation) {
            OperationEventArgs args = new OperationEventArgs(operation);

            this.raise_StartingOperation(this, args);
        }

        public virtual void OperationDone(string featureName, string featureVersion, LicenseOperation operation) {
            OperationEventArgs args = new OperationEventArgs(operation);

            this.raise_OperationCompleted(this, args);
        }

        /// <summary>
        /// Both values of disposing run the same teardown, doStop through doDeinitialize.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                this.doDeinitialize();
            }
            else {
                this.doDeinitialize();
            }
        }

        /// <summary>
        /// After teardown, SuppressFinalize tells the runtime not to run a finalizer for this
        /// object.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}

namespace TelveVo.Licensor.Internal {
    using API;
    using System.ComponentModel.Composition;

    /// <summary>
    /// Same chaining as the borrow request factories: the seven constructor arguments are filled
    /// one MEF import per level, from the update request factory up to the client manager.
    /// </summary>
    internal class LicenseFactoryBase {

        protected License CreateLicense(IClientManager clientManager, IRenewalService renewalService, IRequestHandler requestHandler, IServerConnectionManager serverConnectionManager, IFactory<IReleaseLicenseRequest> releaseLicenseRequestFactory, IFactory<IRequestLicenseRequest> requestLicenseRequestFactory, IFactory<IUpdateLicenseRequest> updateLicenseRequestFactory) {
            return new License(clientManager, renewalService, requestHandler, serverConnectionManager, releaseLicenseRequestFactory, requestLicenseRequestFactory, updateLicenseRequestFactory);
        }
    }

    internal class LicenseFactoryWithUpdateFactory : LicenseFactoryBase {

        [Import(typeof(IFactory<IUpdateLicenseRequest>))]
        private IFactory<IUpdateLicenseRequest> _updateLicenseRequestFactory;

        protected License CreateLicense(IClientManager clientManager, IRenewalService renewalService, IRequestHandler requestHandler, IServerConnectionManager serverConnectionManager, IFactory<IReleaseLicenseRequest> releaseLicenseRequestFactory, IFactory<IRequestLicenseRequest> requestLicenseRequestFactory) {
            return this.CreateLicense(clientManager, renewalService, requestHandler, serverConnectionManager, releaseLicenseRequestFactory, requestLicenseRequestFactory, this._updateLicenseRequestFactory);
        }
    }

    internal class LicenseFactoryWithRequestFactory : LicenseFactoryWithUpdateFactory {

        [Import(typeof(IFactory<IRequestLicenseRequest>))]
        private IFactory<IRequestLicenseRequest> _requestLicenseRequestFactory;

        protected License CreateLicense(IClientManager clientManager, IRenewalService renewalService, IRequestHandler requestHandler, IServerConnectionManager serverConnectionManager, IFactory<IReleaseLicenseRequest> releaseLicenseRequestFactory) {
            return this.CreateLicense(clientManager, renewalService, requestHandler, serverConnectionManager, releaseLicenseRequestFactory, _requestLicenseRequestFactory);
        }
    }

    internal class LicenseFactoryWithReleaseFactory : LicenseFactoryWithRequestFactory {

        [Import(typeof(IFactory<IReleaseLicenseRequest>))]
        private IFactory<IReleaseLicenseRequest> _releaseLicenseRequestFactory;

        protected License CreateLicense(IClientManager clientManager, IRenewalService renewalService, IRequestHandler requestHandler, IServerConnectionManager serverConnectionManager) {
            return this.CreateLicense(clientManager, renewalService, requestHandler, serverConnectionManager, _releaseLicenseRequestFactory);
        }
    }

    internal class LicenseFactoryWithConnection : LicenseFactoryWithReleaseFactory {

        [Import(typeof(IServerConnectionManager))]
        private IServerConnectionManager _serverConnectionManager;

        protected License CreateLicense(IClientManager clientManager, IRenewalService renewalService, IRequestHandler requestHandler) {
            return this.CreateLicense(clientManager, renewalService, requestHandler, _serverConnectionManager);
        }
    }

    internal class LicenseFactoryWithRequestHandler : LicenseFactoryWithConnection {

        [Import(typeof(IRequestHandler))]
        private IRequestHandler _requestHandler;

        protected License CreateLicense(IClientManager clientManager, IRenewalService renewalService) {
            return this.CreateLicense(clientManager, renewalService, _requestHandler);
        }
    }

    internal class LicenseFactoryWithRenewalService : LicenseFactoryWithRequestHandler {

        [Import(typeof(IRenewalService))]
        private IRenewalService _renewalService;

        protected License CreateLicense(IClientManager clientManager) {
            return this.CreateLicense(clientManager, _renewalService);
        }
    }

    internal class LicenseFactoryWithClientManager : LicenseFactoryWithRenewalService {

        [Import(typeof(IClientManager))]
        private IClientManager _clientManager;

        protected License CreateLicense() {
            return this.CreateLicense(_clientManager);
        }
    }

    /// <summary>
    /// Exported as IFactory&lt;ILicenseImpl&gt;. Each CreateInstance returns a new License whose
    /// handle is 0 and which is not valid until Initialize is called.
    /// </summary>
    [Export(typeof(IFactory<ILicenseImpl>))]
    internal class LicenseFactory : LicenseFactoryWithClientManager, IFactory<ILicenseImpl> {

        public virtual ILicenseImpl CreateInstance() {
            return CreateLicense();
        }
    }
}

namespace vc.cppcli.attributes.n {
    [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute : System.Attribute {
        public CppInlineNamespaceAttribute(string name) {
        }
    }
}
