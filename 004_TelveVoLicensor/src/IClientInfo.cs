using System;

namespace TelveVo.Licensor
{
  /// <summary>
  /// A client holding a lease on a license, with its host, user and lease window.
  /// </summary>
  public interface IClientInfo
  {
    ILicenseInfo License { get; }

    string HostName { get; }

    string UserName { get; }

    DateTime LeaseStart { get; }

    DateTime LeaseEnd { get; }

    /// <summary>
    /// Indicates if this client has commuter features available.
    /// </summary>
    /// <value>True, if license is commuter license or commuter code, false otherwise.</value>
    bool IsCommuterClient { get; }
  }
}
