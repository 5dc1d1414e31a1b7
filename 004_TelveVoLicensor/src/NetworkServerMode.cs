namespace TelveVo.Licensor
{
  /// <summary>
  /// How a license request uses the server; UseAlways is zero and so is the default.
  /// </summary>
  public enum NetworkServerMode
  {
    /// <summary>
    /// Use network server always.
    /// </summary>
    UseAlways = 0,

    /// <summary>
    /// Use network server only if it is connected. I.e. do not try to connect to server.
    /// </summary>
    UseOnlyIfConnected,

    /// <summary>
    /// Not use network server at all.
    /// </summary>
    DoNotUse,

    // The licensor's names for a background reacquire and for a network client request.
    Default = UseAlways,
    Client = UseAlways
  }
}
