/*
 * Exception under InvalidLicenseException, so a catch of either InvalidLicenseException or
 * LicenseException handles it; its constructors forward to the base without adding state.
 */
using System;

using System.Runtime.Serialization;

namespace TelveVo.Licensor
{
  [Serializable]
  public class LicenseExpiredException : InvalidLicenseException
  {
    public LicenseExpiredException(string message)
        : base(message)
    {
    }

    public LicenseExpiredException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected LicenseExpiredException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
  }
}
