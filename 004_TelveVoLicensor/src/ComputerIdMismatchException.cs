/*
 * Exception two levels below LicenseException, via InvalidLicenseException, so handlers for either
 * base catch it; its constructors only forward their arguments.
 */
using System;

using System.Runtime.Serialization;

namespace TelveVo.Licensor
{
  [Serializable]
  public class ComputerIdMismatchException : InvalidLicenseException
  {
    public ComputerIdMismatchException(string message)
        : base(message)
    {
    }

    public ComputerIdMismatchException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected ComputerIdMismatchException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
  }
}
