using System;

namespace TelveVo.Licensor
{
  /// <summary>
  /// Flags, so callers may combine locations; None means the feature is not held anywhere.
  /// </summary>
  [Flags]
  public enum LicenseLocations
  {
    None = 0,
    LocalStore = 1,
    LicenseServer = 2,
    All = LocalStore | LicenseServer,

    // The licensor's names: its internal store, the network server, the stored codes and every
    // place a license may be held.
    Internal = LocalStore,
    Network = LicenseServer,
    Persistent = LocalStore,
    Held = All
  }

}
