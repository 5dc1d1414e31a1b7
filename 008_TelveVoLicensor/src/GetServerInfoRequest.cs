/*
 * Request for license server information; ServerInfo is its result and reads null until something
 * sets it.
 */
namespace TelveVo.Licensor
{
    internal class GetServerInfoRequest : Request
    {
        private IServerInfo serverInfo;

        public GetServerInfoRequest()
        {
            bool constructed = false;
            try
            {
                this.serverInfo = null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        public IServerInfo ServerInfo
        {
            get
            {
                return this.serverInfo;
            }
        }
    }
}
