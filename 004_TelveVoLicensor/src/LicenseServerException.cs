/*
 * Exception derived directly from LicenseException; its constructors store nothing of their own,
 * and the protected one lets serialization rebuild the exception from SerializationInfo.
 */
using System;

using System.Runtime.Serialization;

namespace TelveVo.Licensor
{
  [Serializable]
  public class LicenseServerException : LicenseException
  {
    public LicenseServerException(string message)
        : base(message)
    {
    }

    public LicenseServerException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected LicenseServerException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
  }
}
