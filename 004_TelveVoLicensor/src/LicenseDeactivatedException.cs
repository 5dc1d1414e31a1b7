/*
 * Exception under InvalidLicenseException, itself a LicenseException; the constructors add no
 * fields and only hand the message, inner exception or serialized data to the base.
 */
using System;

using System.Runtime.Serialization;

namespace TelveVo.Licensor
{
  [Serializable]
  public class LicenseDeactivatedException : InvalidLicenseException
  {
    public LicenseDeactivatedException(string message)
        : base(message)
    {
    }

    public LicenseDeactivatedException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected LicenseDeactivatedException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
  }
}
