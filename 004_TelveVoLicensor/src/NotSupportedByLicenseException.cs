/*
 * Exception derived directly from LicenseException, so a handler for InvalidLicenseException will
 * not see it; all three constructors pass their arguments to the base unchanged.
 */
using System;

using System.Runtime.Serialization;

namespace TelveVo.Licensor
{
  [Serializable]
  public class NotSupportedByLicenseException : LicenseException
  {
    public NotSupportedByLicenseException(string message)
        : base(message)
    {
    }

    public NotSupportedByLicenseException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected NotSupportedByLicenseException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
  }
}
