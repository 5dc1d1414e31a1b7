/*
 * Request contract carrying whether to use a network server, plus its host and port, which are the
 * same three values that SetLicenseServer takes.
 */
namespace TelveVo.Licensor.Internal.API
{
    using System.Runtime.InteropServices;

    internal interface ISetNetworkServerRequest : IRequest
    {
        bool UseNetworkServer { [return: MarshalAs(UnmanagedType.U1)]get; [param: MarshalAs(UnmanagedType.U1)]set; }
        string ServerHost { get; set; }
        int ServerPort { get; set; }
    }
}
