namespace TelveVo.Licensor
{
  /// <summary>
  /// Operations that are announced through the query, starting and completed events.
  /// </summary>
  public enum LicenseOperation
  {
    DeactivateLicense = 0,
    CommuteNetworkLicense,
    ReturnCommuterCode,
    DisconnectNetworkLicense,

    /// <summary>
    /// License codes are removed from the store.
    /// </summary>
    OperationStore,

    // The licensor's names for the operations above.
    Free = DeactivateLicense,
    Reserve = CommuteNetworkLicense,
    Disconnect = DisconnectNetworkLicense
  }
}
