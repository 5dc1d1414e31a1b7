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
    DisconnectNetworkLicense
  }
}
