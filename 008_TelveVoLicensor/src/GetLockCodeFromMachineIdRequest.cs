/*
 * Pairs a request that turns a machine id string into a lock code with MachineId.LockCode. That
 * property builds the request from its own id part, runs it through RequestHandler.ExecuteRequest
 * and reads GetLockCode right after.
 */
namespace TelveVo.Licensor
{
    internal class GetLockCodeFromMachineIdRequest : Request
    {
        private string _lockCode;
        private string _machineId;

        public GetLockCodeFromMachineIdRequest(string machineId)
        {
            bool constructed = false;
            try
            {
                this._machineId = machineId;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        public string GetLockCode()
        {
            return this._lockCode;
        }
    }

    internal partial class MachineId
    {
        public string LockCode
        {
            get
            {
                // Each read of LockCode creates and executes a new request; the result is not
                // cached on the MachineId.
                GetLockCodeFromMachineIdRequest request = new GetLockCodeFromMachineIdRequest(this._idPart);
                RequestHandler.ExecuteRequest(request);
                return request.GetLockCode();
            }
        }
    }
}
