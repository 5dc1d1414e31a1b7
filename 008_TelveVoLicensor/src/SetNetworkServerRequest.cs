/*
 * Request that sets whether a network license server is used, along with its host and port.
 * DoRequest passes all three values to RequestHandler.SetLicenseServer unchanged.
 */
using System.Runtime.InteropServices;

namespace TelveVo.Licensor
{
    internal class SetNetworkServerRequest : Request
    {
        private bool _useNetworkServer;
        private string _serverHost;
        private int _serverPort;

        /// <summary>
        /// U1 marshals the bool as a single byte for unmanaged callers.
        /// </summary>
        public SetNetworkServerRequest([MarshalAs(UnmanagedType.U1)] bool useNetworkServer, string serverHost, int serverPort)
        {
            bool constructed = false;
            try
            {
                this._useNetworkServer = useNetworkServer;
                this._serverHost = serverHost;
                this._serverPort = serverPort;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        protected override void DoRequest()
        {
            RequestHandler.SetLicenseServer(this._useNetworkServer, this._serverHost, this._serverPort);
        }
    }
}
