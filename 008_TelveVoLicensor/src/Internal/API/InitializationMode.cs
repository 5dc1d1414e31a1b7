namespace TelveVo.Licensor.Internal.API
{
    using System.Resources;

    /// <summary>
    /// The numeric values are explicit, so keep them stable if the values are stored or passed
    /// across a boundary.
    /// </summary>
    public enum InitializationMode
    {
        /// <summary>
        /// Represents a client system.
        /// </summary>
        Client = 0,

        /// <summary>
        /// Represents a server.
        /// </summary>
        ServerManager = 1,
    }
}
