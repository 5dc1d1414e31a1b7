/*
 * Exception derived directly from LicenseException, so a catch of LicenseException or Exception
 * also handles it; its constructors add no state and only forward their arguments.
 */
using System;

using System.Runtime.Serialization;

namespace TelveVo.Licensor
{
  [Serializable]
  public class CommuterLicensesNotAvailableException : LicenseException
  {
    public CommuterLicensesNotAvailableException(string message)
        : base(message)
    {
    }

    public CommuterLicensesNotAvailableException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected CommuterLicensesNotAvailableException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
  }
}
