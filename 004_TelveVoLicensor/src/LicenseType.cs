namespace TelveVo.Licensor
{
  /// <summary>
  /// Kinds of license; a commuter license cannot be commuted a second time.
  /// </summary>
  public enum LicenseType
  {
    /// <summary>
    /// Stand alone license will allow machine to use the license near infinitely
    /// (may be restricted by <see cref="ExpirationType" />).
    /// </summary>
    StandaloneLicense,

    /// <summary>
    /// Network license is read at network server, and seats are given for localhosts.
    /// </summary>
    NetworkLicense,

    /// <summary>
    /// Commuter license is stand alone license commuted from a network
    /// license for limited time. This license cannot be commuted twice.
    /// </summary>
    CommuterLicense,

    /// <summary>
    /// Commuter code is a particular commuter license in which machine ID
    /// is hashed with valid client machine ID.
    /// </summary>
    CommuterCode,

    /// <summary>
    /// Remote commuter code is a particular commuter license in which
    /// machine ID is hashed with valid client machine ID. This license
    /// must be run on another machine which has network connectivity.
    /// </summary>
    RemoteCommuterCode,

    // The licensor's names: a network seat that may be borrowed, and a borrowed (commuter) one.
    Temporary = NetworkLicense,
    Borrowed = CommuterLicense,
  }
}
