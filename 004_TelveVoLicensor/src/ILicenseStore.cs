using System;

using System.Collections.Generic;

namespace TelveVo.Licensor
{
  /// <summary>
  /// Manages stored licenses, product keys, commuter checkouts and the network server connection.
  /// </summary>
  public interface ILicenseStore
  {
    /// <summary>
    /// Starts out as NotDefined until the server is contacted; ResetNetworkStatus puts it back to
    /// NotDefined.
    /// </summary>
    NetworkServerStatus ServerStatus { get; }

    /// <summary>
    /// Flag to tell if network server is enabled.
    /// </summary>
    bool IsNetworkServerUsed { get; }

    /// <summary>
    /// Tells the network server host or <see langword="null" /> if <see cref="IsNetworkServerUsed" />
    /// is <see langword="false" />.
    /// </summary>
    string NetworkServerHost { get; }

    /// <summary>
    /// Tells the port number of the network server or <see langword="0" /> if <see cref="IsNetworkServerUsed" />
    /// is <see langword="false" />.
    /// </summary>
    /// <value>
    /// Port number or <see langword="0" /> if network server is not used.
    /// </value>
    int NetworkServerPort { get; }

    /// <summary>
    /// Resets network server state to <see cref="NetworkServerStatus.NotDefined"/>.
    /// This method should called before using the network server from continous use perspective. Do not call
    /// before every network server querying since session-application will use this function (from polling thread
    /// for instance).
    /// </summary>
    void ResetNetworkStatus();

    /// <summary>
    /// Setups network server address.
    /// </summary>
    /// <param name="isNetworkServerUsed"><see langword="true" />, if network server is contacted.</param>
    /// <param name="serverHost">Server host name.</param>
    /// <param name="serverPort">Server port number.</param>
    void ConfigureNetworkServer(bool isNetworkServerUsed, string serverHost, int serverPort);

    /// <summary>
    /// Disconnects from network server.
    /// </summary>
    void DisconnectNetworkServer();

    /// <summary>
    /// Returns all licenses in this store.
    /// </summary>
    /// <param name="locations">Locations to query. Do note that if you request network server, the call may cause a delay when the server timeout is happens slowly.</param>
    /// <param name="featureName">Feature name</param>
    /// <param name="featureVersion">Feature version</param>
    /// <returns>
    /// Enumeration of license infos for specific feature in given <paramref name="locations" />.
    /// </returns>
    IEnumerable<ILicenseInfo> GetLicensesForFeature(LicenseLocations locations, string featureName, string featureVersion);

    /// <summary>
    /// Returns all licenses for a product key in this store.
    /// </summary>
    /// <param name="locations">Locations to query. Do note that if you request network server, the call may cause a delay when the server timeout is happens slowly.</param>
    /// <param name="keyString">Product key string to search</param>
    /// <returns>
    /// Enumeration of license infos for specific product keys in given <paramref name="locations" />.
    /// </returns>
    IEnumerable<ILicenseInfo> GetLicensesForProductKey(LicenseLocations locations, string keyString);

    /// <summary>
    /// Returns all licenses in this store.
    /// </summary>
    /// <param name="locations">Locations to query. Do note that if you request network server, the call may cause a delay when the server timeout is happens slowly.</param>
    /// <returns>
    /// Enumeration of license infos in given <paramref name="locations" />.
    /// </returns>
    IEnumerable<ILicenseInfo> GetAllLicenses(LicenseLocations locations);

    /// <summary>
    /// Returns information for given feature.
    /// </summary>
    /// <param name="locations">Locations to query. Do note that if you request network server, the call may cause a delay when the server timeout is happens slowly.</param>
    /// <param name="featureName">Feature name to query.</param>
    /// <param name="featureVersion">Feature version to query.</param>
    /// <returns>
    /// Feature information for the given feature.
    /// </returns>
    IFeatureInfo GetInfoForFeature(LicenseLocations locations, string featureName, string featureVersion);

    /// <summary>
    /// Returns all feature licenses in this store.
    /// </summary>
    /// <param name="locations">Locations to query. Do note that if you request network server, the call may cause a delay when the server timeout is happens slowly.</param>
    /// <returns>
    /// Enumeration of feature information in given <paramref name="locations" />.
    /// </returns>
    IEnumerable<IFeatureInfo> GetInfoForAllFeatures(LicenseLocations locations);

    /// <summary>
    /// Returns server information.
    /// </summary>
    /// <returns>
    /// Server information.
    /// </returns>
    IServerInfo GetServerInfo();

    /// <summary>
    /// Adds a new license to library.
    /// </summary>
    /// <param name="licenseCode">License key.</param>
    /// <returns>
    /// <see langword="true" />, if license was added, <see langword="false" /> otherwise.
    /// </returns>
    bool AddLicense(string licenseCode);

    /// <summary>
    /// Adds a borrowed (commuter) license to library.
    /// </summary>
    /// <param name="borrowedLicense">Borrowed license key.</param>
    /// <returns>
    /// <see langword="true" />, if license was added, <see langword="false" /> otherwise.
    /// </returns>
    bool AddBorrowedLicense(string borrowedLicense);

    /// <summary>
    /// Deactivates one or more held licenses.
    /// </summary>
    /// <param name="features">Features to deactivate.</param>
    /// <param name="permissionTicket">Permission ticket to be used on the network server</param>
    /// <param name="storeConfirmationTicket">Receives the result code (confirmation ticket) as soon as it is known.</param>
    void DeactivateLicenses(IEnumerable<FeatureEntry> features, string permissionTicket, Action<string> storeConfirmationTicket);

    /// <summary>
    /// Deactivates one ore more held licenses. Execptions are returned as value.
    /// </summary>
    /// <param name="features">Features to deactivate.</param>
    /// <param name="permissionTicket">Permission ticket to be used on the network server</param>
    /// <returns>
    /// Result code and exception, if operation was not complete successfully.
    /// </returns>
    (string Result, Exception Exception) DeactivateLicensesNoThrow(IEnumerable<FeatureEntry> features, string permissionTicket);

    /// <summary>
    /// Borrows (checks out as commuter license) one ore more held net client licenses.
    /// </summary>
    IEnumerable<FeatureEntry> BorrowLicenses(IEnumerable<FeatureEntry> features, int days, out Exception error);

    /// <summary>
    /// Returns (checks in) one ore more borrowed licenses.
    /// </summary>
    IEnumerable<FeatureEntry> ReturnLicenses(IEnumerable<FeatureEntry> features, out Exception error);

    /// <summary>
    /// Remove held licenses and product key for this license store.
    /// </summary>
    void RemoveLicensesForKey(string productKey);

    /// <summary>
    /// Reloads configuration changes to memory.
    /// </summary>
    void LoadConfiguration();

    /// <summary>
    /// Saves memory configuration to disk.
    /// </summary>
    void SaveConfiguration();

    /// <summary>
    /// Occurs when configuration has changed.
    /// </summary>
    event EventHandler ConfigurationChanged;

    /// <summary>
    /// Tells where the held feature license is installed. Returns <see cref="LicenseLocations.None" /> if feature is not held.
    /// </summary>
    LicenseLocations GetHeldFeatureSource(string featureName, string featureVersion);

    /// <summary>
    /// Tells licensing implementation name and version number.
    /// </summary>
    string CodeVersion { get; }
  }
}
