/*
 * Extends IServerInfo with a method that sets the host name, IP address, server product and server
 * version strings.
 */
namespace TelveVo.Licensor.Internal.API
{
    internal interface IServerInfoImpl : IServerInfo
    {
        void Initialize(string hostName, string ipAddress, string serverProduct, string serverVersion);
    }
}
