/*
 * Catching this type also catches LicenseExpiredException, LicenseDeactivatedException,
 * ComputerIdMismatchException and EvaluationLicenseExhaustedException, which derive from it.
 */
using System;

using System.Runtime.Serialization;

namespace TelveVo.Licensor
{
  [Serializable]
  public class InvalidLicenseException : LicenseException
  {
    public InvalidLicenseException(string message)
        : base(message)
    {
    }

    public InvalidLicenseException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected InvalidLicenseException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
  }
}
