using System;

namespace TelveVo.Licensor
{
  /// <summary>
  /// Trace output of the licensor and of the license server; flags, so callers may combine levels.
  /// </summary>
  [Flags]
  public enum TraceLevels
  {
    None = 0,
    Error = 1,
    Information = 2,
    ActivityProgress = 4
  }
}
