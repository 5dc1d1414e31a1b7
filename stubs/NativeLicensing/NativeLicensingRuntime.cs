// Stand-in for the native licensing runtime: the native half of the original mixed-mode
// licensor (module start-up, license store, network license server client, tracing), which the
// licensor reaches only through the six INative*Api interfaces. It is a license server that holds
// no license, so it refuses every license request, renewal, release, license code, borrow (online
// or as an offline code) and deactivation ticket, with the native error codes that
// Request.MakeError turns into the licensor's exceptions. Queries are answered from what it holds:
// nothing. It keeps the contact server, timeout and trace settings it is given, and reports its
// own server info and code version.

using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
    [Export(typeof(INativeInitApi))]
    [Export(typeof(INativeLicenseApi))]
    [Export(typeof(INativeSettingsApi))]
    [Export(typeof(INativeFeaturesApi))]
    [Export(typeof(INativeInfoApi))]
    [Export(typeof(INativeBorrowApi))]
    internal class NativeLicensingRuntime : INativeInitApi, INativeLicenseApi, INativeSettingsApi, INativeFeaturesApi, INativeInfoApi, INativeBorrowApi
    {
        // Native error codes, named by the exception Request.MakeError makes of them.
        private const uint NotSupportedByLicense = 125;
        private const uint CodeError = 197;
        private const uint CommuterLicensesNotAvailable = 77;

        private const string ServerProduct = "NativeLicensingStandIn";

        // The version of this code
        private const string CodeVersion = "9.8.0";

        private readonly object _lock = new object();
        private string _contactServer = string.Empty;
        private int _contactPort;
        private int _timeoutInterval;
        private string _traceFile;
        private int _traceLevel;

        // Nothing to load or to free.
        public void InitializeModule()
        {
        }

        public void FinalizeModule()
        {
        }

        public uint RequestLicense(string featureName, string featureVersion, ref NativeChallengeResponse challengeResponse, ref NativeServerData serverData)
            => throw Request.MakeError(NotSupportedByLicense);

        public void RenewLicense(uint handle, ref NativeChallengeResponse challengeResponse, ref NativeServerData serverData, bool forceServerCall)
            => throw Request.MakeError(NotSupportedByLicense);

        public void ReleaseLicense(uint handle, ref NativeServerData serverData)
            => throw Request.MakeError(NotSupportedByLicense);

        public void SetTimeoutInterval(int timeoutInterval)
        {
            lock (_lock) _timeoutInterval = timeoutInterval;
        }

        public void SetTraceFile(string path)
        {
            lock (_lock) _traceFile = path;
        }

        public void SetTraceLevel(int traceLevel)
        {
            lock (_lock) _traceLevel = traceLevel;
        }

        /// <summary>
        /// An empty address with port 0 means the local store.
        /// </summary>
        public void SetContactServer(string serverAddress, int serverPort)
        {
            lock (_lock)
            {
                _contactServer = serverAddress ?? string.Empty;
                _contactPort = serverPort;
            }
        }

        public bool AddFeatureLicense(string licenseCode) => throw Request.MakeError(CodeError);

        public void RemoveFeatureLicenses(string featureName, string featureVersion)
        {
            // It holds no license of any feature, so there is nothing to remove.
        }

        public string ComputeLicenseHash(string licenseCode) => throw Request.MakeError(CodeError);

        public NativeDeactivateResult DeactivateStandaloneLicenseByPermissionTicket(string permissionTicket)
            => new NativeDeactivateResult { Error = Request.MakeError(CodeError) };

        public NativeDeactivateResult DeactivateNetworkLicenseByPermissionTicket(string permissionTicket)
            => new NativeDeactivateResult { Error = Request.MakeError(CodeError) };

        public NativeLicenseCodeInfo GetLicenseCodeInfo(string licenseCode) => throw Request.MakeError(CodeError);

        // No clients, features, licenses or borrowed licenses at any index.
        public bool GetClientInfo(string featureName, string featureVersion, int clientIndex, ref NativeClientInfo clientInfo) => false;

        public bool GetFeatureSummaryInfo(string featureName, string featureVersion, int featureIndex, ref NativeFeatureSummaryInfo featureSummaryInfo) => false;

        public bool GetLicenseInfo(string featureName, string featureVersion, int featureIndex, string licenseHash, int licenseIndex, ref NativeLicenseInfo licenseInfo) => false;

        public bool GetBorrowedFeatureInfo(string featureName, string featureVersion, int index, ref NativeBorrowedFeatureInfo borrowedFeatureInfo) => false;

        /// <summary>
        /// The server is the one contacted, named as it was given, with the first address that
        /// name resolves to (none if it does not resolve).
        /// </summary>
        public NativeServerInfo GetServerInfo()
        {
            string hostName;
            lock (_lock) hostName = _contactServer;
            string ipAddress = string.Empty;
            try
            {
                ipAddress = Dns.GetHostAddresses(hostName).Select(address => address.ToString()).FirstOrDefault() ?? string.Empty;
            }
            catch (SocketException)
            {
            }
            catch (ArgumentException)
            {
            }
            return new NativeServerInfo { VendorInfo = "server=" + ServerProduct + ",version=" + CodeVersion, HostName = hostName, IpAddress = ipAddress };
        }

        public string GetCodeVersion() => CodeVersion;

        // It has no cloud identity.
        public string GetCloudId() => null;

        public void BorrowFeatureLicenseOnline(string featureName, string featureVersion, int durationDays)
            => throw Request.MakeError(CommuterLicensesNotAvailable);

        public void ReturnFeatureLicenseOnline(string featureName, string featureVersion)
            => throw Request.MakeError(NotSupportedByLicense);

        public string CreateBorrowedFeatureLicenseOfflineCode(string featureName, string featureVersion, string targetComputerId, int durationDays)
            => throw Request.MakeError(CommuterLicensesNotAvailable);

        public bool InstallBorrowedFeatureLicenseOfflineCode(string offlineCode) => throw Request.MakeError(CodeError);

        // No borrowed license, so none expired to clean.
        public bool CleanExpiredBorrowedFeatureLicenses(string featureName, string featureVersion) => false;
    }
}
