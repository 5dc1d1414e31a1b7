/*
 * Reads details of the network license server: host name, IP address and two version strings
 * parsed from its vendor info. These are wrapped in a new IServerInfoImpl that ServerInfo exposes.
 * DoRequest first asks the server connection manager to use the network store. On refusal
 * ServerInfo becomes null and no native call is made. Otherwise the native call's success or
 * failure is reported through SetLastNetworkAccessStatus before any parsing.
 */
namespace TelveVo.Licensor.Internal
{
	using System;
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;

	internal class GetServerInfoRequest : Request, IGetServerInfoRequest
	{
        private INativeInfoApi _nativeInfoApi;

        private IServerConnectionManager _serverConnectionManager;

        private IFactory<IServerInfoImpl> _serverInfoImplFactory;

        /// <summary>
        /// Null before a run and after a refused connection. If the native call throws, it keeps
        /// whatever an earlier run stored.
        /// </summary>
        private IServerInfo _serverInfo;


		public GetServerInfoRequest(INativeInfoApi nativeInfoApi, IServerConnectionManager serverConnectionManager,
                                    IFactory<IServerInfoImpl> serverInfoImplFactory)
        {
            bool constructed = false;
            try
            {
                _nativeInfoApi = nativeInfoApi;
                _serverConnectionManager = serverConnectionManager;
                _serverInfoImplFactory = serverInfoImplFactory;
                _serverInfo = null;
                constructed = true;
            }
            finally
            {
                if (false == constructed)
                {
                    this.Dispose(true);
                }
            }
        }
		public virtual IServerInfo ServerInfo
		{
            get
            {
                return _serverInfo;
            }
		}

        protected override void
        DoRequest()
        {
            //
            // Check the server status first
            //
            if (false == _serverConnectionManager.TryUseNetworkLicenseStore(true))
            {
                _serverInfo = null;
                return;
            }

            NativeServerInfo info = new NativeServerInfo();
            string[] vendorInfoEntries;
            string[] pair;
            string serverVersion;
            string cryptVersion = "";
            IServerInfoImpl newServerInfo;

            try
            {
                info = _nativeInfoApi.GetServerInfo();
                _serverConnectionManager.SetLastNetworkAccessStatus(true);
            }
            catch (Exception)
            {
                // The failure is recorded before rethrowing, and the bare throw keeps the original
                // stack trace.
                _serverConnectionManager.SetLastNetworkAccessStatus(false);
                // Just pass the exception on
                throw;
            }

            // Retrieve the server version and encryption method
            serverVersion = "";
            // VendorInfo is read as comma-separated key=value pairs, so "server=2.1,version=3"
            // gives serverVersion "2.1" and cryptVersion "3". Entries without exactly one '=' are
            // ignored, and keys match case-sensitively without trimming. A later duplicate
            // overwrites an earlier one, and a missing key leaves an empty string.
            vendorInfoEntries = info.VendorInfo.Split(new char[] {','});
            for (int i = 0; i < vendorInfoEntries.Length; i++)
            {
                pair = vendorInfoEntries[i].Split(new char[] {'='});
                if (pair.Length == 2)
                {
                    if (pair[0] == "server")
                    {
                        serverVersion = pair[1];
                    }
                    else if (pair[0] == "version")
                    {
                        cryptVersion = pair[1];
                    }
                }
            }

            // Next send the version number, and the hostname and ip address
            newServerInfo = _serverInfoImplFactory.CreateInstance();
            // Initialize takes host name, IP address, server version, and then the value parsed
            // from the "version" key.
            newServerInfo.Initialize(info.HostName, info.IpAddress, serverVersion, cryptVersion);

            _serverInfo = newServerInfo;
        }
	}
}
