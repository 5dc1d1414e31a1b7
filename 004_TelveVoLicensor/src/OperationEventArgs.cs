/*
 * Event data naming a LicenseOperation; the value is fixed once the object is constructed.
 */
using System;

namespace TelveVo.Licensor
{
  public class OperationEventArgs : EventArgs
  {
    public OperationEventArgs(LicenseOperation operation)
    {
      Operation = operation;
    }

    public LicenseOperation Operation { get; private set; }
  }
}
