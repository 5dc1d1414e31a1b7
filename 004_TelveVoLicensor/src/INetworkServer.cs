namespace TelveVo.Licensor
{
  /// <summary>
  /// Network server instance.
  /// </summary>
  public interface INetworkServer
  {
    /// <summary>
    /// Initializes network server.
    /// </summary>
    /// <param name="portNumber">Port number.</param>
    /// <param name="settings">Session settings, e.g. <see cref="LicensorSessionSettings.DefaultSettings" />.</param>
    void Initialize(int portNumber, ILicensorSessionSettings settings);

    /// <summary>
    /// Terminates network server.
    /// </summary>
    void Terminate();

    /// <summary>
    /// Calculate code hash for given input data.
    /// </summary>
    /// <param name="code">Code to hash.</param>
    string CalculateCodeHash(string code);
  }
}
