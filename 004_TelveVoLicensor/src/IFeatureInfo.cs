namespace TelveVo.Licensor
{
  /// <summary>
  /// Seat counts for one feature version: total, issued, borrowed and seats available to borrow.
  /// </summary>
  public interface IFeatureInfo
  {
    string Name { get; }

    string Version { get; }

    int TotalLicenseCount { get; }

    int IssuedLicenseCount { get; }

    int BorrowedLicenseCount { get; }

    int BorrowableLicensesAvailableCount { get; }
  }
}
