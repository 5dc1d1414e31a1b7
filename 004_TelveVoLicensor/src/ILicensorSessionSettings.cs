using System;

namespace TelveVo.Licensor
{
  /// <summary>
  /// Session settings for <see cref="ILicensor" />.
  /// </summary>
  /// <seealso cref="ILicensor.SessionSettings" />
  public interface ILicensorSessionSettings
  {
    /// <summary>
    /// Network server timeout interval. If network server is not reachable
    /// within this interval, client will use the local store only.
    /// </summary>
    TimeSpan NetworkServerTimeoutInterval { get; set; }
  }
}
