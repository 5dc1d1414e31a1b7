/*
 * Request whose run calls RequestHandler.Terminate; it carries no data.
 */
namespace TelveVo.Licensor
{
    internal class TerminateRequest : Request
    {
        public TerminateRequest()
        {
        }

        protected override void DoRequest()
        {
            RequestHandler.Terminate();
        }
    }
}
