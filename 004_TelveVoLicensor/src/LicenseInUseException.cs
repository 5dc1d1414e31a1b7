/*
 * Exception derived directly from LicenseException, not from InvalidLicenseException; its three
 * constructors forward the message, inner exception or serialized data unchanged.
 */
using System;

using System.Runtime.Serialization;

namespace TelveVo.Licensor
{
  [Serializable]
  public class LicenseInUseException : LicenseException
  {
    public LicenseInUseException(string message)
        : base(message)
    {
    }

    public LicenseInUseException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected LicenseInUseException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
  }
}
