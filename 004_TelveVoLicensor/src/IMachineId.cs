/*
 * Interface exposing a machine identity's host name, id part, secret and checksum, along with
 * validity and secret flags.
 */
namespace TelveVo.Licensor
{
  public interface IMachineId
  {
    bool IsValid { get; }

    bool HasSecret { get; }

    string HostName { get; }

    string IdPart { get; }

    string Secret { get; }

    string Checksum { get; }

    IMachineId RemoveSecret();
  }
}
