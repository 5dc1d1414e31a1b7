using System.ComponentModel.Composition;

namespace TelveVo.Licensor
{
  /// <summary>
  /// Provides information about a single request that the licensor has received.
  /// </summary>
  public interface IClientInfo
  {
    /// <summary>
    /// Information about the license file on the client.
    /// </summary>
    ILicenseInfo License
    {
      // Read-only; callers cannot replace the license details through this interface.
      get;
    }

    /// <summary>
    /// The hostname of the client computer
    /// </summary>
    string HostName
    {
      // Read-only; reports the client computer name as received.
      get;
    }
  }
}
