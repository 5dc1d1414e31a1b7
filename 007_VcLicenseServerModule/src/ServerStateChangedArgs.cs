using System;

namespace VcLicenseServerModule
{
    /// <summary>
    /// Contains the new state of the local or the remote license server
    /// </summary>
    public class ServerStateChangedArgs : EventArgs
    {
        public ServerStateChangedArgs( ServerState serverState )
        {
            ServerState = serverState;
        }

        /// <summary>
        /// Gets the server state
        /// </summary>
        public ServerState ServerState { get; private set; }
    }
}
