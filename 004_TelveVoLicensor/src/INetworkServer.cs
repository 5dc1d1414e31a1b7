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
    void Initialize(int portNumber);

    /// <summary>
    /// Terminates network server.
    /// </summary>
    void Terminate();

    /// <summary>
    /// Calculate code hash for given input data.
    /// </summary>
    /// <param name="code">Code to hash.</param>
    /// <param name="inputFormat">Code format to be hashed.</param>
    string CalculateCodeHash(string code, InputFormat inputFormat);
  }
}
