/*
 * Request that initializes RequestHandler. Only InitializationMode.Client passes true for
 * isClient; every other mode value passes false.
 */
namespace TelveVo.Licensor
{
    internal class InitializeRequest : Request
    {
        private InitializationMode _mode;

        public InitializeRequest(InitializationMode mode)
        {
            bool constructed = false;
            try
            {
                this._mode = mode;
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
            bool isClient = this._mode == InitializationMode.Client;
            RequestHandler.Initialize(isClient);
        }
    }
}
