/*
 * Event data giving the seconds of grace left and the delinquent handles; handlers can write back
 * the two boolean flags, which start false.
 */
using System;

using System.Collections.Generic;

namespace TelveVo.Licensor
{
  public class LicenseCheckFailedEventArgs : EventArgs
  {
    public LicenseCheckFailedEventArgs(int graceTimeSecondsLeft, IList<DelinquentHandle> delinquentHandles)
    {
      // Seconds left in the grace countdown; any value is taken as given.
      GraceTimeSecondsLeft = graceTimeSecondsLeft;
      // Stores the caller's list reference as passed, so a null list stays null.
      DelinquentHandles = delinquentHandles;
      IsCountdownAbortRequested = false;
      IsCriticalFeatureDelinquent = false;
    }

    public int GraceTimeSecondsLeft { get; private set; }

    public IList<DelinquentHandle> DelinquentHandles { get; private set; }

    public bool IsCountdownAbortRequested { get; set; }

    public bool IsCriticalFeatureDelinquent { get; set; }
  }
}
