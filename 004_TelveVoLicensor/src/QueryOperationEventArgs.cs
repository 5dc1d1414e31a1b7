/*
 * Event data naming a LicenseOperation, with a writable AllowOperation flag.
 */
using System;

namespace TelveVo.Licensor
{
  public class QueryOperationEventArgs : EventArgs
  {
    public QueryOperationEventArgs(LicenseOperation operation)
    {
      Operation = operation;
      // Starts true, so it reads false only if a handler sets it.
      AllowOperation = true;
    }

    public LicenseOperation Operation { get; private set; }

    public bool AllowOperation { get; set; }
  }
}
