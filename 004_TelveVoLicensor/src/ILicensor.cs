using System;
using System.Collections.Generic;

namespace TelveVo.Licensor
{
  /// <summary>
  /// Licensor is license create class.
  /// </summary>
  /// <remarks>
  /// License abstractly holds a feature for particular machine i.e. located
  /// in memory. License may be inspected validity by <see cref="LicenseType" />,
  /// and finally, it is released by deleting it (or preferably by disposing it
  /// since it is inherited from <see cref="IDisposable" />).
  /// </remarks>
  public interface ILicensor : IDisposable
  {
    /// <summary>
    /// Starts the licensor session as a client of the local store and, if one is configured,
    /// of the network server. A network server manager starts with
    /// <see cref="INetworkServer.Initialize" /> instead.
    /// </summary>
    /// <param name="settings">Session settings, e.g. <see cref="LicensorSessionSettings.DefaultSettings" />.</param>
    void Initialize(ILicensorSessionSettings settings);

    /// <summary>
    /// Ends the licensor session.
    /// </summary>
    void Terminate();

    /// <summary>
    /// Tells whether the session has been started; licenses and the store need it.
    /// </summary>
    bool IsInitialized { get; }

    /// <summary>
    /// Occurs when the session starts or ends.
    /// </summary>
    event EventHandler IsInitializedChanged;

    /// <summary>
    /// Requests license with given criteria. If license is requested,
    /// it may be obtained from network or implicitly created.
    /// Use <see cref="IDisposable.Dispose" /> to release the license.
    /// </summary>
    /// <param name="networkServerMode">Fallback type for network connectivity</param>
    /// <param name="featureName">Feature name</param>
    /// <param name="featureVersion">Feature version</param>
    /// <returns>
    /// License instance for specified feature or null
    /// if reverting to emulated licensing.
    /// </returns>
    /// <exception cref="ArgumentException"><paramref name="networkServerMode"/> is wrongly defined.</exception>
    /// <exception cref="NotSupportedByLicenseException">
    /// If license requested could not be created.
    /// </exception>
    /// <exception cref="LicenseServerException">
    /// Communication with network license server failed.
    /// </exception>
    /// <exception cref="LicenseSystemException">If license system failure occurred.</exception>
    ILicense RequestLicense(NetworkServerMode networkServerMode, string featureName, string featureVersion);

    /// <summary>
    /// Requests license with given criteria. If license is requested,
    /// it may be obtained from network or implicitly created.
    /// Use <see cref="IDisposable.Dispose" /> to release the license.
    /// </summary>
    /// <param name="networkServerMode">Fallback type for network connectivity</param>
    /// <param name="featureName">Feature name</param>
    /// <param name="featureVersion">Feature version</param>
    /// <param name="challenge">Challenge for network clock back attack tester</param>
    /// <param name="response">Response for network clock back attack tester</param>
    /// <returns>
    /// License instance for specified feature or null
    /// if reverting to emulated licensing.
    /// </returns>
    /// <exception cref="ArgumentException"><paramref name="networkServerMode"/> is wrongly defined.</exception>
    /// <exception cref="NotSupportedByLicenseException">
    /// If license requested could not be created.
    /// </exception>
    /// <exception cref="LicenseServerException">
    /// Communication with network license server failed.
    /// </exception>
    /// <exception cref="LicenseSystemException">If license system failure occurred.</exception>
    ILicense RequestLicense(NetworkServerMode networkServerMode, string featureName, string featureVersion, string challenge, out string response);

    /// <summary>
    /// Triggered license failure occurs.
    /// </summary>
    event EventHandler<LicenseCheckFailedEventArgs> LicenseCheckFailed;

    /// <summary>
    /// Triggered if license succeeded.
    /// </summary>
    event EventHandler LicenseCheckSucceeded;

    /// <summary>
    /// Gets the license store.
    /// </summary>
    ILicenseStore LicenseStore { get; }

    /// <summary>
    /// Gets the collection of active licenses.
    /// </summary>
    IEnumerable<IActiveProductEntry> ActiveProducts { get; }

    /// <summary>
    /// Gets the session settings.
    /// </summary>
    ILicensorSessionSettings SessionSettings { get; }

    /// <summary>
    /// Occurs when important licensing activity is initiated.
    /// </summary>
    event EventHandler<OperationEventArgs> OperationStarting;

    /// <summary>
    /// Occurs when important licensing activity is completed.
    /// </summary>
    event EventHandler<OperationEventArgs> OperationCompleted;

    /// <summary>
    /// Raised when the active key for a product is set.
    /// </summary>
    event EventHandler<ActiveProductKeySetEventArgs> ActiveProductKeySet;
  }
}
