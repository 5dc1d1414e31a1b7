using System.Collections.Generic;

namespace TelveVo.Licensor
{
    /// <summary>
    /// Request carrying key/value parameters for the server; every instance starts with this
    /// machine's id part.
    /// </summary>
    internal class NotifyServerRequest : Request
    {
        private readonly Dictionary<string, string> _parameters;

        /// <summary>
        /// Sends a check-in notice listing the features, along with the machine id.
        /// </summary>
        public static void NotifyCheckIn(string features)
        {
            NotifyServerRequest notifyServerRequest = new NotifyServerRequest();
            notifyServerRequest._parameters["command"] = "checkIn";
            notifyServerRequest._parameters["features"] = features;
            RequestHandler.ExecuteRequest((Request)notifyServerRequest);
        }

        public NotifyServerRequest()
        {
            this._parameters = new Dictionary<string, string>();
            bool s = false;
            try
            {
                // Reading ThisMachine can throw; if it does, the finally block releases the base
                // object.
                this._parameters["machineId"] = MachineId.ThisMachine.IdPart;
                s = true;
            }
            finally
            {
                if (!s)
                    base.Dispose(true);
            }
        }

        public Dictionary<string, string> Parameters
        {
            get
            {
                return this._parameters;
            }
        }
    }
}
