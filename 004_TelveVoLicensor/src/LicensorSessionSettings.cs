using System;

namespace TelveVo.Licensor
{
  /// <summary>
  /// Settings handed to a licensor's Initialize: the server timeout and the trace output.
  /// </summary>
  public class LicensorSessionSettings : ILicensorSessionSettings
  {
    /// <summary>
    /// A new settings object with the defaults: 30 seconds timeout and no tracing.
    /// </summary>
    public static LicensorSessionSettings DefaultSettings => new LicensorSessionSettings();

    public TimeSpan NetworkServerTimeoutInterval { get; set; } = TimeSpan.FromSeconds(30);

    public string TraceFilePath { get; set; }

    public TraceLevels TraceLevel { get; set; } = TraceLevels.None;
  }
}
