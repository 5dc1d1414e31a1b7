namespace TelveVo.Licensor
{
    /// <summary>
    /// Starts the request handler; only InitializationMode.Client counts as client mode, and every
    /// other mode passes false.
    /// </summary>
    internal class InitializeRequest : Request
    {
        private InitializationMode _mode;

        public InitializeRequest(InitializationMode mode)
        {
            bool s = false;
            try
            {
                this._mode = mode;
                s = true;
            }
            finally
            {
                if (!s)
                    base.Dispose(true);
            }
        }

        protected override void DoRequest()
        {
            bool isClient = this._mode == InitializationMode.Client;
            RequestHandler.Initialize(isClient);
        }
    }
}
