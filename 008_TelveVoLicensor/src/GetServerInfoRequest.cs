namespace TelveVo.Licensor
{
    /// <summary>
    /// Request for information about the license server; ServerInfo stays null until it has run.
    /// </summary>
    internal class GetServerInfoRequest : Request
    {
        private IServerInfo serverInfo;

        public GetServerInfoRequest()
        {
            bool s = false;
            try
            {
                this.serverInfo = null;
                s = true;
            }
            finally
            {
                if (!s)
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
