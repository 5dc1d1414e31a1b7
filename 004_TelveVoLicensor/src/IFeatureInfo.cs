namespace TelveVo.Licensor
{
  /// <summary>
  /// Seat counts for one feature version: total, issued, commuted and commuter seats available.
  /// </summary>
  public interface IFeatureInfo
  {
    string Name { get; }

    string Version { get; }

    int TotalLicenseCount { get; }

    int IssuedLicenseCount { get; }

    int CommutedLicenseCount { get; }

    int CommuterLicensesAvailableCount { get; }
  }
}
