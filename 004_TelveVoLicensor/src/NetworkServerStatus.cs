namespace TelveVo.Licensor
{
  /// <summary>
  /// Connected is zero and so is the default; NotDefined means the server state has not been
  /// confirmed.
  /// </summary>
  public enum NetworkServerStatus
  {
    /// <summary>
    /// Connected to network server - it is listening the connections.
    /// </summary>
    Connected = 0,

    /// <summary>
    /// Connection suspended due to errors.
    /// </summary>
    NotConnected,

    /// <summary>
    /// Unknow state - no confirmation about server state.
    /// </summary>
    NotDefined,

    // The licensor's names: a server that is not used is not connected, and one not confirmed
    // since the last reset or error is undefined.
    Ok = Connected,
    Disabled = NotConnected,
    Error = NotDefined
  }
}
