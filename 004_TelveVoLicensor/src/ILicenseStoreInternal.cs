namespace TelveVo.Licensor
{
  /// <summary>
  /// The license store as the licensor itself and its hosts use it: <see cref="ILicensor.LicenseStore" />
  /// can be cast to it to persist the stored licenses and the default settings.
  /// </summary>
  public interface ILicenseStoreInternal : ILicenseStore
  {
    /// <summary>
    /// Saves the stored licenses and returns how many the store holds.
    /// </summary>
    int PersistLicenses();

    /// <summary>
    /// Saves the current settings as the defaults for every user of this machine.
    /// </summary>
    void PersistDefaultSettings();
  }
}
