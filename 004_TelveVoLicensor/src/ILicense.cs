using System;

namespace TelveVo.Licensor
{
  /// <summary>
  /// License abstractly holds a feature for particular machine i.e. located in memory.
  /// </summary>
  /// <remarks>
  /// <para>
  /// License acts as a wrapper (or a handle) for checked out feature license.
  /// License may be inspected validity by <see cref="LicenseType" />,
  /// and finally, it is released by deleting it
  /// (or preferably by disposing it since it is inherited from
  /// <see cref="IDisposable" />).
  /// </para>
  /// </remarks>
  public interface ILicense : IDisposable
  {
    /// <summary>
    /// Indicates if license is valid.
    /// </summary>
    bool IsValid { get; }

    /// <summary>
    /// Feature name of this license.
    /// </summary>
    string FeatureName { get; }

    /// <summary>
    /// Feature version of this license.
    /// </summary>
    string FeatureVersion { get; }

    /// <summary>
    /// Internal handle of this license (not useful for public uses).
    /// </summary>
    uint Handle { get; }

    /// <summary>
    /// Run clock back attack test to license.
    /// Does not require network connectivity.
    /// </summary>
    /// <param name="challenge">Challenge to run the test against</param>
    /// <param name="response">Response for the clock back attack test</param>
    /// <exception cref="OperationDeniedException">Clock back attack test failed.</exception>
    /// <exception cref="CodeErrorException">License code error</exception>
    void Test(string challenge, out string response);

    /// <summary>
    /// Denies this license and releases it.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Denying a license invalidates it i.e. it can no more be used.
    /// If this license is network license client, server connection is disconnected.
    /// The feature is made available again (new license may be requested).
    /// </para>
    /// </remarks>
    /// <exception cref="LicenseSystemException">This license cannot be denied</exception>
    void Release();

    /// <summary>
    /// Performs server reacquisition licenses.
    /// </summary>
    /// <param name="challenge">Challenge to run the test against</param>
    /// <param name="response">Response for the server reacquisition test</param>
    void Reacquire(string challenge, out string response);

    /// <summary>
    /// Raised before an operation so that handlers can veto it.
    /// </summary>
    event EventHandler<QueryOperationEventArgs> QueryingOperation;

    event EventHandler<OperationEventArgs> StartingOperation;

    event EventHandler<OperationEventArgs> OperationCompleted;
  }
}
