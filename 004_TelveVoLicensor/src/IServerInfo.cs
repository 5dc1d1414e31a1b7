/*
 * Interface exposing a server's host name, IP address, product and version as strings.
 */
namespace TelveVo.Licensor
{
  public interface IServerInfo
  {
    string HostName { get; }

    string IpAddress { get; }

    string ServerProduct { get; }

    string ServerVersion { get; }
  }
}
